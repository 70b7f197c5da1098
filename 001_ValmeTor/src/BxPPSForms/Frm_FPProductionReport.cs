/*
 * Builds a read-only report of planned production from per-day schedule results. The constructor
 * packs the day results and display configuration into an object array, which PreInitialize
 * unpacks into fields. Once the form has loaded, LoadData fetches item master data and merges the
 * daily plans into production order groups. FillGrid then writes one grid row per group, in list
 * order, and the grid is collapsed on its first level. Pressing the link in the assembly-line
 * column opens the work-center form for that code in place of the default link action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using BxPPSLocalization;
using SAPbouiCOM;
using BxPPSDataSets;
using BxPPSBOImplementations;
using ValmeTor.UISupport;
using TxDataSets;
using TxLocalization;


namespace ValmeTor.BxPPSForms
{
    public class Frm_FPProductionReport : BxPPSFormDA
    {
        //************************************
        //  Constants
        //************************************
        public const string FORM_TYPE_CODE = "BXPPRREP";

        /// <summary>
        /// Item UID of the grid; ItemEvent_MatrixLinkPressed compares against it to tell link
        /// presses in this grid from others.
        /// </summary>
        public const string UID_Grid = "BXPGrid";

        //Column constants
        public const string COLID_Date = "Date";
        public const string COLID_ProductCode = "PCode";
        public const string COLID_ProductName = "PName";
        public const string COLID_Quantity = "Qty";
        public const string COLID_AssemblyLine = "Ass";
        /// <summary>
        /// Holds the assembly duration as hh:mm, computed in FillGrid from the group's assembly
        /// start and finish on its assembly line.
        /// </summary>
        public const string COLID_AssemblyLineTime = "AssTime";
        public const string COLID_StartTime = "Start";
        public const string COLID_AssemblyStartTime = "AssStart";
        public const string COLID_AssemblyEndTime = "AssEnd";
        public const string COLID_EndTime = "End";
        /// <summary>
        /// The morning and afternoon columns count the group's assembly-line allocations on either
        /// side of the configured afternoon shift start.
        /// </summary>
        public const string COLID_MorningShifts = "MorShift";
        public const string COLID_AfternoonShifts = "AftShift";
        
        //************************************
        //  Fields
        //************************************
        private BxPPSGridDA myGrid;
        /// <summary>
        /// Plan results per day, ordered by date; its count sets the progress bar maximum in
        /// LoadData.
        /// </summary>
        private SortedDictionary<DateTime, ProductionScheduleResults> myDayResults;
        /// <summary>
        /// Supplies AfternoonShiftStartTime, which is used both to group the daily plans and to
        /// split the shift counts on each row.
        /// </summary>
        private ProductionDisplayConfiguration myConfiguration;
        /// <summary>
        /// FillGrid writes one grid row per group, in the order of this list.
        /// </summary>
        List<FPProductionOrderGroup> myProductionOrderGroups;
        /// <summary>
        /// FillGrid reads this with the indexer by each group's product code, so a group whose code
        /// is absent raises KeyNotFoundException.
        /// </summary>
        Dictionary<string, FPItem> myItemsByItemCode;


        //************************************
        //  Methods - Constructors
        //************************************


        public Frm_FPProductionReport(ValmeTor app, SortedDictionary<DateTime, ProductionScheduleResults> dayResults, ProductionDisplayConfiguration configuration)
            : base(app, FORM_TYPE_CODE, L.ProductionReport, 800, 400, 1, null, new object[] { dayResults, configuration })
        {
        }

        //************************************
        //  Methods - 
        //************************************

        public override void InitializeComponent()
        {
            base.InitializeComponent();

            myGrid = new BxPPSGridDA((ValmeTor)App, this, new BxLayoutConditions(1, true, 5, false), UID_Grid, 20, false);

            myGrid.AddColumn(L.Day, COLID_Date, BoGridColumnType.gct_EditText, BoFieldsType.ft_Date, 15, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.ProductCode, COLID_ProductCode, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_Items).Editable = false;
            myGrid.AddColumn(L.ProductName, COLID_ProductName, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 100, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.Quantity, COLID_Quantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 150, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.AssemblyLine, COLID_AssemblyLine, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_Items).Editable = false;
            myGrid.AddColumn(L.AssemblyLineTime, COLID_AssemblyLineTime, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 10, BoLinkedObject.lf_None).Editable = false ;
            myGrid.AddColumn(L.Start, COLID_StartTime, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 10, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.AssemblyStartTime, COLID_AssemblyStartTime, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 10, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.AssemblyEndTime, COLID_AssemblyEndTime, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 10, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.End, COLID_EndTime, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 10, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.Morning, COLID_MorningShifts, BoGridColumnType.gct_EditText, BoFieldsType.ft_Integer, 10, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumn(L.Afternoon, COLID_AfternoonShifts, BoGridColumnType.gct_EditText, BoFieldsType.ft_Integer, 10, BoLinkedObject.lf_None).Editable = false;

            myGrid.Editable = false;
            myGrid.Enabled = false;
            this.AddOKButton();
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            // The instance parameter is the two-element array built in the constructor: index 0
            // holds the day results and index 1 the configuration, and both casts depend on that
            // order.
            myDayResults = (SortedDictionary<DateTime, ProductionScheduleResults>)(instanceParam as object[])[0];
            myConfiguration = (ProductionDisplayConfiguration)(instanceParam as object[])[1];
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // LoadData must run before FillGrid, because FillGrid reads the groups and items it
            // sets.
            LoadData();
            FillGrid();
            // Set after the table has been written, so the rows being collapsed already exist.
            myGrid.AsGrid.CollapseLevel = 1;
        }



        private void LoadData()
        {
            // The progress bar is sized by the number of planned days.
            App.StartProgressBar(L.LoadingData, myDayResults.Count);
            BxPPSBLLModules.FlexProd bllFlexProd = new BxPPSBLLModules.FlexProd(App.BLLModulesManager.GetBLLModule());
            // The configuration passed to the constructor is used; only when none was handed in
            // does the grid fall back to the module's configuration.
            if (myConfiguration == null)
                myConfiguration = bllFlexProd.GetDisplayConfigurationTest();

            // Runs after the configuration is settled, since the items are fetched for it.
            myItemsByItemCode = bllFlexProd.GetItemsByItemCode(myConfiguration);

            // Attempt to group all individual shift allocations from all days into a single production order group if possible
            myProductionOrderGroups = bllFlexProd.GroupDailyProductionOrderPlans(myDayResults, myConfiguration.AfternoonShiftStartTime);
        }

        private void FillGrid()
        {
            // Freezing stops the form from redrawing while rows are added; UnFreeze sits in
            // finally so the form is released even if a lookup throws.
            this.Freeze();
            try
            {
                BxSBOValueFormaterService valueFormatter = App.ServiceManager.OpenBxSBOValueFormater();

                SBODataTable dataTable = myGrid.GetDataTableData();
                // Rows are allocated up front, one per group, and then filled by index.
                dataTable.InitRows(myProductionOrderGroups.Count);


                int row = 0;
                foreach (FPProductionOrderGroup group in myProductionOrderGroups)
                {
                    DateTime startTime = group.AbsoluteStartTime;
                    DateTime endTime = group.AbsoluteEndTime;
                    // The assembly times are the group's start and finish on its own assembly-line
                    // work center, while startTime and endTime span the whole group.
                    DateTime assemblyStartTime = group.GetStartTimeForWorkCenter(group.AssemblyLineCode);
                    DateTime assemblyEndTime = group.GetFinishTimeForWorkCenter(group.AssemblyLineCode);

                    FPItem item = myItemsByItemCode[group.ProductCode];
                    decimal quantityInUnits = group.TotalQuantity;
                    // Divides by items per production unit, treating zero as one: a TotalQuantity
                    // of 120 with 24 per unit gives 5, and with 0 per unit it stays 120.
                    decimal quantityInItems = quantityInUnits / (item.ItemsPerProductionUnit == decimal.Zero ? decimal.One : item.ItemsPerProductionUnit);
                    // The cast truncates, so 95.9 minutes becomes 95.
                    int minutesForPallet = (int)(assemblyEndTime - assemblyStartTime).TotalMinutes;

                    dataTable.AddCell(row, 0, COLID_Date, BxCoreUtility.ToString(group.PlanDay));
                    dataTable.AddCell(row, 1, COLID_ProductCode, group.ProductCode);
                    dataTable.AddCell(row, 2, COLID_ProductName, myItemsByItemCode[group.ProductCode].ItemName);
                    // Shows the converted figure, then two spaces, then the raw total and the
                    // item's inventory unit in brackets.
                    dataTable.AddCell(row, 3, COLID_Quantity, valueFormatter.DecimalToString(quantityInItems, BxNumberType.Quantity) + "  (" + valueFormatter.DecimalToString(quantityInUnits, BxNumberType.Quantity) + " " + item.InventoryUoM + ")");
                    dataTable.AddCell(row, 4, COLID_AssemblyLine, group.AssemblyLineCode);
                    // Formats minutes as hours:minutes with at least two digits each: 95 gives
                    // 01:35, and hours do not wrap at 24, so 1500 gives 25:00.
                    dataTable.AddCell(row, 5, COLID_AssemblyLineTime, (minutesForPallet / 60).ToString("00") + ":" + (minutesForPallet % 60).ToString("00"));
                    // Only the clock time is shown; the date part of each instant is dropped.
                    dataTable.AddCell(row, 6, COLID_StartTime, DateTimeToTimeInternal(startTime));
                    dataTable.AddCell(row, 7, COLID_AssemblyStartTime, DateTimeToTimeInternal(assemblyStartTime));
                    dataTable.AddCell(row, 8, COLID_AssemblyEndTime, DateTimeToTimeInternal(assemblyEndTime));
                    dataTable.AddCell(row, 9, COLID_EndTime, DateTimeToTimeInternal(endTime));
                    // The true flag counts the morning allocations and false counts the afternoon
                    // ones, both measured against the configured afternoon shift start.
                    dataTable.AddCell(row, 10, COLID_MorningShifts, BxCoreUtility.ToString(group.GetNumberOfAllocationsForWorkCenterAndTime(group.AssemblyLineCode, myConfiguration.AfternoonShiftStartTime, true)));
                    dataTable.AddCell(row, 11, COLID_AfternoonShifts, BxCoreUtility.ToString(group.GetNumberOfAllocationsForWorkCenterAndTime(group.AssemblyLineCode, myConfiguration.AfternoonShiftStartTime, false)));

                    ++row;
                }

                // The filled table is written back only after every row has been built.
                myGrid.SetDataTableData(dataTable);
                myGrid.AutoResizeColumnsAndSetRowHeadersWidth();

                // Zero rows means the grouping returned no groups.
                if (row == 0)
                    App.ShowBlueText(L.NoDataFound);
            }
            finally
            {
                this.UnFreeze();
            }
        }

        /// <summary>
        /// Keeps only the hour and minute, so seconds are discarded and 14:07:59 shows as 14:07 in
        /// the SBO display format.
        /// </summary>
        string DateTimeToTimeInternal(DateTime dateTime)
        {
            return new BxTime(dateTime.Hour, dateTime.Minute).SBODisplayFormat;
        }

        //************************************
        //  Event and methods - SBO Events (BxItemEvents)
        //************************************

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

            // Acts only before the action: the column is bound to the items link object, so
            // without cancelling, the default link would run with the work-center code.
            if (eventData.ItemUID == UID_Grid && eventData.BeforeAction && eventData.ColUID == COLID_AssemblyLine)
            {
                // Reads the code from the clicked row of the grid.
                string workCenterCode = myGrid.GetValueString(COLID_AssemblyLine, eventData.Row);
                App.ServiceManager.UIFactory.NewFrm_WorkCenter(workCenterCode);

                // Cancels the default link handling.
                bubbleEvent.Value = false;
            }
        }
    }
}
