/*
 * Holds the Gantt display settings for operations: colouring, label kind, resource sort order and
 * which details tooltips and bars show. It also converts them to and from one text string.
 * SaveToString writes 21 values joined by the separator, each flag as "1" or "0" and each enum as
 * its integer. LoadFromString reads those values back by position, so the two methods must keep
 * exactly the same order. Loading starts from the constructor defaults and overwrites them one at
 * a time, so a short or malformed string still yields a complete set of options.
 */
namespace GalnoVik
{
    using System;

    public class GalnoVikOptions
    {
        /// <summary>
        /// Joins the saved values. It is three characters long, so it cannot occur inside the
        /// single digits that SaveToString writes for each value.
        /// </summary>
        private static string STR_Separator = "|||";

        /// <summary>
        /// Each member is saved as its integer and has an implicit value of 0 to 3 in declaration
        /// order. Reordering or inserting a member changes what strings already saved will mean
        /// when loaded.
        /// </summary>
        public enum OperationColorings
        {
            ByProductionOrder,
            ByProduct,
            ByProdejct,
            ByMTOScenario
        }

        /// <summary>
        /// Saved at position 1 as 0, 1 or 2 in declaration order, so the same ordering rule applies
        /// here.
        /// </summary>
        public enum OperationLabelKinds
        {
            ProductionOrderDocNum,
            ProductionOrderDocnumWithOperation,
            Product
        }

        /// <summary>
        /// Saved at position 14, in the middle of the flags, as 0 or 1.
        /// </summary>
        public enum ResourceSortModes
        {
            Alphabetically,
            FirstAllocation
        }

        protected OperationColorings myColoring;
        protected OperationLabelKinds myOperationLabelKind;

        protected bool myShowProductionOrderDocNumOnOperationToolTip;
        protected bool myShowProductCodeAndNameOnOperationToolTip;
        protected bool myShowOperationCodeAndNameOnToolTip;
        protected bool myShowOperationPlannedQuantityOnToolTip;
        protected bool myShowOperationCompletedQuantityOnToolTip;
        protected bool myShowOperationQuantityRatio;
        protected bool myShowBrokenAllocationOnToolTip;
        protected bool myShowMTOInfoOnToolTip;
        protected bool myShowAllocationIntervalOnToolTip;
        protected bool myShowCapacityIntervalOnToolTip;
        protected bool myShowMTOAndCustomCodeOnToolTip;
        protected bool myShowCustomerCodeAndNameOnToolTip;
        protected bool myShowDaysWithoutCapacityResources;
        protected bool myShowQuantityRatioWithinOperationBar;

        protected bool myShowMTOAndCustomCode;

        protected bool myShowDelayedOperation;

        /// //////////////////////////////////////////////////////////////////
        public static GalnoVikOptions LoadFromString(string s)
        {
            // Starts from the constructor defaults, so any setting the string does not supply
            // keeps its default.
            GalnoVikOptions retval = new GalnoVikOptions();
            // Any exception is swallowed, whether from a null string, a non-numeric enum part or
            // fewer than 11 parts. Settings read before the failure keep their parsed values, and
            // the rest keep their defaults. For example, "2|||0" sets Coloring to 2 and
            // OperationLabelKind to 0, then fails reading index 2, leaving every flag at its
            // default.
            try
            {
                // StringSplitOptions.None keeps empty parts. The trailing separator that
                // SaveToString writes therefore adds one empty 22nd element, which is never read.
                string[] str = s.Split(new string[] { STR_Separator }, StringSplitOptions.None);

                // Indexes 0 to 10 are read without a length check. A string with fewer parts
                // throws at the first missing index, and that ends the load.
                retval.Coloring = (OperationColorings)Convert.ToInt32(str[0]);
                retval.OperationLabelKind = (OperationLabelKinds)Convert.ToInt32(str[1]);
                // A flag is true only for exactly "1". Any other text, including "true", "0" or an
                // empty part, gives false.
                retval.ShowProductionOrderDocNumOnOperationToolTip = str[2] == "1";
                retval.ShowProductCodeAndNameOnOperationToolTip = str[3] == "1";
                retval.ShowOperationCodeAndNameOnToolTip = str[4] == "1";
                retval.ShowOperationPlannedQuantityOnToolTip = str[5] == "1";
                retval.ShowOperationCompletedQuantityOnToolTip = str[6] == "1";
                retval.ShowOperationQuantityRatio = str[7] == "1";
                retval.ShowBrokenAllocationOnToolTip = str[8] == "1";
                retval.ShowDaysWithoutCapacityResources = str[9] == "1";
                retval.ShowQuantityRatioWithinOperationBar = str[10] == "1";
                // Positions 11 to 20 are read only when present. A string with 11 to 20 parts
                // still loads, and the settings past its end keep the constructor defaults.
                if(str.Length > 11) retval.ShowMTOInfoOnToolTip = str[11] == "1";
                if(str.Length > 12) retval.ShowProjectCodeOnToolTip = str[12] == "1";
                if(str.Length > 13) retval.ShowDueDateOnToolTip = str[13] == "1";
                // Position 14 holds an enum integer rather than a flag. It is converted the same
                // way as positions 0 and 1, and must stay at this index to match SaveToString.
                if(str.Length > 14) retval.ResourceSortMode = (ResourceSortModes)Convert.ToInt32(str[14]);
                if(str.Length > 15) retval.ShowAllocationIntervalOnToolTip = str[15] == "1";
                if(str.Length > 16) retval.ShowCapacityIntervalOnToolTip = str[16] == "1";
                if(str.Length > 17) retval.ShowMTOAndCustomCode = str[17] =="1";
                if(str.Length > 18) retval.ShowMTOAndCustomCodeOnToolTip = str[18] == "1";
                if (str.Length > 19) retval.ShowCustomerCodeAndNameOnToolTip = str[19] == "1";
                if (str.Length > 20) retval.ShowDelayedOperation = str[20] == "1";
            }
            catch(Exception) { }
            return retval;
        }

        /// <summary>
        /// Typ barvení operací v ganttu
        /// </summary>
        public OperationColorings Coloring
        {
            get { return this.myColoring; }
            set { this.myColoring = value; }
        }

        /// <summary>
        /// Typ popisku operací v ganttu
        /// </summary>
        public OperationLabelKinds OperationLabelKind
        {
            get { return this.myOperationLabelKind; }
            set { this.myOperationLabelKind = value; }
        }

        /// <summary>
        /// Příznak zobrazení čísla výrobního příkazu v ToolTip nad názvem operace
        /// </summary>
        public bool ShowProductionOrderDocNumOnOperationToolTip
        {
            get { return this.myShowProductionOrderDocNumOnOperationToolTip; }
            set { this.myShowProductionOrderDocNumOnOperationToolTip = value; }
        }

        /// <summary>
        /// Příznak zobrazení kódu a názvu produktu v ToolTip nad názvem operace
        /// </summary>
        public bool ShowProductCodeAndNameOnOperationToolTip
        {
            get { return this.myShowProductCodeAndNameOnOperationToolTip; }
            set { this.myShowProductCodeAndNameOnOperationToolTip = value; }
        }

        /// <summary>
        /// Příznak zobrazení kódu a názvu operace v ToolTip nad názvem operace
        /// </summary>
        public bool ShowOperationCodeAndNameOnToolTip
        {
            get { return this.myShowOperationCodeAndNameOnToolTip; }
            set { this.myShowOperationCodeAndNameOnToolTip = value; }
        }

        /// <summary>
        /// Příznak zobrazení plánovaného množství v ToolTip nad názvem operace
        /// </summary>
        public bool ShowOperationPlannedQuantityOnToolTip
        {
            get { return this.myShowOperationPlannedQuantityOnToolTip; }
            set { this.myShowOperationPlannedQuantityOnToolTip = value; }
        }

        /// <summary>
        /// Příznak zobrazení hotového množství v ToolTip nad názvem operace
        /// </summary>
        public bool ShowOperationCompletedQuantityOnToolTip
        {
            get { return this.myShowOperationCompletedQuantityOnToolTip; }
            set { this.myShowOperationCompletedQuantityOnToolTip = value; }
        }

        /// <summary>
        /// Příznak zobrazení poměru hotového množství v ToolTip nad názvem operace
        /// </summary>
        public bool ShowOperationQuantityRatio
        {
            get { return this.myShowOperationQuantityRatio; }
            set { this.myShowOperationQuantityRatio = value; }
        }

        /// <summary>
        /// Příznak zobrazení textu pro rozpadlou alokaci v ToolTipu nad alokaci operace
        /// </summary>
        public bool ShowBrokenAllocationOnToolTip
        {
            get { return this.myShowBrokenAllocationOnToolTip; }
            set { this.myShowBrokenAllocationOnToolTip = value; }
        }

        /// <summary>
        /// Příznak zobrazení informací o MTO a MTO kódu v ToolTipu nad okem u MTO operací
        /// </summary>
        public bool ShowMTOInfoOnToolTip
        {
            get { return this.myShowMTOInfoOnToolTip; }
            set { this.myShowMTOInfoOnToolTip = value; }
        }

        public bool ShowProjectCodeOnToolTip { get; set; }
        public bool ShowDueDateOnToolTip { get; set; }

        public bool ShowAllocationIntervalOnToolTip
        { 
            get { return this.myShowAllocationIntervalOnToolTip; }
            set { this.myShowAllocationIntervalOnToolTip = value; } 
        }

        public bool ShowCapacityIntervalOnToolTip
        { 
            get { return this.myShowCapacityIntervalOnToolTip; } 
            set { this.myShowCapacityIntervalOnToolTip = value; } 
        }

        public bool ShowMTOAndCustomCodeOnToolTip
        { 
            get { return this.myShowMTOAndCustomCodeOnToolTip; } 
            set { this.myShowMTOAndCustomCodeOnToolTip = value; } 
        }

        public bool ShowCustomerCodeAndNameOnToolTip
        { 
            get { return this.myShowCustomerCodeAndNameOnToolTip; } 
            set { this.myShowCustomerCodeAndNameOnToolTip = value; } 
        }

        /// <summary>
        /// Příznak zobrazení dní bez alokací na kapacitních skupinách v Ganttu
        /// </summary>
        public bool ShowDaysWithoutCapacityResources
        {
            get { return this.myShowDaysWithoutCapacityResources; }
            set { this.myShowDaysWithoutCapacityResources = value; }
        }

        /// <summary>
        /// Příznak zobrazení poměru splnění v rámci operace - zobrazí barevné pozadí odpovídající hotovému množství
        /// </summary>
        public bool ShowQuantityRatioWithinOperationBar
        {
            get { return this.myShowQuantityRatioWithinOperationBar; }
            set { this.myShowQuantityRatioWithinOperationBar = value; }
        }

        public bool ShowMTOAndCustomCode 
        { 
            get { return this.myShowMTOAndCustomCode; } 
            set { this.myShowMTOAndCustomCode = value; } 
        }

        public bool ShowDelayedOperation
        {
            get { return this.myShowDelayedOperation; }
            set { this.myShowDelayedOperation = value; }
        }

        /// <summary>
        /// Režim třídění kapacitních skupin
        /// </summary>
        public ResourceSortModes ResourceSortMode { get; set; }


        /// <summary>
        /// Inicializace
        /// </summary>
        public GalnoVikOptions()
        {
            // ByProductionOrder is 0 and ProductionOrderDocnumWithOperation is 1, so a string
            // saved from default options begins with "0|||1|||".
            this.myColoring = OperationColorings.ByProductionOrder;
            this.myOperationLabelKind = OperationLabelKinds.ProductionOrderDocnumWithOperation;
            this.ResourceSortMode = ResourceSortModes.Alphabetically;
            this.myShowProductionOrderDocNumOnOperationToolTip = true;
            this.myShowProductCodeAndNameOnOperationToolTip = true;
            this.myShowOperationCodeAndNameOnToolTip = true;
            this.myShowOperationPlannedQuantityOnToolTip = true;
            this.myShowOperationCompletedQuantityOnToolTip = true;
            this.myShowOperationQuantityRatio = true;
            this.myShowBrokenAllocationOnToolTip = true;
            this.myShowMTOInfoOnToolTip = true;
            this.ShowProjectCodeOnToolTip = true;
            this.ShowDueDateOnToolTip = true;
            this.myShowAllocationIntervalOnToolTip = true;
            this.myShowCapacityIntervalOnToolTip = true;
            this.myShowCustomerCodeAndNameOnToolTip = true;
            // ShowDaysWithoutCapacityResources and ShowDelayedOperation are the only flags set
            // false here. ShowMTOAndCustomCode and ShowMTOAndCustomCodeOnToolTip are not assigned
            // at all, so they also start false, while every other flag starts true.
            this.myShowDaysWithoutCapacityResources = false;
            this.myShowQuantityRatioWithinOperationBar = true;
            this.myShowDelayedOperation = false;
        }

        /// <summary>
        /// Uložení nastavení do textového řetězce
        /// </summary>
        public string SaveToString()
        {
            // Appends each value followed by the separator, so the result always ends with a
            // separator and carries 21 values. With default settings it reads
            // "0|||1|||1|||1|||1|||1|||1|||1|||1|||0|||1|||1|||1|||1|||0|||1|||1|||0|||0|||1|||0|||".
            string retval = "";

            // Convert.ToInt32 on an enum gives its underlying integer; for example, ByMTOScenario
            // becomes "3".
            retval += Convert.ToInt32(Coloring).ToString() + STR_Separator;
            retval += Convert.ToInt32(OperationLabelKind).ToString() + STR_Separator;

            retval += (ShowProductionOrderDocNumOnOperationToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowProductCodeAndNameOnOperationToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowOperationCodeAndNameOnToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowOperationPlannedQuantityOnToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowOperationCompletedQuantityOnToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowOperationQuantityRatio ? "1" : "0") + STR_Separator;
            retval += (ShowBrokenAllocationOnToolTip ? "1" : "0") + STR_Separator;
            // Positions 9 and 10 hold the days-without-capacity flag and the in-bar ratio flag,
            // before the MTO info flag at 11. LoadFromString reads them at the same indexes.
            retval += (ShowDaysWithoutCapacityResources ? "1" : "0") + STR_Separator;
            retval += (ShowQuantityRatioWithinOperationBar ? "1" : "0") + STR_Separator;

            // Positions 11 to 20 follow in the order that LoadFromString checks them. A new
            // setting must be appended after position 20 and read behind a matching length check.
            // Otherwise, strings with fewer parts would fail or be read into the wrong settings.
            retval += (ShowMTOInfoOnToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowProjectCodeOnToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowDueDateOnToolTip ? "1" : "0") + STR_Separator;
            retval += Convert.ToInt32(ResourceSortMode).ToString() + STR_Separator;
            retval += (ShowAllocationIntervalOnToolTip? "1" : "0") + STR_Separator;
            retval += (ShowCapacityIntervalOnToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowMTOAndCustomCode ? "1" : "0") + STR_Separator;
            retval += (ShowMTOAndCustomCodeOnToolTip ? "1" : "0") + STR_Separator;
            retval += (ShowCustomerCodeAndNameOnToolTip ? "1" : "0") + STR_Separator;
            // The last value, position 20, still gets a separator after it, which the loader's
            // split turns into an ignored empty part.
            retval += (ShowDelayedOperation ? "1" : "0") + STR_Separator;

            return retval;
        }
    }
}
