namespace TxTestSuiteScript {
    using System.ComponentModel;
    using System.Xml.Serialization;

    // Classes of the suite XML, in the shape xsd.exe gives a schema with target namespace
    // http://tempuri.org/TxTestSuiteScript.xsd: choice lists as "Items" arrays, optional value
    // attributes with "...Specified" companions.

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    [XmlRoot(Namespace="http://tempuri.org/TxTestSuiteScript.xsd", IsNullable=false)]
    public partial class TestSuite {
        [XmlElement("Define", typeof(TestSuiteDefine))]
        [XmlElement("Include", typeof(TestSuiteInclude))]
        [XmlElement("TestGroup", typeof(TestSuiteTestGroup))]
        [XmlElement("TestSets", typeof(TestSuiteTestSets))]
        public object[] Items { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteDefine {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Value { get; set; }
        [XmlAttribute] public TestSuiteDefineType Type { get; set; }
        [XmlIgnore] public bool TypeSpecified { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public enum TestSuiteDefineType {
        @string,
        path,
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteInclude {
        [XmlAttribute] public string FileName { get; set; }
        [XmlAttribute, DefaultValue(false)] public bool Ignore { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestSets {
        [XmlElement("TestSet")] public TestSuiteTestSetsTestSet[] TestSet { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestSetsTestSet {
        [XmlAttribute] public string Name { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroup {
        [XmlElement("IncludeInSet", typeof(TestSuiteTestGroupIncludeInSet))]
        [XmlElement("Test", typeof(TestSuiteTestGroupTest))]
        public object[] Items { get; set; }
        [XmlAttribute] public string Name { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupIncludeInSet {
        [XmlAttribute] public string SetName { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTest {
        [XmlElement("AutoBackup", typeof(TestSuiteTestGroupTestAutoBackup))]
        [XmlElement("BackupDatabase", typeof(TestSuiteTestGroupTestBackupDatabase))]
        [XmlElement("CallModule", typeof(TestSuiteTestGroupTestCallModule))]
        [XmlElement("ExcludeFromSet", typeof(TestSuiteTestGroupTestExcludeFromSet))]
        [XmlElement("Execute", typeof(TestSuiteTestGroupTestExecute))]
        [XmlElement("IncludeInSet", typeof(TestSuiteTestGroupTestIncludeInSet))]
        [XmlElement("QuitBusinessOne", typeof(TestSuiteTestGroupTestQuitBusinessOne))]
        [XmlElement("RestoreDatabase", typeof(TestSuiteTestGroupTestRestoreDatabase))]
        [XmlElement("Sleep", typeof(TestSuiteTestGroupTestSleep))]
        [XmlElement("StartBusinessOne", typeof(TestSuiteTestGroupTestStartBusinessOne))]
        [XmlElement("WebTest", typeof(TestSuiteTestGroupTestWebTest))]
        [XmlElement("WinTest", typeof(TestSuiteTestGroupTestWinTest))]
        public object[] Items { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Filename { get; set; }
        [XmlAttribute] public string WinFormApplicationId { get; set; }
        [XmlAttribute] public string MobileApplicationId { get; set; }
        [XmlAttribute, DefaultValue(false)] public bool Video { get; set; }
        [XmlAttribute] public PlatformType Platform { get; set; }
        [XmlIgnore] public bool PlatformSpecified { get; set; }
    }

    /// <remarks/>
    [XmlType(Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public enum PlatformType {
        SBO,
        WinForm,
        Android,
        iOS,
        WinUniversal,
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestIncludeInSet {
        [XmlAttribute] public string SetName { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestExcludeFromSet {
        [XmlAttribute] public string SetName { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestExecute {
        [XmlAttribute] public string Command { get; set; }
        [XmlAttribute] public string WorkingDirectory { get; set; }
        [XmlAttribute] public bool Background { get; set; }
        [XmlIgnore] public bool BackgroundSpecified { get; set; }
        [XmlAttribute, DefaultValue(false)] public bool IgnoreExitCode { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestSleep {
        [XmlAttribute] public double Seconds { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestCallModule {
        [XmlElement("Param")] public TestSuiteTestGroupTestCallModuleParam[] Param { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Parameter { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestCallModuleParam {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Value { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestBackupDatabase {
        [XmlAttribute] public string DatabaseServer { get; set; }
        [XmlAttribute] public string DatabaseName { get; set; }
        [XmlAttribute] public string BackupFilename { get; set; }
        [XmlAttribute] public string BackupSetName { get; set; }
        [XmlAttribute] public bool Overwrite { get; set; }
        [XmlIgnore] public bool OverwriteSpecified { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestRestoreDatabase {
        [XmlAttribute] public string DatabaseServer { get; set; }
        [XmlAttribute] public string DatabaseName { get; set; }
        [XmlAttribute] public string BackupFilename { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestStartBusinessOne {
        [XmlAttribute] public string Company { get; set; }
        [XmlAttribute] public string Username { get; set; }
        [XmlAttribute] public string Password { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestQuitBusinessOne {
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestAutoBackup {
        [XmlAttribute] public bool Enable { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestWebTest {
        [XmlAttribute] public string Filename { get; set; }
    }

    /// <remarks/>
    [XmlType(AnonymousType=true, Namespace="http://tempuri.org/TxTestSuiteScript.xsd")]
    public partial class TestSuiteTestGroupTestWinTest {
        [XmlAttribute] public string Filename { get; set; }
    }
}
