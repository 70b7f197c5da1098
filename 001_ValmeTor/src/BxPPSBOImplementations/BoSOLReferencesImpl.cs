using static BxPPSDataSets.BxPPSDataSet;

namespace BxPPSBOImplementations
{
    /// <summary>
    /// Keys of the top orders (the sales or production order at the top of a make-to-order tree)
    /// in the sales order line references: "type:docEntry", the type as its number. Sales order
    /// types are kept as SalesOffer and production order types as ProductionOrder, so one order
    /// always gets one key.
    /// </summary>
    public static class BoSOLReferencesImpl
    {
        private static VVOrderTypeEnum Normalize(VVOrderTypeEnum type)
        {
            switch (type)
            {
                case VVOrderTypeEnum.ot_SalesOrder:
                    return VVOrderTypeEnum.SalesOffer;
                default:
                    return type;
            }
        }

        public static string JoinTopOrderKey(VVOrderTypeEnum topOrderType, int docEntry)
        {
            return (int)Normalize(topOrderType) + ":" + docEntry;
        }

        public static bool SplitTopOrderKey(string key, out VVOrderTypeEnum topOrderType, out int docEntry)
        {
            topOrderType = VVOrderTypeEnum.otUndefined;
            docEntry = 0;
            string[] parts = key == null ? new string[0] : key.Split(':');
            int type;
            if (parts.Length != 2 || !int.TryParse(parts[0], out type) || !int.TryParse(parts[1], out docEntry))
                return false;
            topOrderType = (VVOrderTypeEnum)type;
            return true;
        }

        /// <summary>The document entry of the top order among the reference's three document entries.</summary>
        public static int GetTopOrderDocEntry(VVOrderTypeEnum topOrderType, int salesOrderDocEntry, int salesQuotationDocEntry, int productionOrderDocEntry)
        {
            switch (Normalize(topOrderType))
            {
                case VVOrderTypeEnum.ProductionOrder: return productionOrderDocEntry;
                case VVOrderTypeEnum.SalesQuotation: return salesQuotationDocEntry;
                default: return salesOrderDocEntry;
            }
        }
    }
}
