// Converters between the valid-value enums (VV*Enum) and what the database and the SAP
// documents store: ToInt/ToEnum(int) for number fields, ToString/ToEnum(string) for code fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        /// <summary>The code SAP stores for a valid value (for example "R" for a released production order).</summary>
        [AttributeUsage(AttributeTargets.Field)]
        public sealed class VVCodeAttribute : Attribute
        {
            public VVCodeAttribute(string code)
            {
                Code = code;
            }

            public string Code { get; private set; }
        }

        /// <summary>The valid values themselves (stored code -> description) are the converter's content,
        /// so a converter serves as the valid values of a column or combo box.</summary>
        public abstract class VVConverter<TSelf, TEnum> : BxLibCore.BxValidValues
            where TSelf : VVConverter<TSelf, TEnum>, new()
            where TEnum : struct
        {
            public static readonly TSelf Me;

            // The first name declared for a value is its own; later names for it are other spellings.
            private static readonly Dictionary<int, FieldInfo> fields = new Dictionary<int, FieldInfo>();

            static VVConverter()
            {
                foreach (FieldInfo field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    int value = Convert.ToInt32(field.GetValue(null));
                    if (!fields.ContainsKey(value))
                        fields.Add(value, field);
                }
                Me = new TSelf();
            }

            protected VVConverter()
            {
                foreach (KeyValuePair<int, FieldInfo> value in fields)
                    Add(CodeOf(value.Value), DescriptionOf(value.Key));
            }

            private static FieldInfo FieldOf(int value)
            {
                FieldInfo field;
                if (!fields.TryGetValue(value, out field))
                    throw new ArgumentOutOfRangeException("value", value, "not a valid value of " + typeof(TEnum).Name);
                return field;
            }

            private static string CodeOf(FieldInfo field)
            {
                var code = (VVCodeAttribute)Attribute.GetCustomAttribute(field, typeof(VVCodeAttribute));
                return code == null ? Convert.ToInt32(field.GetValue(null)).ToString() : code.Code;
            }

            /// <summary>The number stored for <paramref name="value"/>: its SAP code where that is a number (4 for an item line), else its number.</summary>
            public static int ToInt(TEnum value)
            {
                int code;
                return int.TryParse(CodeOf(FieldOf(Convert.ToInt32(value))), out code) ? code : Convert.ToInt32(value);
            }

            /// <summary>The value stored as the number <paramref name="value"/>: the one whose SAP code it is, else the one it is.</summary>
            public static TEnum ToEnum(int value)
            {
                foreach (FieldInfo field in fields.Values)
                    if (CodeOf(field) == value.ToString())
                        return (TEnum)field.GetValue(null);
                return (TEnum)FieldOf(value).GetValue(null);
            }

            /// <summary>The value stored as <paramref name="value"/>: its SAP code, its number or its name.</summary>
            public static TEnum ToEnum(string value)
            {
                string text = (value ?? "").Trim();
                foreach (FieldInfo field in fields.Values)
                    if (CodeOf(field) == text)
                        return (TEnum)field.GetValue(null);
                int number;
                if (int.TryParse(text, out number))
                    return ToEnum(number);
                TEnum named;
                if (Enum.TryParse(text, true, out named))
                    return ToEnum(Convert.ToInt32(named));
                throw new ArgumentException("'" + value + "' is not a valid value of " + typeof(TEnum).Name, "value");
            }

            /// <summary>The code stored for <paramref name="value"/>: its SAP code where it has one, else its number.</summary>
            public static string ToString(TEnum value)
            {
                return CodeOf(FieldOf(Convert.ToInt32(value)));
            }

            public string DescriptionOf(TEnum value)
            {
                return DescriptionOf(ToInt(value));
            }

            /// <summary>The text shown for a value stored as its code (see ToString); an unknown code is shown as it is.</summary>
            public string DescriptionOf(string code)
            {
                foreach (KeyValuePair<int, FieldInfo> field in fields)
                    if (CodeOf(field.Value) == code)
                        return DescriptionOf(field.Key);
                return code;
            }

            /// <summary>The text shown for a stored value, made from the value's name.</summary>
            public string DescriptionOf(int value)
            {
                FieldInfo field;
                if (!fields.TryGetValue(value, out field))
                    return value.ToString();
                string words = Regex.Replace(field.Name.Replace('_', ' '), "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
                return Regex.Replace(words, " +", " ").Trim();
            }
        }
    }
}
