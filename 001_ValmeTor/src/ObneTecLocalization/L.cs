// String table ObneTecLocalization.L: each member is the text stored under its own name in the add-on's
// translation file Languages/ObneTecLocalization.L.<culture>.txt (English: ObneTecLocalization.L.en.txt, shipped with
// the add-on), read through BxLibCore.BxResourceManager; the ...Format members fill in their arguments.
using System.Globalization;
using System.Resources;
using BxLibCore;

namespace ObneTecLocalization
{
    /// <summary>
    /// Every text member calls GetText or FormatText again on each access, so nothing is cached and
    /// a culture change shows up at the next read.
    /// </summary>
    public class L
    {
        /// <summary>
        /// Public and not readonly: GetText reads this field on every call, so assigning another
        /// ResourceManager here redirects all lookups of L.
        /// </summary>
        public static ResourceManager _resourceManager = new BxResourceManager(typeof(L));

        public static ResourceManager ResourceManager
        {
            // Returns the same instance as _resourceManager, for code that takes a
            // ResourceManager.
            get { return _resourceManager; }
        }

        /// <summary>
        /// Looks the key up for CurrentUICulture as it stands at call time; the key must match an
        /// entry name in the translation file, since the lookup goes by this literal and not by the
        /// member's name.
        /// </summary>
        private static string GetText(string key)
        {
            return _resourceManager.GetString(key, CultureInfo.CurrentUICulture);
        }

        private static string FormatText(string key, params object[] args)
        {
            // The language comes from CurrentUICulture through GetText, while the arguments are
            // formatted with CurrentCulture, so the two can differ; a stored text with a
            // placeholder such as {2} when only two arguments are given makes string.Format throw
            // FormatException.
            return string.Format(CultureInfo.CurrentCulture, GetText(key), args);
        }
        /// <summary>
        /// The plain members below each pass their own name as the key; renaming a member leaves
        /// its key unchanged.
        /// </summary>
        public static string AllFailedTransactions { get { return GetText("AllFailedTransactions"); } }
        public static string AllMissingQuantity { get { return GetText("AllMissingQuantity"); } }
        public static string AllStocks { get { return GetText("AllStocks"); } }
        public static string BaseItemWarehouse { get { return GetText("BaseItemWarehouse"); } }
        public static string BaseQuantity { get { return GetText("BaseQuantity"); } }
        public static string BatchNumberChange { get { return GetText("BatchNumberChange"); } }
        public static string BeginningOfTheItemCode { get { return GetText("BeginningOfTheItemCode"); } }
        /// <summary>
        /// One argument fills {0}: if the stored text were "BoM of {0}",
        /// BoMOfItemCodeFormat("A100") would return "BoM of A100".
        /// </summary>
        public static string BoMOfItemCodeFormat(object arg0) { return FormatText("BoMOfItemCodeFormat", arg0); }
        public static string BoMTree { get { return GetText("BoMTree"); } }
        public static string ByProduct { get { return GetText("ByProduct"); } }
        public static string ChosenItem { get { return GetText("ChosenItem"); } }
        public static string Cost { get { return GetText("Cost"); } }
        public static string FormIsNotInOKMode { get { return GetText("FormIsNotInOKMode"); } }
        public static string FromTheStartOfTheDay { get { return GetText("FromTheStartOfTheDay"); } }
        public static string GroupedByBatches { get { return GetText("GroupedByBatches"); } }
        public static string GroupedByEmployees { get { return GetText("GroupedByEmployees"); } }
        public static string GroupedByWorkCenters { get { return GetText("GroupedByWorkCenters"); } }
        public static string InBaseItemWarehouses { get { return GetText("InBaseItemWarehouses"); } }
        public static string InProductionWarehouses { get { return GetText("InProductionWarehouses"); } }
        public static string InventoryTransfer { get { return GetText("InventoryTransfer"); } }
        public static string IsMTO { get { return GetText("IsMTO"); } }
        public static string ItemCode { get { return GetText("ItemCode"); } }
        public static string ItemName { get { return GetText("ItemName"); } }
        public static string MaCCCostAmounts { get { return GetText("MaCCCostAmounts"); } }
        public static string ManagingRejectedBatchPDCTransactions { get { return GetText("ManagingRejectedBatchPDCTransactions"); } }
        public static string Material { get { return GetText("Material"); } }
        public static string MaterialMake { get { return GetText("MaterialMake"); } }
        public static string NoFailedRowSelected { get { return GetText("NoFailedRowSelected"); } }
        public static string NoRowSelected { get { return GetText("NoRowSelected"); } }
        public static string NoSuccessfulRowSelected { get { return GetText("NoSuccessfulRowSelected"); } }
        public static string Ok { get { return GetText("Ok"); } }
        public static string Operation { get { return GetText("Operation"); } }
        public static string OrderByTimeDescending { get { return GetText("OrderByTimeDescending"); } }
        public static string PDCRedo { get { return GetText("PDCRedo"); } }
        public static string PerShift { get { return GetText("PerShift"); } }
        public static string PhantomItem { get { return GetText("PhantomItem"); } }
        public static string ProductionWarehouse { get { return GetText("ProductionWarehouse"); } }
        public static string Quantity { get { return GetText("Quantity"); } }
        public static string Receipt { get { return GetText("Receipt"); } }
        public static string Reload { get { return GetText("Reload"); } }
        public static string ShowSuccessful { get { return GetText("ShowSuccessful"); } }
        public static string SupplierMaterial { get { return GetText("SupplierMaterial"); } }
        /// <summary>
        /// Two arguments fill {0} and {1} in the order passed; the stored text may place them in
        /// either order.
        /// </summary>
        public static string ThereIsNoStockInForItemFormat(object arg0, object arg1) { return FormatText("ThereIsNoStockInForItemFormat", arg0, arg1); }
        /// <summary>
        /// The argument is an object, so a number passed here is formatted with CurrentCulture
        /// before it is inserted.
        /// </summary>
        public static string TheseBookingsWereAlreadyProcessedFormat(object arg0) { return FormatText("TheseBookingsWereAlreadyProcessedFormat", arg0); }
        public static string Tools { get { return GetText("Tools"); } }
        public static string Undo { get { return GetText("Undo"); } }
        public static string UnfinishedMaterial { get { return GetText("UnfinishedMaterial"); } }
        public static string UnfinishedProduct { get { return GetText("UnfinishedProduct"); } }
        public static string UoM { get { return GetText("UoM"); } }
        /// <summary>
        /// A new text is added as one more line of this form, with its key also entered in the
        /// translation files.
        /// </summary>
        public static string YouCanSelectRowsForOnlyOneItem { get { return GetText("YouCanSelectRowsForOnlyOneItem"); } }
    }
}
