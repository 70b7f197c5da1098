namespace TxTestSuiteScript {
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Set markers of a single test. In a group that includes a set, a marker naming the set
    /// leaves the test out; elsewhere it takes the test in.
    /// </summary>
    public interface ITestSuiteTestGroupTestExcludeFromOrIncludeInSet {
        string SetName { get; }
    }

    public partial class TestSuiteTestGroupTestIncludeInSet : ITestSuiteTestGroupTestExcludeFromOrIncludeInSet {
    }

    public partial class TestSuiteTestGroupTestExcludeFromSet : ITestSuiteTestGroupTestExcludeFromOrIncludeInSet {
    }

    public partial class TestSuiteTestGroupTest {
        /// <summary>Set by the suite after loading; not part of the XML.</summary>
        [XmlIgnore] public TestSuiteTestGroup ParentGroup { get; set; }
    }

    public class TxTestSuiteScript {
        public static TestSuite ReadXml(string fileName) {
            XmlSerializer serializer = new XmlSerializer(typeof(TestSuite));
            using (StreamReader reader = new StreamReader(fileName))
                return (TestSuite)serializer.Deserialize(reader);
        }
    }
}
