/*
 * Previews and approves a week of daily production plans, and then releases production orders for
 * the chosen day. The constructor packs all inputs into one array, and PreInitialize unpacks them
 * by position. InitializeComponent adds report buttons, the reason box and a plan-day combo built
 * from the days found in the schedule results. On Approve, the pressed-before handler validates
 * the reason. The pressed-after handler saves the week, remembers the chosen day and starts a
 * background thread. That thread generates the orders day by day, reloads the parent form, and
 * reports success or collected errors.
 */
using ValmeTor.BusinessServiceFramework.MRP;
using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using ValmeTor;
using ValmeTor.BxPPSForms.FlexProd;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSLocalization;
using BXSRFTools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ValmeTor.BxPPSForms
{
    public class Frm_FPDailyPlanPreview: Frm_FPDailyPlanPreviewBase
    {
        public const string FORM_TYPE_CODE = "BXFPDPPW";
        public const string UID_BTNAPPROVE = "DPPWApp";
        public const string UID_BTNREPCOMPPROD = "DPPWCP";
        public const string UID_BTNREPMISMAT = "DPPWMM";
        public const string UID_BTNREPMATNEED = "DPPWMN";
        public const string UID_PLANDAY = "DPPPLDAY";

        public const string UID_BNTPRODUCTIONOVERVIEW = "BXPPOVW";
        public const string UID_BNTPRODUCTIONREPORT = "BXPPREP";

        protected ProductionMaterialPlanningResults myPlanningResults;
        protected ProductionMaterialPlanningResults myPlanningResultsJustCookings;
        protected ProductionMaterialPlanningResults myPlanningResultToCancelOldProdOrdersIfOrderHasChanged;

        /// <summary>
        /// Schedule results keyed by day; LoadData groups them into plan days, and the overview and
        /// report forms also receive them.
        /// </summary>
        private SortedDictionary<DateTime, ProductionScheduleResults> myDayResults;
        /// <summary>
        /// Holds the distinct plan days from LoadData in first-seen order. The combo entries and
        /// the "whole week" and debug "all dates" releases come from this list.
        /// </summary>
        private List<DateTime> myPlanDays = new List<DateTime>();
        private ProductionDisplayConfiguration myConfiguration;
        private DateTime myPlanDay;
        /// <summary>
        /// The array order must match the indices read in PreInitialize: p[0] is the full planning
        /// results and p[8] is the week start.
        /// </summary>
        public Frm_FPDailyPlanPreview(ValmeTor app, ProductionMaterialPlanningResults planningResults, ProductionMaterialPlanningResults planningResultsJustCookings, ProductionMaterialPlanningResults planningResultToCancelOldProdOrdersIfOrderHasChanged, SortedDictionary<DateTime, ProductionScheduleResults> dayResults, ProductionDisplayConfiguration configuration, Frm_FPDailyProductionPlan parent, BxPPSDataSet.FPDailyPlansDataTable dailyPlans, BxUserTableCustomRowCollection customFields, DateTime weekStartDay) : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.DailyPlanPreview, 450, 300, new object[] { planningResults, planningResultsJustCookings, planningResultToCancelOldProdOrdersIfOrderHasChanged, dayResults, configuration, parent, dailyPlans, customFields, weekStartDay }) { }
        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            // The array arrives from the constructor, so each slot is cast back to the type it was
            // packed as.
            object[] p = instanceParam as object[];

            myPlanningResults = (ProductionMaterialPlanningResults)p[0];
            myPlanningResultsJustCookings = (ProductionMaterialPlanningResults)p[1];
            myPlanningResultToCancelOldProdOrdersIfOrderHasChanged = (ProductionMaterialPlanningResults)p[2];
            myDayResults = (SortedDictionary<DateTime, ProductionScheduleResults>)p[3];
            myConfiguration = (ProductionDisplayConfiguration)p[4];
            myParent = (Frm_FPDailyProductionPlan)p[5];
            myDailyPlans = (BxPPSDataSet.FPDailyPlansDataTable)p[6];
            myCustomFieldsForCodes = (BxUserTableCustomRowCollection)p[7];
            myWeekStartDay = (DateTime)p[8];
        }
        /// <summary>
        /// Fills the plan-day combo with one entry per day from LoadData, keyed by DateToString. It
        /// adds a NULL_Date entry meaning cooking for the whole week. It adds a MAX_Date entry
        /// meaning all dates only when a debugger is attached. GenerateProdOrdersThread later tells
        /// these cases apart by comparing the parsed date.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5));

            BxPushButtonGroup btnGroup = new BxPushButtonGroup(App, itemBox, 1, HorizontalAlignment.Left);

            btnGroup.Add(UID_BTNREPCOMPPROD, BxPPSLocalization.L.ComponentProductionReport);
            btnGroup.Add(UID_BTNREPMISMAT, "Alapanyaghiányok jelentés");
            btnGroup.Add(UID_BTNREPMATNEED, "Napi alapanyagigények jelentés");

            itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));

            btnGroup = new BxPushButtonGroup(App, itemBox, 1, HorizontalAlignment.Left);
            btnGroup.Add(UID_BNTPRODUCTIONOVERVIEW, BxPPSLocalization.L.ProductionOverview);
            btnGroup.Add(UID_BNTPRODUCTIONREPORT, BxPPSLocalization.L.ProductionReport);

            itemBox = this.AddReasonBox();

            BxValidValues days = new BxValidValues();

            myPlanDays = LoadData();

            foreach (DateTime day in myPlanDays)
                days.Add(BxCoreUtility.DateToString(day), day.ToShortDateString());

            days.Add(BxCoreUtility.DateToString(BxCoreUtility.NULL_Date), BxPPSLocalization.L.CookingForTheWholeWeek);
            if (Debugger.IsAttached) days.Add(BxCoreUtility.DateToString(BxCoreUtility.MAX_Date), BxPPSLocalization.L.AllDates);

            BxLabeledItem item = itemBox.AddLabeledComboBox(BxPPSLocalization.L.PlanDay, UID_PLANDAY, 0, days, true);
            item.ComboBox.Select(0, BoSearchKey.psk_ByDescription);

            SBOForm.AutoManaged = false;

            this.AddButton(BxPPSLocalization.L.Approve, UID_BTNAPPROVE);
            this.AddCancelButton();
        }

        /// <summary>
        /// Reports and the approval run after the press. The Approve check runs before it, so that
        /// a failed validation stops the press from going through.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            if (!eventData.BeforeAction) //After
            {
                if (eventData.ItemUID == UID_BTNREPCOMPPROD) OnComponentProductionPressed();
                else if (eventData.ItemUID == UID_BTNREPMISMAT) OnMissingMaterialsPressed();
                else if (eventData.ItemUID == UID_BTNREPMATNEED) OnMaterialNeedsPressed();
                else if (eventData.ItemUID == UID_BNTPRODUCTIONOVERVIEW) OnProductionOverviewPressed();
                else if (eventData.ItemUID == UID_BNTPRODUCTIONREPORT) OnProductionReportPressed();
                else if (eventData.ItemUID == UID_BTNAPPROVE)
                {
                    // Closing straight after approval does not wait for order generation, which
                    // carries on in the thread started by OnApprovePressed.
                    OnApprovePressed();
                    this.Close();
                }
            }
            else //Before
            {
                if (eventData.ItemUID == UID_BTNAPPROVE)
                {
                    if (!this.Validate())
                    {
                        // Setting the bubble flag to false cancels the press, so OnApprovePressed
                        // never runs without a change reason.
                        bubbleEvent.Value = false;
                    }
                }
            }
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The form is switched to Find mode on close, the same step the save dialog takes
            // before closing.
            if (FormMode != BxFormMode.Find) FormMode = BxFormMode.Find;
        }

        private void OnProductionReportPressed()
        {
            App.ServiceManager.UIFactory.NewFrm_FPProductionReport(myDayResults, myConfiguration);
        }

        private void OnProductionOverviewPressed()
        {
            new TxUserControlForm<UC_ProductionOverviewParent>(App, BxFormBorderStyle.Sizable, "BXPPROVW", BxPPSLocalization.L.ProductionOverview, 800, 600, new object[] { myDayResults, myConfiguration });
        }

        private void OnApprovePressed()
        {
            // The combo value is the DateToString form of a day, or of NULL_Date or MAX_Date for
            // the special entries.
            string day = ((ValidValue)((SAPbouiCOM.ComboBox)SBOFormItems.Item(UID_PLANDAY).Specific).Selected).Value;

            myPlanDay = BxCoreUtility.DateParse(day);

            // The week is saved with the reason, comment and current user before any orders are
            // generated.
            App.BLLModulesManager.GetFlexProdModule().FPDailyPlans_SaveWeek(myDailyPlans, myCustomFieldsForCodes, myWeekStartDay, GetChangeReasonCode(), GetComment(), App.DIApplication.GetCurrentUserNew().InternalKeySBO);

            Thread generateOrders = new Thread(new ThreadStart(GenerateProdOrdersThread));
            // The worker copies the UI culture so that localized messages shown from the thread
            // use the same language as the form.
            generateOrders.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            generateOrders.Start();
        }

        /// <summary>
        /// Returns plan days in the order their groups first appear, with no duplicates. The display
        /// configuration passed in is used; only when none was handed in is the one from
        /// GetDisplayConfigurationTest taken.
        /// </summary>
        private List<DateTime> LoadData()
        {
            App.StartProgressBar(BxPPSLocalization.L.LoadingData, myDayResults.Count);

            BxPPSBLLModules.FlexProd flexProd = new BxPPSBLLModules.FlexProd(App.BLLModulesManager.GetBLLModule());

            if (myConfiguration == null)
                myConfiguration = flexProd.GetDisplayConfigurationTest();
            Dictionary<string, FPItem> itemsDictionary = flexProd.GetItemsByItemCode(myConfiguration);
            List<FPProductionOrderGroup> groups = flexProd.GroupDailyProductionOrderPlans(myDayResults, myConfiguration.AfternoonShiftStartTime);

            List<DateTime> planDays = new List<DateTime>();

            foreach (FPProductionOrderGroup group in groups)
            {
                // A day appears in several groups, so Contains keeps only its first occurrence.
                // For example, groups for day A, day B and day A again give the list [A, B].
                if (!planDays.Contains(group.PlanDay)) planDays.Add(group.PlanDay);
            }

            App.StopProgressBar();

            return planDays;
        }

        private void GenerateProdOrdersThread()
        {
            List<Exception> errorsList = new List<Exception>();
            bool success = false;

            try
            {
                App.StartProgressBar(BxPPSLocalization.L.Releasing, 2);

                int count = 0;

                List<DateTime> planDays = new List<DateTime>();
                bool justCookings = false;

                // NULL_Date means cooking for the whole week: every plan day is processed with the
                // cooking-only results, and per-day validation is skipped.
                if (DateTime.Compare(myPlanDay, BxCoreUtility.NULL_Date) == 0)
                {
                    justCookings = true;
                    planDays = new List<DateTime>(myPlanDays);
                }
                else if (DateTime.Compare(myPlanDay, BxCoreUtility.MAX_Date) == 0)  //Debug Mode ComboBox input!
                {
                    // MAX_Date comes only from the debugger-only entry and processes every plan
                    // day with the full results.
                    planDays = new List<DateTime>(myPlanDays);
                }
                else
                {
                    planDays.Add(myPlanDay);
                }

                // The item lookup must cover the same results that Generate will use.
                // Cancel-old-orders results win when present; otherwise the choice follows
                // justCookings, as in the branch below.
                ProductionMaterialPlanningResults planningResults = myPlanningResultToCancelOldProdOrdersIfOrderHasChanged ?? (justCookings ? myPlanningResultsJustCookings : myPlanningResults);
                BxDictionary<string, BxPPSDataSet.ItemsRow> itemsByItemCode = App.BLLModulesManager.GetBLLModule().GetItemsByItemCodesForPlanningResults(App.DBConnectionParams, planningResults);

                BxPPSBLLModules.FlexProd flexProd = App.BLLModulesManager.GetFlexProdModule();

                BxPPSBLLModules.FlexProd.FPDailyPlanContainerForDelegates containerForDelegates = new BxPPSBLLModules.FlexProd.FPDailyPlanContainerForDelegates(
                        App.ProgressBarSetText,
                        App.IncrementProgressBar,
                        this.DoAllocationForDocEntry,
                        App.ShowBlueText,
                        App.ShowErrorText,
                        App.ShowGreenText,
                        App.ServiceManager.OpenBxPPSBSMRP().CloseOrCancelProductionOrderByDocEntry
                );

                if (myPlanningResultToCancelOldProdOrdersIfOrderHasChanged != null)
                {
                    planningResults = myPlanningResultToCancelOldProdOrdersIfOrderHasChanged;
                    // In this path validation is turned off, so no day is validated or marked
                    // released.
                    count = this.Generate(errorsList, count, planDays, justCookings, planningResults, itemsByItemCode, flexProd, containerForDelegates, false);
                }
                else
                {
                    planningResults = justCookings ? myPlanningResultsJustCookings : myPlanningResults;
                    count = this.Generate(errorsList, count, planDays, justCookings, planningResults, itemsByItemCode, flexProd, containerForDelegates, true);
                }

                // The parent reloads only after generation has finished without an exception.
                myParent.ReloadAfterSave();

                App.ShowGreenText(BxPPSLocalization.L.ProductionOrdersHaveBeenCreatedFormat(count));

                success = true;
            }
            catch (Exception ex)
            {
                try
                {
                    // Thread aborts are not reported. An error raised while reporting is swallowed
                    // so that it cannot escape the thread.
                    if (!(ex is ThreadAbortException)) App.HandleException(ex);
                }
                catch
                {
                }
            }
            finally
            {
                App.StopProgressBar();
                // This message is sent whether the run succeeded or failed, carrying the success
                // flag, so listeners learn the generation has ended either way.
                App.MessageBoard.SendMessage(new BXBoardMessage("FlexProdGenerationDone", "FlexProd generation finished", "*", App.ShortAddonNameNonTranslated, new string[] { "success", success ? "true" : "false" }));
            }

            // Errors collected by Generate do not throw, so they are logged and shown here even
            // after success was set.
            if (errorsList.Count > 0)
            {
                StringBuilder result = new StringBuilder();

                foreach (Exception item in errorsList)
                {
                    result.AppendLine(item.Message);
                }

                // The log context reads JustCookingForTheWholeWeek for the whole-week case;
                // otherwise it is the chosen day's string.
                App.DBConnectionParams.Logger.Log(EventLogEntryType.Error, result.ToString(), null, null, null, null, null, null, null, "FlexProd", DateTime.Compare(myPlanDay, BxCoreUtility.NULL_Date) == 0 ? "JustCookingForTheWholeWeek" : myPlanDay.ToString(), null);
                new BxErrorDisplayFormDetails(App, BxPPSLocalization.L.Releasing, result.ToString());
            }
        }

        /// <summary>
        /// The count is threaded through by ref, so it sums the orders of all days. For example, 3
        /// orders on day A and 2 on day B return 5.
        /// </summary>
        private int Generate(List<Exception> errorsList, int count, List<DateTime> planDays, bool justCookings, ProductionMaterialPlanningResults planningResults, BxDictionary<string, BxPPSDataSet.ItemsRow> itemsByItemCode, BxPPSBLLModules.FlexProd flexProd, BxPPSBLLModules.FlexProd.FPDailyPlanContainerForDelegates containerForDelegates, bool showValidationErrors)
        {
            foreach (DateTime day in planDays)
            {
                flexProd.GenerateProductionOrdersAndChains(ref count, itemsByItemCode, day, planningResults, containerForDelegates, errorsList);

                // Validation runs only for full-results runs while no error has been collected.
                // Once one day records an error, later days are still generated but are no longer
                // validated or marked released.
                if (!justCookings && errorsList.Count == 0 && showValidationErrors)
                {
                    string validationMessages = flexProd.ValidateDayAfterProdOrderGen(day);

                    // A day is flagged released only when validation returns no messages;
                    // otherwise the messages are logged and shown.
                    if (BxCoreUtility.IsEmpty(validationMessages)) flexProd.FPDailyPlans_UpdateDayReleased(day);
                    else
                    {
                        App.ServiceManager.LoggingService.LogError(validationMessages);
                        new BxErrorDisplayFormDetails(App, BxPPSLocalization.L.ValidatingDatabase, validationMessages);
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// This is passed to the generation delegates and runs an allocation for each production
        /// order that is created.
        /// </summary>
        public void DoAllocationForDocEntry(int prodOrderDocEntry)
        {
            BxPPSMRPStatistics s=null;
            App.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(prodOrderDocEntry, App, false, ref s);
        }


        private void OnMaterialNeedsPressed()
        {
            // Opens the material-needs report on the full planning results.
            Frm_FPDailyMaterialNeedsReport b = App.ServiceManager.UIFactory.NewFrm_FPDailyMaterialNeedsReport(myPlanningResults);
        }

        private void OnMissingMaterialsPressed()
        {
        }

        private void OnComponentProductionPressed()
        {
            // Opens the component-production report on the full planning results.
            App.ServiceManager.UIFactory.NewFrm_FPComponentProductionReport(myPlanningResults);
        }
    }
}
