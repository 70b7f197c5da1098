// Hand-written part of the framework's data set (tables generated from TxDataSet.xsd at build time).
namespace TxDataSets
{
    public partial class TxDataSet
    {
        /// <summary>How a configuration option's value is entered and checked.</summary>
        public enum VVConfigurationValueTypesEnum
        {
            AlphaNumeric,
            BooleanYN,
            Date,
            ExistingDirectory,
            Float,
            IntValidValues,
            Integer,
            Time
        }
    }
}
