namespace TXTesterLibraryWinForm {
    using System.Xml.Serialization;

    /// <summary>
    /// A WinForms test script: the commands in file order. The executor writes the same document,
    /// with an ExecutionStatus in every command, as the log.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/BXTestScript.xsd", IsNullable=false)]
    public class BXTestScript {
        [System.Xml.Serialization.XmlElementAttribute("SetValue", typeof(BXTestScriptSetValue))]
        [System.Xml.Serialization.XmlElementAttribute("Click", typeof(BXTestScriptClick))]
        [System.Xml.Serialization.XmlElementAttribute("CheckValue", typeof(BXTestScriptCheckValue))]
        [System.Xml.Serialization.XmlElementAttribute("CheckFormMode", typeof(BXTestScriptCheckFormMode))]
        [System.Xml.Serialization.XmlElementAttribute("SetFormPosition", typeof(BXTestScriptSetFormPosition))]
        public object[] Items { get; set; }
    }

    /// <summary>
    /// What every command has: the window (form Name or caption) and, for control commands, the
    /// control's Name and kind. IgnoreError lets the script go on after this command fails.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/BXTestScript.xsd")]
    public abstract class BXTestScriptWinFormCommand : IBXTestScriptCommand {
        public ExecutionStatus ExecutionStatus { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Window { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Control { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public WhiteUITypes Type { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IgnoreError { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comments { get; set; }

        public override string ToString()
        {
            return "<" + GetType().Name.Substring("BXTestScript".Length) + " Window=\"" + Window + "\" Control=\"" + Control + "\"/>";
        }
    }

    /// <summary>Sets a text box's (or any control's) Text, or a check box's Checked from "true"/"false".</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptSetValue : BXTestScriptWinFormCommand {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    /// <summary>Clicks a control; with a Modifier the key is held down during a real mouse click.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptClick : BXTestScriptWinFormCommand {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ClickModifiersEnum Modifier { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModifierSpecified { get; set; }
    }

    /// <summary>Compares a control's value with Value by Operator (Equal when not given).</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptCheckValue : BXTestScriptWinFormCommand {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FieldValidationOperators Operator { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OperatorSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    /// <summary>Checks the window's FormMode property against Mode.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptCheckFormMode : BXTestScriptWinFormCommand {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FormModes Mode { get; set; }
    }

    /// <summary>Places the window by strategy; Off moves it to Left/Top when they are given.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/BXTestScript.xsd")]
    public class BXTestScriptSetFormPosition : BXTestScriptWinFormCommand {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BXTestScriptSetFormPositionAutoPositionStrategy AutoPositionStrategy { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Left { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LeftSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Top { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TopSpecified { get; set; }
    }
}
