namespace TXTesterLibrary {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public partial class BXTestScriptActivateMenu : IBXTestScriptCommandWithAutoMsgBoxAndTraceEvents, IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
        private string menuIDField;
        
        private string menuTitleField;
        
        private bool checkField;
        
        private bool checkFieldSpecified;
        
        private bool ignoreErrorField;
        
        private bool ignoreErrorFieldSpecified;
        
        private string commentsField;
        
        private string autoMsgBoxField;
        
        private bool traceEventsField;
        
        private bool traceEventsFieldSpecified;
        
        private string skipField;

        public override string ToString()
        {
            return "<ActivateMenu menuID=\"" + this.MenuID + "\"/>";
        }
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
        public string MenuID {
            get {
                return this.menuIDField;
            }
            set {
                this.menuIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MenuTitle {
            get {
                return this.menuTitleField;
            }
            set {
                this.menuTitleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Check {
            get {
                return this.checkField;
            }
            set {
                this.checkField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CheckSpecified {
            get {
                return this.checkFieldSpecified;
            }
            set {
                this.checkFieldSpecified = value;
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
        public string AutoMsgBox {
            get {
                return this.autoMsgBoxField;
            }
            set {
                this.autoMsgBoxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TraceEvents {
            get {
                return this.traceEventsField;
            }
            set {
                this.traceEventsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TraceEventsSpecified {
            get {
                return this.traceEventsFieldSpecified;
            }
            set {
                this.traceEventsFieldSpecified = value;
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
    public partial class BXTestScriptBreakPoint : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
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
    public partial class BXTestScriptCall : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
        private string pathField;
        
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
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
    public partial class BXTestScriptCallEnd : IBXTestScriptCommand {
        
        private ExecutionStatus executionStatusField;
        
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
