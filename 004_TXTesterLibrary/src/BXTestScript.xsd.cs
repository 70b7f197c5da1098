using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
namespace TXTesterLibrary
{
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public enum FieldValidationOperators
    {
        Equal,
        Different,
        Less,
        Greater,
        LessOrEqual,
        GreaterOrEqual,
        Negative,
        Expression
    }
    
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public enum VariableType
    {
        Integer,
        Decimal,
        String,
        Date,
        Time,
        Bool
    }
    
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/BXTestScript.xsd")]
    public enum TextPositionEnum
    {
        Center,
        Top,
        Bottom,
        Left,
        Right
    }
}
