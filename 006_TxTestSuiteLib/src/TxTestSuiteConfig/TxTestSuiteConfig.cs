/*
 * Turns a config XML file into a TestSuiteConfig object: ReadXml deserializes the file in one pass
 * into a root that holds the connection settings and one entry per application.
 */
namespace TxTestSuiteConfig {
    using System.IO;
    using System.Xml.Serialization;

    // Classes of the suite's sibling "<suite>.config.xml", in the shape xsd.exe gives a schema with
    // target namespace http://tempuri.org/TxTestSuiteConfig.xsd.

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteConfig.xsd")]
    [XmlRoot(Namespace="http://tempuri.org/TxTestSuiteConfig.xsd", IsNullable=false)]
    public partial class TestSuiteConfig {
        /// <summary>
        /// Each repeated Application element, matched by this name in the same namespace, becomes
        /// one item in file order.
        /// </summary>
        [XmlElement("Application")] public TestSuiteConfigApplication[] Items { get; set; }
        [XmlAttribute] public string ConnectionString { get; set; }
        [XmlAttribute] public string HANASchema { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteConfig.xsd")]
    public partial class TestSuiteConfigApplication {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string WinFormExecutable { get; set; }
        [XmlAttribute] public string WinFormArguments { get; set; }
    }

    public class TxTestSuiteConfig {
        public static TestSuiteConfig ReadXml(string fileName) {
            XmlSerializer serializer = new XmlSerializer(typeof(TestSuiteConfig));
            // The reader is closed once deserializing ends; a missing file throws
            // FileNotFoundException, and XML that does not match these classes throws
            // InvalidOperationException.
            using (StreamReader reader = new StreamReader(fileName))
                return (TestSuiteConfig)serializer.Deserialize(reader);
        }
    }
}
