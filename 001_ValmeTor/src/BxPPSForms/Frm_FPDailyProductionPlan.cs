/*
 * A weekly daily-production-plan editor: it loads the plan rows of the Monday-based week picked in
 * the date fields into a grid, adds blank rows for each working day, and checks the edited rows
 * before saving or planning. Load fills the grid, OK saves the week directly or through a save
 * form when changes affect production, and Calculate turns the edited rows into main-product
 * requirements. Calculate then runs day scheduling and two planning passes and opens a preview
 * form with the results. The grid, the date fields, the display configuration and the last day
 * schedule are shared state across these handlers.
 */
using System;
using System.Windows.Forms;

using SAPbouiCOM;
using System.Collections.Generic;
using SAPbobsCOM;
using BxLibCore;
using BxLib;
using BxPPSDataSets;
using BxPPSBLLModules;
using BxPPSLocalization;
using ValmeTor.UISupport;
namespace ValmeTor.BxPPSForms
{
    public class Frm_FPDailyProductionPlan : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXFPDPP";

        public const string UID_DATEFROM = "DPPDtFr";
        public const string UID_DATETO = "DPPDtTo";

        public const string UID_BTNLOAD = "DPPLoad";
        public const string UID_BTNCALCULATE = "DPPCalc";

        protected BxLabeledItem myDateFrom;
        protected BxLabeledItem myDateTo;

        protected Grd_FPDailyProductionPlan myGrid;

        /// <summary>
        /// Number of blank rows inserted for every working day on each load, so new plan lines can
        /// be typed in directly.
        /// </summary>
        protected const int NUMEMPTYROWS = 6;

        /// <summary>
        /// Source of temporary codes for blank rows; it is set to 1 in InitializeComponent and only
        /// increases, so codes stay distinct across reloads of the same form.
        /// </summary>
        protected int myRowCodeTmp;

        /// <summary>
        /// Day schedule from the last Calculate, passed on to the preview form.
        /// </summary>
        protected SortedDictionary<DateTime, ProductionScheduleResults> myDayResults;
        protected ProductionDisplayConfiguration myConfiguration;

        protected BxFormattedSearchEngineExtension myFormattedSearchExtension;

        private List<string> myAssemblyWorkCenters;
        private List<string> myTeamItems;

        public List<string> AssemblyWorkCenters
        {
            get { return myAssemblyWorkCenters; }
        }
        public List<string> TeamItems
        {
            get { return myTeamItems; }
        }

        /// <summary>
        /// Starts true and is cleared either by the constructor or by the first before-action
        /// Cancel press, so at most one Cancel press is blocked.
        /// </summary>
        private bool myClickCancelToSendMessageToWeeklyPlanExtensionsScriptToCreatePackagingAndStatisticsButtonBecauseThereIsNoOtherKnownReasonableWayForIt = true;

        public Frm_FPDailyProductionPlan(ValmeTor app)
            : base(app, FORM_TYPE_CODE, L.DailyProductionPlan, 920, 600, 2)
        {
            // If the cancel press raised here reaches ItemEvent_ItemPressed while the flag is
            // still set, the before-action branch clears it and sets the bubble value to false, so
            // the form is not closed.
            if (myClickCancelToSendMessageToWeeklyPlanExtensionsScriptToCreatePackagingAndStatisticsButtonBecauseThereIsNoOtherKnownReasonableWayForIt)
            {
                ClickCancelButton();
                myClickCancelToSendMessageToWeeklyPlanExtensionsScriptToCreatePackagingAndStatisticsButtonBecauseThereIsNoOtherKnownReasonableWayForIt = false;
            }
        }

        /// <summary>
        /// Reads the display configuration for assembly lines and team items, then builds the date
        /// fields, the Load button, the editable grid and the Calculate/OK/Cancel buttons. DateFrom
        /// defaults to a week from today and DateTo to seven days after that, and DateTo is
        /// disabled because it always follows DateFrom.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            BxPPSBLLModules.FlexProd flexProdModule = App.BLLModulesManager.GetFlexProdModule();
            myConfiguration = flexProdModule.GetDisplayConfigurationTest();
            myAssemblyWorkCenters = myConfiguration.AssemblyLines;
            myTeamItems = myConfiguration.TeamItems;

            myRowCodeTmp = 1;

            BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            myDateFrom = box.AddLabeledEditText(L.DateFrom, UID_DATEFROM, 0, BxLinkedObject.NONE, UID_DATEFROM,null,BxDataType.DateTime, 13);

            box = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, false));
            myDateTo = box.AddLabeledEditText(L.DateTo, UID_DATETO, 0, BxLinkedObject.NONE, UID_DATETO,null,BxDataType.DateTime, 13);

            box = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, false));
            BxPushButtonGroup group = new BxPushButtonGroup(App, box, 1, HorizontalAlignment.Left);
            group.Add(UID_BTNLOAD, L.Load);

            myGrid = new Grd_FPDailyProductionPlan(App, this);
            myGrid.Editable = true;
            myGrid.Enabled = true;

            myDateFrom.ValueAsDateTime = DateTime.Today.AddDays(7);
            myDateFrom.DataEntryItem.AffectsFormMode = false;
            myDateTo.Enable = false;
            myDateTo.ValueAsDateTime = myDateFrom.ValueAsDateTime.AddDays(7);
            myDateTo.DataEntryItem.AffectsFormMode = false;

            SBOForm.AutoManaged = true;

            AddButton(L.Calculate, UID_BTNCALCULATE);

            AddOKButton();
            AddCancelButton();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            // Loading here fills the grid as soon as the form opens, without a Load press.
            Reload();
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            myFormattedSearchExtension = new BxFormattedSearchEngineExtension(this);
            myFormattedSearchExtension.Initialize();

            // Load is the default button until a load runs; OnLoadPressed then makes Calculate the
            // default.
            SBOForm.DefButton = UID_BTNLOAD;
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_BTNLOAD)
                {
                    OnLoadPressed();
                }
                else if (eventData.ItemUID == UID_BTNCALCULATE)
                {
                    OnCalculatePressed();
                }
                else if (eventData.ItemUID == OKButtonID)
                {
                    OnSavePressed();
                }
            }
            else
            {
                // Only the Cancel press made while the flag is still set is swallowed; later
                // presses pass through.
                if (eventData.ItemUID == CancelButtonID)
                {
                    if (myClickCancelToSendMessageToWeeklyPlanExtensionsScriptToCreatePackagingAndStatisticsButtonBecauseThereIsNoOtherKnownReasonableWayForIt)
                    {
                        myClickCancelToSendMessageToWeeklyPlanExtensionsScriptToCreatePackagingAndStatisticsButtonBecauseThereIsNoOtherKnownReasonableWayForIt = false;
                        bubbleEvent.Value = false;
                    }
                }
            }
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_DATEFROM)
                {
                    // Keeps DateTo exactly seven days after the new DateFrom, through the user
                    // data sources.
                    SetUDSDateTimeValue(UID_DATETO, GetUDSDateTimeValue(UID_DATEFROM).AddDays(7));
                }
            }
        }

        public void ReloadAfterSave()
        {
            Reload();
            // Reload marks the grid as changed, so the mode is set back to OK afterwards.
            FormMode = BxFormMode.OK;
        }

        /// <summary>
        /// Validates the grid rows, then asks the production module whether the week's changes
        /// touch production. If they do, a separate save form takes over and this form is disabled;
        /// otherwise the week is saved under the current user's key and the grid is reloaded.
        /// </summary>
        private bool OnSavePressed()
        {
            var newRows = BxPPSDataSet.Me.NewFPDailyPlansDataTable();

            BxUserTableCustomRowCollection customFieldsForCodes;
            if (!SaveToDataTable(newRows, out customFieldsForCodes))
            {
                return false;
            }

            DateTime newDate = myDateFrom.ValueAsDateTime;
            bool inProduction;
            App.BLLModulesManager.GetFlexProdModule().FPDailyPlans_WeekGetChanges(newRows, newDate, out inProduction, false);

            if (inProduction)
            {
                Frm_FPDailyPlanSave form = App.ServiceManager.UIFactory.NewFrm_FPDailyPlanSave(newRows, customFieldsForCodes,
                    newDate, this);
                DisableForServerForm(form);
            }
            else
            {
                App.BLLModulesManager.GetFlexProdModule().FPDailyPlans_SaveWeek(newRows, customFieldsForCodes, newDate, null, null,
                    App.DIApplication.GetCurrentUserNew().InternalKeySBO);
                App.ShowGreenText(L.DailyPlansSavedSuccessfully);
                ReloadAfterSave();
            }

            return true;
        }

        /// <summary>
        /// Copies the grid into the table and checks it. Two rows with different codes may not
        /// share work center, item code (both compared case-insensitively) and day, and every row
        /// needs a team, an ordering sequence and an assembly work center. An empty table passes.
        /// </summary>
        private bool SaveToDataTable(BxPPSDataSet.FPDailyPlansDataTable table, out BxUserTableCustomRowCollection customFieldsForCodes)
        {
            bool ok = true;

            myGrid.Save(table, out customFieldsForCodes);

            // Both loops stop at the first failing check, so the user sees a single message box.
            foreach (var row in table)
            {
                foreach (var row2 in table)
                {
                    if (row.Code != row2.Code)
                    {
                        if (BxCoreUtility.StringCompareCaseInsensitive(row.AssemblyWorkCenter, row2.AssemblyWorkCenter) == 0 &&
                            BxCoreUtility.StringCompareCaseInsensitive(row.ItemCode, row2.ItemCode) == 0 &&
                            row.Day == row2.Day)
                        {
                            App.MessageBox(L.ThereAreMoreRowsSameAssWCItemCodeDay);
                            ok = false;
                        }
                    }

                    // This test is on the outer row, so it is repeated for each inner row; a row
                    // missing its team fails on the first inner pass.
                    if (!(!BxCoreUtility.IsEmpty(row.TeamIdentifier) && !BxCoreUtility.IsEmpty(row.OrderingSequence)) ||
                        BxCoreUtility.IsEmpty(row.AssemblyWorkCenter))
                    {
                        App.MessageBox(L.TeamAndOrderingMustBeFilled);
                        ok = false;
                    }
                    if (!ok)
                    {
                        break;
                    }
                }
                if (!ok)
                {
                    break;
                }
            }

            return ok;
        }

        /// <summary>
        /// Reloads the configuration so new settings are used, builds the requirements, schedules
        /// the days, groups the orders by the afternoon shift start, splits the parameters by shift
        /// and plans twice, then shows the preview.
        /// </summary>
        private void OnCalculatePressed()
        {
            BxPPSBLLModules.FlexProd flexProdBusiness = App.BLLModulesManager.GetFlexProdModule();
            myConfiguration = flexProdBusiness.GetDisplayConfigurationTest();

            BxPPSDataSet.FPDailyPlansDataTable table;
            BxUserTableCustomRowCollection customFieldsForCodes;
            MaterialPlanningParameters parameters = GetMaterialPlanningParameters(out table, out customFieldsForCodes);

            // Null means the grid rows failed validation and a message was already shown.
            if (parameters == null) return;

            // With no rows that carry an item code nothing is scheduled and no preview opens.
            if (parameters.MainProducts.Count > 0)
            {
                ProductionMaterialPlanningResults planningResult, planningResultJustCookings, planningResultToCancelOldProdOrdersIfOrderHasChanged = null;

                try
                {
                    // The bar is stopped in the finally block, so an exception in scheduling or
                    // planning still removes it.
                    App.StartProgressBar(L.Calculating, 2);
                    myDayResults = flexProdBusiness.ScheduleDaysForMainProducts(parameters);

                    Dictionary<string, FPItem> fpItems = flexProdBusiness.GetItemsByItemCode(myConfiguration);

                    List<FPProductionOrderGroup> prodOrderGroups = 
                        flexProdBusiness.GroupDailyProductionOrderPlans(myDayResults, 
                                                                        myConfiguration.AfternoonShiftStartTime);

                    parameters = flexProdBusiness.SplitMaterialPlanningParametersByShift(parameters, prodOrderGroups);

                    planningResult = flexProdBusiness.PlanDays(parameters, 
                                                               App.ServiceManager.ConfigService.ShiftPlanForDailyProductionPlan, 
                                                               App.ServiceManager.ConfigService.WorkingHoursForDailyProductionPlan, 
                                                               App.ServiceManager.ConfigService.WorkingHoursForCooking,
                                                               false);

                    // Same inputs as the first pass but with the last argument true; the result is
                    // passed to the preview as the cookings-only result.
                    planningResultJustCookings = flexProdBusiness.PlanDays(parameters,
                                                               App.ServiceManager.ConfigService.ShiftPlanForDailyProductionPlan,
                                                               App.ServiceManager.ConfigService.WorkingHoursForDailyProductionPlan,
                                                               App.ServiceManager.ConfigService.WorkingHoursForCooking,
                                                               true);
                }
                finally
                {
                    App.StopProgressBar();
                }

                // The third result is passed as null because nothing above assigns it.
                ApplyDailyPlanning(planningResult,planningResultJustCookings, planningResultToCancelOldProdOrdersIfOrderHasChanged,
                                                    table, customFieldsForCodes,
                                                    myDateFrom.ValueAsDateTime);
            }
        }

        /// <summary>
        /// Hands all results, the day schedule, the configuration and the rows to the preview form,
        /// and disables this form while that form is open.
        /// </summary>
        void ApplyDailyPlanning(ProductionMaterialPlanningResults planningResult, ProductionMaterialPlanningResults planningResultJustCookings,
            ProductionMaterialPlanningResults planningResultToCancelOldProdOrdersIfOrderHasChanged,
            BxPPSDataSet.FPDailyPlansDataTable dailyPlansTable, BxUserTableCustomRowCollection customFieldsForCodes, DateTime startDay)
        {
            Frm_FPDailyPlanPreview form = App.ServiceManager.UIFactory.NewFrm_FPDailyPlanPreview(planningResult, 
                planningResultJustCookings,
                planningResultToCancelOldProdOrdersIfOrderHasChanged,
                myDayResults, myConfiguration, this,
                dailyPlansTable, customFieldsForCodes,
                startDay);

            DisableForServerForm(form);
        }

        public void Reload()
        {
            OnLoadPressed();
        }

        /// <summary>
        /// Will always reload the week containting date selected in UID_DATEFROM
        /// </summary>
        private void OnLoadPressed()
        {
            DateTime actualDateFrom = myDateFrom.ValueAsDateTime;

            // Moves back to the Monday of the chosen week: a Wednesday goes back two days to the
            // Monday before it.
            while (actualDateFrom.DayOfWeek != DayOfWeek.Monday)
            {
                actualDateFrom = actualDateFrom.AddDays(-1);
            }

            // Fields change only when the date was not already a Monday; DateTo then becomes the
            // following Monday, giving a seven-day interval.
            if (myDateFrom.ValueAsDateTime.Date != actualDateFrom.Date)
            {
                myDateFrom.ValueAsDateTime = actualDateFrom;
                myDateTo.ValueAsDateTime = actualDateFrom.AddDays(7);
            }


            var table = App.BLLModulesManager.GetBLLModule().FPDailyPlans_QueryByDateInterval(App.DBConnectionParams,
                                                                  myDateFrom.ValueAsDateTime, myDateTo.ValueAsDateTime, true);

            // Blank rows go into the queried table before it reaches the grid.
            AddEmptyRows(table, myDateFrom.ValueAsDateTime, myDateTo.ValueAsDateTime);

            myGrid.Refresh(table);

            // After a load, Enter triggers Calculate.
            SBOForm.DefButton = UID_BTNCALCULATE;
        }

        /// <summary>
        /// For each working day from startDay up to but not including endDay, inserts NUMEMPTYROWS
        /// blank rows before the first row of a later day, or at the end if none exists. For rows
        /// for Monday and Wednesday, Tuesday's blanks go right before the first Wednesday row.
        /// </summary>
        private void AddEmptyRows(BxPPSDataSet.FPDailyPlansDataTable table, DateTime startDay, DateTime endDay)
        {
            BxPPSBLLModules.FlexProd flexProdBusiness = App.BLLModulesManager.GetFlexProdModule();
            DateTime day = startDay.Date;
            // One dictionary is reused for every working-day check in the loop.
            BxDictionary<DateTime, bool> brigade = new BxDictionary<DateTime, bool>();
            while (day < endDay.Date)
            {
                if (!flexProdBusiness.PlanDays_IsWorkingDay(day, App.ServiceManager.ConfigService.ShiftPlanForDailyProductionPlan,
                        App.ServiceManager.ConfigService.WorkingHoursForDailyProductionPlan, brigade))
                {
                    day = day.AddDays(1);
                    continue;
                }

                // The search assumes rows are ordered by day; the first later day marks the
                // insertion point.
                int index = table.Rows.Count;

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    if (table[i].Day.Date > day.Date)
                    {
                        index = i;
                        break;
                    }
                }

                for (int i = 0; i < NUMEMPTYROWS; i++)
                {
                    BxPPSDataSet.FPDailyPlansRow row = table.NewFPDailyPlansRow();
                    BxCoreUtility.SetCodeAndName(row, myRowCodeTmp++, true);
                    row.Day = day.Date;
                    // Each blank goes in at the same index, so all of a day's blanks stay together
                    // before the later days.
                    table.Rows.InsertAt(row, index);
                }

                day = day.AddDays(1);
            }
        }

        /// <summary>
        /// Checks the grid rows and builds one main-product requirement per row that has an item
        /// code. The returned table holds the rows as read from the grid; null means the rows
        /// failed validation.
        /// </summary>
        private MaterialPlanningParameters GetMaterialPlanningParameters(out BxPPSDataSet.FPDailyPlansDataTable table,
            out BxUserTableCustomRowCollection customFieldsForCodes)
        {
            table = BxPPSDataSet.Me.NewFPDailyPlansDataTable();
            MaterialPlanningParameters parameters = new MaterialPlanningParameters();

            if (!SaveToDataTable(table, out customFieldsForCodes))
            {
                return null;
            }

            // The copy lets the table be restored after FPDailyPlans_WeekGetChanges, whatever that
            // call changes in its rows.
            var tableCopy = (BxPPSDataSet.FPDailyPlansDataTable)table.Copy();

            DateTime newDateFrom = myDateFrom.ValueAsDateTime;
            bool inProduction;

            App.BLLModulesManager.GetFlexProdModule().FPDailyPlans_WeekGetChanges(table, newDateFrom, out inProduction, true);

            foreach (var row in table)
            {
                // Blank rows without an item code add no requirement.
                if (BxCoreUtility.IsEmpty(row.ItemCode))
                {
                    continue;
                }

                ProductionRequirementEntry dailyPlan = new ProductionRequirementEntry();
                parameters.MainProducts.Add(dailyPlan);
                dailyPlan.ItemCode = row.ItemCode;
                dailyPlan.Day = row.Day;
                dailyPlan.SignificantWorkCenter = row.AssemblyWorkCenter;
                dailyPlan.OrderingSequence= row.OrderingSequence;
                dailyPlan.Quantity = row.NewQuantityProdUoMTrans;
                dailyPlan.TeamIdentifier = row.TeamIdentifier;
                // Shift is set to "?" here; SplitMaterialPlanningParametersByShift later returns
                // the parameters used for planning.
                dailyPlan.Shift = "?";
                dailyPlan.SetupTimeMinutes = row.SetupTime;
            }

            // The out parameter gets the pre-call rows back, and these are what the preview form
            // later receives.
            table = (BxPPSDataSet.FPDailyPlansDataTable)tableCopy.Copy();

            return parameters;
        }

    }
}
