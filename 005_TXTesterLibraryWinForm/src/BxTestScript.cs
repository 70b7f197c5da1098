namespace TXTesterLibraryWinForm {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum BXTestScriptSetFormPositionAutoPositionStrategy {
        
        /// <remarks/>
        Off,
        
        /// <remarks/>
        Center,
        
        /// <remarks/>
        Cascade,
        
        /// <remarks/>
        FullScreen,
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/BXTestScript.xsd")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum FieldValidationOperators {
        
        /// <remarks/>
        Equal,
        
        /// <remarks/>
        Different,
        
        /// <remarks/>
        Less,
        
        /// <remarks/>
        Greater,
        
        /// <remarks/>
        LessOrEqual,
        
        /// <remarks/>
        GreaterOrEqual,
        
        /// <remarks/>
        Negative,
        
        /// <remarks/>
        Expression,
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/BXTestScript.xsd")]
    public enum FormModes {
        
        /// <remarks/>
        OK,
        
        /// <remarks/>
        Find,
        
        /// <remarks/>
        Update,
        
        /// <remarks/>
        Add,
        
        /// <remarks/>
        View,
        
        /// <remarks/>
        Print,
        
        /// <remarks/>
        Edit,
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/BXTestScript.xsd")]
    public enum PlatformModes {
        /// <remarks/>
        SBO,
        /// <remarks/>
        WinForms,
        /// <remarks/>
        Android,
        /// <remarks/>
        iOS,
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/BXTestScript.xsd")]
    public enum TextPositionEnum {
        
        /// <remarks/>
        Center,
        
        /// <remarks/>
        Top,
        
        /// <remarks/>
        Bottom,
        
        /// <remarks/>
        Left,
        
        /// <remarks/>
        Right,
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/BXTestScript.xsd")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum VariableType {
        
        /// <remarks/>
        Integer,
        
        /// <remarks/>
        Decimal,
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        Date,
        
        /// <remarks/>
        Time,
        
        /// <remarks/>
        ListView,
    }
    
    /// <remarks/>
    public interface IBXTestScriptCommand {
        
        /// <remarks/>
        ExecutionStatus ExecutionStatus {
            get;
            set;
        }
    }
    
    /// <remarks/>
    public interface IBXTestScriptCommandWithAutoMsgBoxAndTraceEvents : IBXTestScriptCommand {
        
        /// <remarks/>
        string AutoMsgBox {
            get;
            set;
        }
        
        /// <remarks/>
        bool TraceEvents {
            get;
            set;
        }
        
        /// <remarks/>
        bool TraceEventsSpecified {
            get;
            set;
        }
    }
}
