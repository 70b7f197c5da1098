using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
namespace TXTesterLibrary
{
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://tempuri.org/BXTestScript.xsd")]
    [XmlRoot(Namespace = "http://tempuri.org/BXTestScript.xsd", IsNullable = false)]
    public class ExecutionStatus
    {

        private string textField;

        private bool programErrorField;

        private bool programErrorFieldSpecified;

        private bool scriptErrorField;

        private bool scriptErrorFieldSpecified;

        private bool checkpointFailureField;

        private bool checkpointFailureFieldSpecified;

        private bool warningField;

        private bool warningFieldSpecified;

        private string statusField;

        private System.DateTime executedOnField;

        private bool executedOnFieldSpecified;

        private string databaseField;

        private string userField;

        private string databaseVersionField;

        private string clientComputerField;

        private int executionMillisField;

        private bool executionMillisFieldSpecified;

        private string sourceField;

        public string Text
        {
            get
            {
                return this.textField;
            }
            set
            {
                this.textField = value;
            }
        }

        [XmlAttribute()]
        public bool ProgramError
        {
            get
            {
                return this.programErrorField;
            }
            set
            {
                this.programErrorField = value;
            }
        }

        [XmlIgnore()]
        public bool ProgramErrorSpecified
        {
            get
            {
                return this.programErrorFieldSpecified;
            }
            set
            {
                this.programErrorFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public bool ScriptError
        {
            get
            {
                return this.scriptErrorField;
            }
            set
            {
                this.scriptErrorField = value;
            }
        }

        [XmlIgnore()]
        public bool ScriptErrorSpecified
        {
            get
            {
                return this.scriptErrorFieldSpecified;
            }
            set
            {
                this.scriptErrorFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public bool CheckpointFailure
        {
            get
            {
                return this.checkpointFailureField;
            }
            set
            {
                this.checkpointFailureField = value;
            }
        }

        [XmlIgnore()]
        public bool CheckpointFailureSpecified
        {
            get
            {
                return this.checkpointFailureFieldSpecified;
            }
            set
            {
                this.checkpointFailureFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public bool Warning
        {
            get
            {
                return this.warningField;
            }
            set
            {
                this.warningField = value;
            }
        }

        [XmlIgnore()]
        public bool WarningSpecified
        {
            get
            {
                return this.warningFieldSpecified;
            }
            set
            {
                this.warningFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public string Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        [XmlAttribute()]
        public System.DateTime ExecutedOn
        {
            get
            {
                return this.executedOnField;
            }
            set
            {
                this.executedOnField = value;
            }
        }

        [XmlIgnore()]
        public bool ExecutedOnSpecified
        {
            get
            {
                return this.executedOnFieldSpecified;
            }
            set
            {
                this.executedOnFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public string Database
        {
            get
            {
                return this.databaseField;
            }
            set
            {
                this.databaseField = value;
            }
        }

        [XmlAttribute()]
        public string User
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }

        [XmlAttribute()]
        public string DatabaseVersion
        {
            get
            {
                return this.databaseVersionField;
            }
            set
            {
                this.databaseVersionField = value;
            }
        }

        [XmlAttribute()]
        public string ClientComputer
        {
            get
            {
                return this.clientComputerField;
            }
            set
            {
                this.clientComputerField = value;
            }
        }

        [XmlAttribute()]
        public int ExecutionMillis
        {
            get
            {
                return this.executionMillisField;
            }
            set
            {
                this.executionMillisField = value;
            }
        }

        [XmlIgnore()]
        public bool ExecutionMillisSpecified
        {
            get
            {
                return this.executionMillisFieldSpecified;
            }
            set
            {
                this.executionMillisFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public string Source
        {
            get
            {
                return this.sourceField;
            }
            set
            {
                this.sourceField = value;
            }
        }
    }
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public enum FormModes
    {
        OK,
        Find,
        Update,
        Add,
        View,
        Print,
        Edit,
    }
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptCallModuleParameter
    {

        private string nameField;

        private string valueField;

        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptDefineScriptletParam
    {

        private string nameField;

        private string dataTypeField;

        private bool outField;

        private bool outFieldSpecified;

        private string defaultValueField;

        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlAttribute()]
        public string DataType
        {
            get
            {
                return this.dataTypeField;
            }
            set
            {
                this.dataTypeField = value;
            }
        }

        [XmlAttribute()]
        public bool Out
        {
            get
            {
                return this.outField;
            }
            set
            {
                this.outField = value;
            }
        }

        [XmlIgnore()]
        public bool OutSpecified
        {
            get
            {
                return this.outFieldSpecified;
            }
            set
            {
                this.outFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public string DefaultValue
        {
            get
            {
                return this.defaultValueField;
            }
            set
            {
                this.defaultValueField = value;
            }
        }
    }
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptLocateRowLocateColumn
    {

        private string valueField;

        private string condOperField;

        private string columnField;

        private string commentsField;

        [XmlAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [XmlAttribute()]
        public string CondOper
        {
            get
            {
                return this.condOperField;
            }
            set
            {
                this.condOperField = value;
            }
        }

        [XmlAttribute()]
        public string Column
        {
            get
            {
                return this.columnField;
            }
            set
            {
                this.columnField = value;
            }
        }

        [XmlAttribute()]
        public string Comments
        {
            get
            {
                return this.commentsField;
            }
            set
            {
                this.commentsField = value;
            }
        }
    }
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptRunScriptletParam
    {

        private string nameField;

        private string valueField;

        private string variableField;

        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [XmlAttribute()]
        public string Variable
        {
            get
            {
                return this.variableField;
            }
            set
            {
                this.variableField = value;
            }
        }
    }
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public enum BXTestScriptSetFormPositionAutoPositionStrategy
    {
        Off,

        Center,

        Cascade,

        FullScreen,
    }
}
