namespace TXTesterLibrary {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/BXTestScript.xsd", IsNullable=false)]
    public partial class BXTestScript {
        
        private object[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ActivateMenu", typeof(BXTestScriptActivateMenu))]
        [System.Xml.Serialization.XmlElementAttribute("BreakPoint", typeof(BXTestScriptBreakPoint))]
        [System.Xml.Serialization.XmlElementAttribute("Call", typeof(BXTestScriptCall))]
        [System.Xml.Serialization.XmlElementAttribute("CallEnd", typeof(BXTestScriptCallEnd))]
        [System.Xml.Serialization.XmlElementAttribute("CallModule", typeof(BXTestScriptCallModule))]
        [System.Xml.Serialization.XmlElementAttribute("DefineScriptlet", typeof(BXTestScriptDefineScriptlet))]
        [System.Xml.Serialization.XmlElementAttribute("RunScriptlet", typeof(BXTestScriptRunScriptlet))]
        [System.Xml.Serialization.XmlElementAttribute("LocateRow", typeof(BXTestScriptLocateRow))]
        [System.Xml.Serialization.XmlElementAttribute("SetFormPosition", typeof(BXTestScriptSetFormPosition))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public partial class BXTestScriptCallModule : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
        private BXTestScriptCallModuleParameter[] parameterField;
        
        private string nameField;
        
        private string variableField;
        
        private string commentsField;
        
        private bool ignoreErrorField;
        
        private bool ignoreErrorFieldSpecified;
        
        private string skipField;
        
        /// <remarks/>
        public ExecutionStatus ExecutionStatus {
            get {
                return this.executionStatusField;
            }
            set {
                this.executionStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public BXTestScriptCallModuleParameter[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Variable {
            get {
                return this.variableField;
            }
            set {
                this.variableField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IgnoreError {
            get {
                return this.ignoreErrorField;
            }
            set {
                this.ignoreErrorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IgnoreErrorSpecified {
            get {
                return this.ignoreErrorFieldSpecified;
            }
            set {
                this.ignoreErrorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Skip {
            get {
                return this.skipField;
            }
            set {
                this.skipField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public partial class BXTestScriptDefineScriptlet : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
        private BXTestScriptDefineScriptletParam[] paramField;
        
        private object[] itemsField;
        
        private string nameField;
        
        private string commentsField;
        
        private string skipField;
        
        /// <remarks/>
        public ExecutionStatus ExecutionStatus {
            get {
                return this.executionStatusField;
            }
            set {
                this.executionStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Param")]
        public BXTestScriptDefineScriptletParam[] Param {
            get {
                return this.paramField;
            }
            set {
                this.paramField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ActivateMenu", typeof(BXTestScriptActivateMenu))]
        [System.Xml.Serialization.XmlElementAttribute("BreakPoint", typeof(BXTestScriptBreakPoint))]
        [System.Xml.Serialization.XmlElementAttribute("Call", typeof(BXTestScriptCall))]
        [System.Xml.Serialization.XmlElementAttribute("CallEnd", typeof(BXTestScriptCallEnd))]
        [System.Xml.Serialization.XmlElementAttribute("CallModule", typeof(BXTestScriptCallModule))]
        [System.Xml.Serialization.XmlElementAttribute("DefineScriptlet", typeof(BXTestScriptDefineScriptlet))]
        [System.Xml.Serialization.XmlElementAttribute("RunScriptlet", typeof(BXTestScriptRunScriptlet))]
        [System.Xml.Serialization.XmlElementAttribute("LocateRow", typeof(BXTestScriptLocateRow))]
        [System.Xml.Serialization.XmlElementAttribute("SetFormPosition", typeof(BXTestScriptSetFormPosition))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Skip {
            get {
                return this.skipField;
            }
            set {
                this.skipField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public partial class BXTestScriptRunScriptlet : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
        private BXTestScriptRunScriptletParam[] paramField;
        
        private string nameField;
        
        private string commentsField;
        
        private bool ignoreErrorField;
        
        private bool ignoreErrorFieldSpecified;
        
        private string skipField;
        
        /// <remarks/>
        public ExecutionStatus ExecutionStatus {
            get {
                return this.executionStatusField;
            }
            set {
                this.executionStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Param")]
        public BXTestScriptRunScriptletParam[] Param {
            get {
                return this.paramField;
            }
            set {
                this.paramField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IgnoreError {
            get {
                return this.ignoreErrorField;
            }
            set {
                this.ignoreErrorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IgnoreErrorSpecified {
            get {
                return this.ignoreErrorFieldSpecified;
            }
            set {
                this.ignoreErrorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Skip {
            get {
                return this.skipField;
            }
            set {
                this.skipField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public partial class BXTestScriptLocateRow : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
        private object[] itemsField;
        
        private string formTypeField;
        
        private int instanceField;
        
        private bool instanceFieldSpecified;
        
        private string itemIDField;
        
        private string columnField;
        
        private string condOperField;
        
        private string valueField;
        
        private string commentsField;
        
        private bool ignoreErrorField;
        
        private bool ignoreErrorFieldSpecified;
        
        private string skipField;
        
        /// <remarks/>
        public ExecutionStatus ExecutionStatus {
            get {
                return this.executionStatusField;
            }
            set {
                this.executionStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LocateColumn", typeof(BXTestScriptLocateRowLocateColumn))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FormType {
            get {
                return this.formTypeField;
            }
            set {
                this.formTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstanceSpecified {
            get {
                return this.instanceFieldSpecified;
            }
            set {
                this.instanceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ItemID {
            get {
                return this.itemIDField;
            }
            set {
                this.itemIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Column {
            get {
                return this.columnField;
            }
            set {
                this.columnField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CondOper {
            get {
                return this.condOperField;
            }
            set {
                this.condOperField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IgnoreError {
            get {
                return this.ignoreErrorField;
            }
            set {
                this.ignoreErrorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IgnoreErrorSpecified {
            get {
                return this.ignoreErrorFieldSpecified;
            }
            set {
                this.ignoreErrorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Skip {
            get {
                return this.skipField;
            }
            set {
                this.skipField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public partial class BXTestScriptSetFormPosition : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
        private string formTypeField;
        
        private int instanceField;
        
        private bool instanceFieldSpecified;
        
        private BXTestScriptSetFormPositionAutoPositionStrategy autoPositionStrategyField;
        
        private bool autoPositionStrategyFieldSpecified;
        
        private int leftField;
        
        private bool leftFieldSpecified;
        
        private int topField;
        
        private bool topFieldSpecified;
        
        private string commentsField;
        
        private string skipField;
        
        /// <remarks/>
        public ExecutionStatus ExecutionStatus {
            get {
                return this.executionStatusField;
            }
            set {
                this.executionStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FormType {
            get {
                return this.formTypeField;
            }
            set {
                this.formTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstanceSpecified {
            get {
                return this.instanceFieldSpecified;
            }
            set {
                this.instanceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BXTestScriptSetFormPositionAutoPositionStrategy AutoPositionStrategy {
            get {
                return this.autoPositionStrategyField;
            }
            set {
                this.autoPositionStrategyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoPositionStrategySpecified {
            get {
                return this.autoPositionStrategyFieldSpecified;
            }
            set {
                this.autoPositionStrategyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Left {
            get {
                return this.leftField;
            }
            set {
                this.leftField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LeftSpecified {
            get {
                return this.leftFieldSpecified;
            }
            set {
                this.leftFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Top {
            get {
                return this.topField;
            }
            set {
                this.topField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TopSpecified {
            get {
                return this.topFieldSpecified;
            }
            set {
                this.topFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Skip {
            get {
                return this.skipField;
            }
            set {
                this.skipField = value;
            }
        }
    }
}
