namespace ValmeTor.BxPPSFormXML
{
    /// <summary>
    /// The row types of the host's production document forms (the values of their Type column):
    /// Consumption is the code "C" the host gives the rows that complete the production order.
    /// </summary>
    public sealed class EnumValuesProductionDocumentType
    {
        public static readonly EnumValuesProductionDocumentType Consumption = new EnumValuesProductionDocumentType("C");

        private EnumValuesProductionDocumentType(string value)
        {
            Value = value;
        }

        /// <summary>The code the Type column's combo box holds.</summary>
        public string Value { get; private set; }
    }
}
