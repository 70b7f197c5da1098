/*
 * Implements the wizard page where a production data collection booking gets its posting date and
 * time, good and scrap quantities, and machine and person durations, shown next to read-only
 * planned and booked figures. OnLoadCompleted loads the values: it restores them from the wizard's
 * booking row if this page was already completed, or otherwise defaults to the current time and
 * recomputes the remaining quantity and duration. It then fills the read-only totals and takes a
 * snapshot of the entered quantities. OnNextButtonPressed first rejects a posting time earlier
 * than the last posting, then runs a chain of Yes/No warnings. It passes the values to the
 * wizard's OnOperationQuantitiesEntered only if every warning is accepted. The visibility flag and
 * the quantity snapshot are the state shared between loading and validation.
 */
using System;
using System.Linq;
using BxLib;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Wizard page number 2, registered under FOLDER_ID; the base class supplies App, ContainerForm
    /// and the wizard state used throughout.
    /// </summary>
    public class Fdr_PDCWizardOperationQuantities : Fdr_PDCWizardBase
    {
        #region Constants
        /// <summary>
        /// Passed to the base constructor as the folder identifier of this page.
        /// </summary>
        public const string FOLDER_ID = "BXFDROPQTY";

        /// <summary>
        /// Each UID is passed twice to AddLabeledEditText, both as the item UID and as the
        /// data-source name of the unbound field it creates.
        /// </summary>
        public const string UID_TOTALOPERATIONDURATIONPLANNED = "TOPDURPL";
        public const string UID_TOTALOPERATIONDURATIONDONE = "TOPDURDO";
        public const string UID_PREVIOUSDATE = "PREVDATE"; // max 20 char
        public const string UID_PREVIOUSTIME = "PREVTIME"; // max 20 char

        public const string UID_CURRENTPOSTINGCODE = "CURPOSCOD"; // max 20 char
        #endregion

        #region Form Fields

        protected BxLabeledItem myProdOrderOperationInfoExtEdit;

        /// <summary>
        /// Read-only fields filled by DisplayAllocationQuantities; CheckTotalQuantitiesWarning and
        /// CheckPerformanceWarning read their values back from these controls.
        /// </summary>
        protected BxLabeledItem myPlannedQuantityEditText;
        protected BxLabeledItem myBookedGoodQuantityEditText;
        protected BxLabeledItem myBookedScrapQuantityEditText;

        /// <summary>
        /// Read-only totals filled by DisplayBookingValues, expressed in the booking's TimeUoMTrans
        /// unit; the planned total feeds the manufacturing performance ratio.
        /// </summary>
        protected BxLabeledItem myTotalOperationDurationPlannedEditText;
        protected BxLabeledItem myTotalOperationDurationDoneEditText;
        protected BxLabeledItem myPreviousPostingDateEditText;
        protected BxLabeledItem myPreviousPostingTimeEditText;

        /// <summary>
        /// Editable fields bound to PDCBooking columns; the public properties below read them live,
        /// so they return whatever the user has typed when they are called.
        /// </summary>
        protected BxLabeledItem myGoodQuantityEditText;
        protected BxLabeledItem myMachineDurationEditText;
        protected BxLabeledItem myPersonDurationEditText;
        protected BxLabeledItem myScrapQuantityEditText;

        protected BxLabeledItem myPostingDateEditText;
        protected BxLabeledItem myPostingTimeEditText;
        #endregion

        #region Properties
        /// <summary>
        /// Reads the control on every call, so a value changed after loading is seen by the
        /// warnings and by the wizard hand-off.
        /// </summary>
        public decimal GoodQuantity
        {
            get
            {
                return this.myGoodQuantityEditText.ValueAsDecimal;
            }
        }

        public decimal MachineDuration
        {
            get
            {
                return this.myMachineDurationEditText.ValueAsDecimal;
            }
        }

        public decimal PersonDuration
        {
            get
            {
                return this.myPersonDurationEditText.ValueAsDecimal;
            }
        }

        public decimal ScrapQuantity
        {
            get
            {
                return this.myScrapQuantityEditText.ValueAsDecimal;
            }
        }


        public DateTime PostingDate
        {
            get
            {
                return this.myPostingDateEditText.ValueAsDateTime;
            }
        }

        public BxLibCore.BxTime PostingTime
        {
            get
            {
                return this.myPostingTimeEditText.ValueAsTime;
            }
        }


        /// <summary>
        /// Exposes the flag given to OnLoadCompleted, forwarded to the wizard together with the
        /// entered values.
        /// </summary>
        public bool AreVisibleDurationAndQuantity
        {
            get
            {
                return this.myAreVisibleDurationAndQuantity;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set once at the start of OnLoadCompleted; FillValuesIfAvailable and
        /// SetFieldsVisibleOrNot both read it, so it must be assigned before they run.
        /// </summary>
        protected bool myAreVisibleDurationAndQuantity;
        /// <summary>
        /// Snapshot of good and scrap quantities taken at the end of OnLoadCompleted;
        /// CheckQuantityChangedForProductsWarning compares current entries against it.
        /// </summary>
        protected decimal myInitialCompletedQuantity;
        protected decimal myInitialRejectedQuantity;
        #endregion

        #region Form Load Management
        public Fdr_PDCWizardOperationQuantities(BxApplication app, BxTabStrip parent)
            : base(app, parent, BxPPSLocalization.L.OperationQuantities, FOLDER_ID, 2)
        {
        }
        #endregion

        #region Event Management
        /// <summary>
        /// Builds four half-width boxes: read-only durations and previous posting, posting date and
        /// time, read-only planned and booked quantities, and the editable quantities and
        /// durations. When IsPDCWizardFor800600Enabled is true, the good-quantity field sits in the
        /// posting date box; otherwise it sits in the last box. Exactly one of the two branches
        /// assigns it, so it is never left null. The previous date and time fields receive the
        /// negated flag as their last argument. base.InitializeComponent runs last, after all items
        /// exist.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox box;

            box = new BxItemBox(
                            this.App,
                            this,
                            true,
                            false,
                            0.5, // always at half width of the form
                            new BxLayoutConditions(1, true, 5, false));
            this.myTotalOperationDurationPlannedEditText =
                box.AddLabeledEditText(BxPPSLocalization.L.TotalOpDurPlanned, UID_TOTALOPERATIONDURATIONPLANNED, 140, BxLinkedObject.None, UID_TOTALOPERATIONDURATIONPLANNED, null, BxDataType.Decimal, 18, true);
            this.myTotalOperationDurationPlannedEditText.Enable = false;
            this.myTotalOperationDurationDoneEditText =
                box.AddLabeledEditText(BxPPSLocalization.L.TotalOpDurDone, UID_TOTALOPERATIONDURATIONDONE, 140, BxLinkedObject.None, UID_TOTALOPERATIONDURATIONDONE, null, BxDataType.Decimal, 18, true);
            this.myTotalOperationDurationDoneEditText.Enable = false;
            this.myPreviousPostingDateEditText =
                box.AddLabeledEditText(BxPPSLocalization.L.PrevPostingDate, UID_PREVIOUSDATE, 0, BxLinkedObject.None, UID_PREVIOUSDATE, null, BxDataType.Date, 10, !this.App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
            this.myPreviousPostingDateEditText.Enable = false;
            this.myPreviousPostingTimeEditText =
                box.AddLabeledEditText(BxPPSLocalization.L.PrevPostingTime, UID_PREVIOUSTIME, 0, BxLinkedObject.None, UID_PREVIOUSTIME, null, BxDataType.Time, 5, !this.App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
            this.myPreviousPostingTimeEditText.Enable = false;


            box = new BxItemBox(
                        this.App,
                        this,
                        true,
                        false,
                        0.5, // always at half width of the form
                        new BxLayoutConditions(1, false, 5, true));
            myPostingDateEditText =
                    box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingDateColumn, 64, BxLinkedObject.Auto, true);

            myPostingTimeEditText =
                box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingTimeColumn, 512, BxLinkedObject.Auto, true);

            if (this.App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled)
                myGoodQuantityEditText =
                        box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn, 256, BxLinkedObject.Auto, true);



            box = new BxItemBox(
                        this.App,
                        this,
                        true,
                        false,
                        0.5, // always at half width of the form
                        new BxLayoutConditions(1, true, 5, false));
            myPlannedQuantityEditText =
                        box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.PlannedQuantityColumn, 0, BxLinkedObject.None, true);
            myPlannedQuantityEditText.Enable = false;
            myBookedGoodQuantityEditText =
                    box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.BookedCompletedQuantityColumn, 0, BxLinkedObject.None, true);
            myBookedGoodQuantityEditText.Enable = false;
            myBookedScrapQuantityEditText =
                    box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.BookedRejectedQuantityColumn, 0, BxLinkedObject.None, true);
            myBookedScrapQuantityEditText.Enable = false;


            box = new BxItemBox(
                        this.App,
                        this,
                        true,
                        false,
                        0.5, // always at half width of the form
                        new BxLayoutConditions(1, false, 5, true));

            if (!this.App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled)
                myGoodQuantityEditText =
                        box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn, 256, BxLinkedObject.Auto, true);

            myScrapQuantityEditText =
                    box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn, 256, BxLinkedObject.Auto, true);

            myMachineDurationEditText =
                    box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn, 396, BxLinkedObject.Auto, BxPPSLocalization.L.MachineDuration, true);

            myPersonDurationEditText =
                    box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn, 396, BxLinkedObject.Auto, BxPPSLocalization.L.PersonDuration, true);

            base.InitializeComponent();
        }

        /// <summary>
        /// Posting date and time and the duration totals stay visible in both branches; only the
        /// quantity and duration entry fields and the planned and booked quantity fields are
        /// toggled.
        /// </summary>
        protected void SetFieldsVisibleOrNot()
        {
            if (!myAreVisibleDurationAndQuantity)
            {
                // Zeroed before hiding so that the properties return 0, and the wizard receives
                // zeros for fields the user cannot see.
                myGoodQuantityEditText.ValueAsDecimal = 0.0M;
                myScrapQuantityEditText.ValueAsDecimal = 0.0M;
                myMachineDurationEditText.ValueAsDecimal = 0.0M;
                myPersonDurationEditText.ValueAsDecimal = 0.0M;

                myGoodQuantityEditText.Visible = false;
                myMachineDurationEditText.Visible = false;
                myPersonDurationEditText.Visible = false;
                myScrapQuantityEditText.Visible = false;

                // The read-only context quantities are hidden together with the entry fields they
                // relate to.
                myPlannedQuantityEditText.Visible = false;
                myBookedGoodQuantityEditText.Visible = false;
                myBookedScrapQuantityEditText.Visible = false;
            }
            else
            {
                myGoodQuantityEditText.Visible = true;
                myMachineDurationEditText.Visible = true;
                myPersonDurationEditText.Visible = true;
                myScrapQuantityEditText.Visible = true;

                myPlannedQuantityEditText.Visible = true;
                myBookedGoodQuantityEditText.Visible = true;
                myBookedScrapQuantityEditText.Visible = true;
            }
        }

        /// <summary>
        /// Posting-order check first, then the warning chain; any failure returns and leaves the
        /// wizard on this page.
        /// </summary>
        public override void OnNextButtonPressed()
        {
            base.OnNextButtonPressed();

            #region Check Dates And Times
            // Seconds are dropped from both sides, so the comparison works at minute precision.
            // For example, a current 10:05 against a last 10:05 is equal and passes.
            DateTime currentPostingDate = myPostingDateEditText.ValueAsDateTime;
            BxLibCore.BxTime currentPostingTime = myPostingTimeEditText.ValueAsTime;
            DateTime currentPostingDateTime = new DateTime(currentPostingDate.Year, currentPostingDate.Month, currentPostingDate.Day,
                                                            currentPostingTime.Hour, currentPostingTime.Minute, 0);

            // The date comes from the field set read as a labeled item, and the time from its
            // right-hand value.
            DateTime lastPostingDate = ((BxLabeledItem)this.ContainerForm.LastPDCPostingDateTimeFieldSet).ValueAsDateTime;
            BxLibCore.BxTime lastPostingTime = this.ContainerForm.LastPDCPostingDateTimeFieldSet.RightValueAsTime;
            DateTime lastPostingDateTime = new DateTime(lastPostingDate.Year, lastPostingDate.Month, lastPostingDate.Day,
                                                            lastPostingTime.Hour, lastPostingTime.Minute, 0);
            // Strictly earlier is rejected with an error, and no warning dialogs follow.
            if (currentPostingDateTime < lastPostingDateTime)
            {
                this.App.ShowErrorText(BxPPSLocalization.L.CurrentPostingDateTimeCannotBePreviousToLastPostingDateTime);
                return;
            }
            #endregion

            // The checks are joined with && and evaluated left to right, so each dialog appears
            // only if the previous one was accepted. The performance check is the last one and is
            // skipped entirely when the last posting is a null date.
            bool mustDeleteProducts = false;

            // If the last posting date/time are null, there is no performance warning to do
            if (CheckTotalQuantitiesWarning() && 
                    CheckQuantityChangedForProductsWarning(out mustDeleteProducts) &&
                    (BxLibCore.BxCoreUtility.IsNullDate(lastPostingDateTime) ||
                    CheckPerformanceWarning()
                ))
            {
                // Reached only when every check returned true; passes the live control values and
                // whether linked product quantities must be deleted.
                this.ContainerForm.Wizard.OnOperationQuantitiesEntered(this.ContainerForm,
                                                                        this.AreVisibleDurationAndQuantity,
                                                                        this.GoodQuantity, this.ScrapQuantity,
                                                                        this.MachineDuration, this.PersonDuration,
                                                                        this.PostingDate, this.PostingTime,
                                                                        mustDeleteProducts);
            }
        }

        /// <summary>
        /// Returns false only when the user declines. The dialog appears if good or scrap differs
        /// from the load-time snapshot while product quantities were already entered in the wizard.
        /// Example: loaded with 10 good, changed to 12, products entered, user answers Yes, so it
        /// returns true with mustDeleteProducts set to true.
        /// </summary>
        protected bool CheckQuantityChangedForProductsWarning(out bool mustDeleteProducts)
        {
            decimal goodQuantity = this.GoodQuantity;
            decimal scrapQuantity = this.ScrapQuantity;

            // Assigned before the check because an out parameter must be set on every path,
            // including the path that shows no dialog.
            mustDeleteProducts = false;

            if ((goodQuantity != myInitialCompletedQuantity || scrapQuantity != myInitialRejectedQuantity)
                    && this.ContainerForm.Wizard.IsProductQuantitiesEntered)
            {
                // Button 1 is Yes and is also passed as the default button; any other result is
                // treated as declining.
                int result = this.App.MessageBox(BxPPSLocalization.L.PDCQuantitiesModifiedProductQuantitiesReinitializedWarning,
                                                    1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, "");
                if (result != 1)
                    return false;
                else
                    mustDeleteProducts = true;
            }
            
            // No change, or no products entered yet, means no dialog and the products are kept.
            return true;
        }

        /// <summary>
        /// Warns when good quantity plus already booked good and scrap exceeds the planned
        /// quantity; the scrap being entered now is not part of the sum. Example: planned 100,
        /// booked good 80, booked scrap 5 and entering 20 gives 105 &gt; 100, so the dialog is
        /// shown.
        /// </summary>
        protected bool CheckTotalQuantitiesWarning()
        {
            // Check if the quantities doesn't happen the total planned quantity
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp =
                this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(
                this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID);

            decimal goodQuantity, totalPlannedQuantity, quantityAfterBooking;
            goodQuantity = this.GoodQuantity;
            totalPlannedQuantity = this.myPlannedQuantityEditText.ValueAsDecimal;
            quantityAfterBooking = goodQuantity + this.myBookedGoodQuantityEditText.ValueAsDecimal
                                                + this.myBookedScrapQuantityEditText.ValueAsDecimal;
            // Exactly reaching the planned quantity is allowed without a dialog.
            if (quantityAfterBooking > totalPlannedQuantity)
            {
                int result = this.App.MessageBox(BxPPSLocalization.L.TotalQuantityEnteredWouldResultGreaterTotalPlannedQuantitySureValuesCorrectlyEnteredFormat(
                                                                                                BxLibCore.BxCoreUtility.DecimalToString(goodQuantity),
                                                                                                BxLibCore.BxCoreUtility.DecimalToString(quantityAfterBooking),
                                                                                                BxLibCore.BxCoreUtility.DecimalToString(totalPlannedQuantity)),
                                                    1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, "");
                if (result != 1)
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Chooses the check from the booking's posting code: manufacturing continue or end
        /// compares quantities against machine time, setup or teardown compares elapsed time
        /// against planned setup time, and any other code passes.
        /// </summary>
        protected bool CheckPerformanceWarning()
        {
            // Check Performances warnings
            if (this.ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.ManufacturingContinue ||
                this.ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.ManufacturingEnd)
            {
                #region Manufacturing Operation
                // Fetched only for its OperationTimeUoM, which is shown in the warning texts.
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp =
                    this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(
                        this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID);

                // Performance is planned-equivalent duration divided by actual machine duration,
                // so a value above 1 means faster than planned.
                decimal totalDurationPlannedInBaseTime, totalQuantityPlanned, plannedDurationForOneUnit, totalQuantity, totalDurationEquivalentPlanned, performance;

                totalDurationPlannedInBaseTime = this.myTotalOperationDurationPlannedEditText.ValueAsDecimal; 
                totalQuantityPlanned = this.myPlannedQuantityEditText.ValueAsDecimal;

                // A zero planned quantity gives a per-unit duration of 0 instead of dividing by
                // zero.
                plannedDurationForOneUnit = totalQuantityPlanned == 0 ? 0 : totalDurationPlannedInBaseTime / totalQuantityPlanned;

                // Example: planned duration 200 for 100 units gives 2 per unit; 30 good plus 5
                // scrap is 35 units, so the planned equivalent is 70.
                totalQuantity = this.GoodQuantity + this.ScrapQuantity;

                totalDurationEquivalentPlanned = totalQuantity * plannedDurationForOneUnit;

                // Continuing the example, 70 over a machine duration of 50 gives 1.4. A zero
                // machine duration yields decimal.MaxValue, which takes the too-good branch for
                // any smaller threshold.
                performance = this.MachineDuration == 0 ? decimal.MaxValue : totalDurationEquivalentPlanned / this.MachineDuration;

                decimal performanceThresholdTooGood, performanceThresholdTooBad;

                // Thresholds come from configuration as doubles. Because too-good is tested first,
                // a ratio above both thresholds gets the too-good message.
                performanceThresholdTooGood = BxLibCore.BxCoreUtility.DoubleToDecimal(
                    this.App.ServiceManager.ConfigService.PDC_TooGoodPerformanceThreshold);
                performanceThresholdTooBad = BxLibCore.BxCoreUtility.DoubleToDecimal(
                    this.App.ServiceManager.ConfigService.PDC_TooBadPerformanceThreshold);

                // Quantity, machine duration and planned equivalent are formatted with the
                // quantity number format for the message.
                string quantityStr = this.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(totalQuantity, BxLib.BxNumberType.Quantity);
                string durationStr = this.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(this.MachineDuration, BxLib.BxNumberType.Quantity);
                string durationEquivalenStr = this.App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(totalDurationEquivalentPlanned, BxLib.BxNumberType.Quantity);


                // Stays null when the ratio lies between the thresholds, and that case skips the
                // dialog.
                string warningText = null;

                if (performance > performanceThresholdTooGood)
                {
                    warningText = BxPPSLocalization.L.GoodJobFasterThanNormalWorkerSureValuesCorrectlyEnteredFormat(
                                                                quantityStr, durationStr, 
                                                                prodOrderOp.OperationTimeUoM, durationEquivalenStr);
                }
                else if (performance < performanceThresholdTooBad)
                {
                    warningText = BxPPSLocalization.L.PerformanceWorseThanExpectedSureValuesCorrectlyEnteredFormat(
                                                                quantityStr, durationStr,
                                                                prodOrderOp.OperationTimeUoM, durationEquivalenStr);
                }

                if (!BxLibCore.BxCoreUtility.IsEmpty(warningText))
                {
                    // Declining returns false and stops the move to the next page.
                    int result = this.App.MessageBox(warningText,
                                                    1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, "");
                    if (result != 1)
                        return false;
                }
                return true;
                #endregion
            }
            else if (this.ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup ||
                    this.ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown)
            {
                #region Setup and Teardown Operation
                // Without an allocation there is no planned setup time to compare against, so the
                // check passes.
                if (BxLibCore.BxCoreUtility.IsEmpty(this.ContainerForm.Wizard.Allocation))
                    return true;

                // The boolean selects setup bookings when true and teardown bookings when false;
                // its PostingDate and PostingTime mark where the open interval starts.
                BxPPSDataSets.BxPPSDataSet.PDCBookingRow lastSetupOrTeardownBooking =
                    this.App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLastSetupOrTeardownBooking(
                        this.App.DBConnectionParams,
                        this.ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                        this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                        this.ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup, false);

                // Time already booked since the last start, to which the still-open interval is
                // added below.
                decimal totalDurationSinceLastStartInBaseTime =
                    this.App.BLLModulesManager.GetPDCBLLModule().ProdOrderOperationGetTotalSetupOrTeardownTimeBookedSinceLastStartSetupOrTeardown(
                        this.App.DBConnectionParams,
                        this.ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                        this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                        this.ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup);

                
                // Adds the seconds between the last setup or teardown booking and the current
                // posting. Example: 1800 s already booked, last booking 09:00, current posting
                // 09:45, giving 1800 + 2700 = 4500.
                DateTime currentPostingDateTime = BxLibCore.BxCoreUtility.JoinDateTimeComposite(this.PostingDate, this.PostingTime);
                DateTime lastPostingDateTime = BxLibCore.BxCoreUtility.JoinDateTimeComposite(lastSetupOrTeardownBooking.PostingDate, lastSetupOrTeardownBooking.PostingTime);
                TimeSpan duration = (currentPostingDateTime - lastPostingDateTime);
                totalDurationSinceLastStartInBaseTime += BxLibCore.BxCoreUtility.DoubleToDecimal(duration.TotalSeconds);

                decimal plannedDuration, performance;

                plannedDuration = this.ContainerForm.Wizard.Allocation.PlannedSetup; // Always in seconds
                // Planned over actual: 3600 planned against 4500 actual gives 0.8. A zero actual
                // total yields decimal.MaxValue and so takes the too-good branch.
                performance = totalDurationSinceLastStartInBaseTime == 0 ? decimal.MaxValue : 
                                                plannedDuration / totalDurationSinceLastStartInBaseTime;

                decimal performanceThresholdTooGood, performanceThresholdTooBad;
                performanceThresholdTooGood = BxLibCore.BxCoreUtility.DoubleToDecimal(
                    this.App.ServiceManager.ConfigService.PDC_TooGoodPerformanceThreshold);
                performanceThresholdTooBad = BxLibCore.BxCoreUtility.DoubleToDecimal(
                    this.App.ServiceManager.ConfigService.PDC_TooBadPerformanceThreshold);


                string warningText = null;


                // Used for its OperationTimeUoM to convert both durations for the message; the
                // converted values are printed with plain ToString.
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp =
                        this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(
                        this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID);
                decimal totalDurationSinceLastStartInHour =
                        this.App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(totalDurationSinceLastStartInBaseTime, prodOrderOp.OperationTimeUoM);
                decimal plannedDurationInHour =
                        this.App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(plannedDuration, prodOrderOp.OperationTimeUoM);

                // Same threshold order as the manufacturing branch: too-good is tested before
                // too-bad.
                if (performance > performanceThresholdTooGood)
                {
                    warningText = BxPPSLocalization.L.GoodJobYouAreSignificantlyFasterThanANormWOQFormat(
                                                    totalDurationSinceLastStartInHour.ToString(), prodOrderOp.OperationTimeUoM, plannedDurationInHour.ToString());
                }
                else if (performance < performanceThresholdTooBad)
                {
                    warningText = BxPPSLocalization.L.YouMustHaveHadSomeProblemsBecauseThisPerfoWOQFormat(
                                                    totalDurationSinceLastStartInHour.ToString(), prodOrderOp.OperationTimeUoM, plannedDurationInHour.ToString());
                }

                if (!BxLibCore.BxCoreUtility.IsEmpty(warningText))
                {
                    int result = this.App.MessageBox(warningText,
                                                    1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, "");
                    if (result != 1)
                        return false;
                }
                return true;
                #endregion
            }
            // Posting codes outside the four handled ones never raise a performance dialog.
            return true;
        }

        public override void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
        }

        protected void OnInvalidNumberEntered()
        {
            this.App.ShowErrorText(BxPPSLocalization.L.EnterDecimalValues);
        }
        #endregion

        #region Form Displaying
        /// <summary>
        /// Always call this function once by the open wizard function
        /// after setting all the primary keys.
        /// </summary>
        public void OnLoadCompleted(bool areVisibleDurationAndQuantity)
        {
            // Order matters: the flag is read by both following calls. SetFieldsVisibleOrNot runs
            // after filling, so its zeroing wins for hidden fields.
            myAreVisibleDurationAndQuantity = areVisibleDurationAndQuantity;
            FillValuesIfAvailable();
            SetFieldsVisibleOrNot();

            // Read-only planned and booked figures are loaded after the editable fields.
            DisplayAllocationQuantities();
            DisplayBookingValues();

            ((SAPbouiCOM.StaticText)this.myTotalOperationDurationPlannedEditText.ValueSelectorAsStaticText).Caption
                                                = this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
            ((SAPbouiCOM.StaticText)this.myTotalOperationDurationDoneEditText.ValueSelectorAsStaticText).Caption
                                                = this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;

            ((SAPbouiCOM.StaticText)this.myMachineDurationEditText.ValueSelectorAsStaticText).Caption
                                                = this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
            ((SAPbouiCOM.StaticText)this.myPersonDurationEditText.ValueSelectorAsStaticText).Caption
                                                = this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;

            // Taken last, so the snapshot holds the final displayed values: restored, recomputed
            // or zeroed.
            this.myInitialCompletedQuantity = this.GoodQuantity;
            this.myInitialRejectedQuantity = this.ScrapQuantity;
        }

        /// <summary>
        /// The planned value is the operation's in-house quantity from the production order module;
        /// the booked figures come from the wizard's ProductionOrderOperation.
        /// </summary>
        protected virtual void DisplayAllocationQuantities()
        {
            decimal totalQuantityPlannedQuantity =
                this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetPlannedInHouseQuantity(
                            this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID);
            // CheckTotalQuantitiesWarning and CheckPerformanceWarning read these values back from
            // the controls.
            this.myPlannedQuantityEditText.ValueAsDecimal = totalQuantityPlannedQuantity;
            this.myBookedGoodQuantityEditText.ValueAsDecimal = this.ContainerForm.Wizard.ProductionOrderOperation.BookedCompletedQuantity;
            this.myBookedScrapQuantityEditText.ValueAsDecimal = this.ContainerForm.Wizard.ProductionOrderOperation.BookedRejectedQuantity;
        }

        /// <summary>
        /// Shows the previous posting, if any, and the planned and booked duration totals for the
        /// booking's kind, converted into TimeUoMTrans.
        /// </summary>
        protected virtual void DisplayBookingValues()
        {
            #region Previous Date And Time
            // The cast to object forces a reference null check that bypasses any overloaded
            // equality operator on the row type.
            if ((object)this.ContainerForm.Wizard.LastPDCBookingRow != null)
            {
                // With no previous booking, the previous date and time fields are left untouched.
                this.myPreviousPostingDateEditText.ValueAsDateTime = this.ContainerForm.Wizard.LastPDCBookingRow.PostingDate;
                this.myPreviousPostingTimeEditText.ValueAsTime = this.ContainerForm.Wizard.LastPDCBookingRow.PostingTime;
            }
            #endregion

            #region Total Planned Durations
            // All six totals are queried for every booking kind, though only the pair matching the
            // booking kind is shown. The four flags passed to the booked totals pick setup,
            // machine or teardown time.
            decimal convertedTotalMachinePlanned =
                    this.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ProdOrderOperationGetTotalAllocationJobTimePlanned(
                            this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                            this.ContainerForm.Wizard.PDCBookingRow.WorkCenter);
            decimal convertedTotalMachineBooked =
                    this.App.BLLModulesManager.GetPDCBLLModule().TotalDurationBookedForWorkCenterAndOperationID(
                            this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                            this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID, false, true, false, false);

            decimal convertedTotalSetPlanned =
                    this.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ProdOrderOperationGetTotalAllocationSetupTimePlanned(
                            this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                            this.ContainerForm.Wizard.PDCBookingRow.WorkCenter);
            decimal convertedTotalSetBooked =
                    this.App.BLLModulesManager.GetPDCBLLModule().TotalDurationBookedForWorkCenterAndOperationID(
                            this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                            this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID, true, false, false, false);

            decimal convertedTotalTdPlanned =
                    this.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ProdOrderOperationGetTotalAllocationTeardownTimePlanned(
                            this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                            this.ContainerForm.Wizard.PDCBookingRow.WorkCenter);
            decimal convertedTotalTdBooked =
                    this.App.BLLModulesManager.GetPDCBLLModule().TotalDurationBookedForWorkCenterAndOperationID(
                            this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                            this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID, false, false, true, false);

            // Totals arrive in base time and are converted through double into the booking's
            // transaction time unit.
            BxPPSBLLModules.BxUnitConversionModule ucm =
                    this.App.BLLModulesManager.GetUnitConversionModule();

            // Setup and teardown bookings relabel the two total fields; the machine branch keeps
            // the labels set in InitializeComponent.
            if (this.ContainerForm.Wizard.PDCBookingRow.IsSetupBooking)
            {
                ((SAPbouiCOM.StaticText)this.myTotalOperationDurationPlannedEditText.LabelItem.Specific).Caption = 
                                    BxPPSLocalization.L.TotalSetDurPlanned;
                ((SAPbouiCOM.StaticText)this.myTotalOperationDurationDoneEditText.LabelItem.Specific).Caption =
                                    BxPPSLocalization.L.TotalSetDurDone;


                this.myTotalOperationDurationPlannedEditText.ValueAsDecimal = Convert.ToDecimal(ucm.ConvertFromBaseTime(Convert.ToDouble(convertedTotalSetPlanned),
                                                                                 this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans));
                
                this.myTotalOperationDurationDoneEditText.ValueAsDecimal = Convert.ToDecimal(ucm.ConvertFromBaseTime(Convert.ToDouble(convertedTotalSetBooked),
                                                                                 this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans));
            }
            else if (this.ContainerForm.Wizard.PDCBookingRow.IsTeardownBooking)
            {
                ((SAPbouiCOM.StaticText)this.myTotalOperationDurationPlannedEditText.LabelItem.Specific).Caption =
                                    BxPPSLocalization.L.TotalTdDurPlanned;
                ((SAPbouiCOM.StaticText)this.myTotalOperationDurationDoneEditText.LabelItem.Specific).Caption =
                                    BxPPSLocalization.L.TotalTdDurDone;


                this.myTotalOperationDurationPlannedEditText.ValueAsDecimal = Convert.ToDecimal(ucm.ConvertFromBaseTime(Convert.ToDouble(convertedTotalTdPlanned),
                                                                                 this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans));

                this.myTotalOperationDurationDoneEditText.ValueAsDecimal = Convert.ToDecimal(ucm.ConvertFromBaseTime(Convert.ToDouble(convertedTotalTdBooked),
                                                                                 this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans));

            } 
            else
            {
                // Neither setup nor teardown, so the machine job totals are shown. The planned one
                // is also the duration that CheckPerformanceWarning divides by planned quantity.
                this.myTotalOperationDurationPlannedEditText.ValueAsDecimal = Convert.ToDecimal(ucm.ConvertFromBaseTime(Convert.ToDouble(convertedTotalMachinePlanned),
                                                                                 this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans));

                this.myTotalOperationDurationDoneEditText.ValueAsDecimal = Convert.ToDecimal(ucm.ConvertFromBaseTime(Convert.ToDouble(convertedTotalMachineBooked),
                                                                                 this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans));
            }

            #endregion
        }

        /// <summary>
        /// Takes values from the persistent store and fills the item controls of the form.
        /// </summary>
        protected void FillValuesIfAvailable()
        {
            // True when the user returns to an already completed page, and the values saved in the
            // booking row are restored then.
            if (this.ContainerForm.Wizard.IsOperationQuantitiesEntered)
            {
                // Quantities and durations are restored only if they are visible now and were
                // visible when saved. Otherwise the fields keep their current contents, and
                // SetFieldsVisibleOrNot zeroes them if hidden.
                if (this.myAreVisibleDurationAndQuantity && this.ContainerForm.Wizard.AreVisibleDurationAndQuantity)
                {
                    this.myGoodQuantityEditText.ValueAsDecimal = this.ContainerForm.Wizard.PDCBookingRow.CompletedQuantity;
                    this.myMachineDurationEditText.ValueAsDecimal = this.ContainerForm.Wizard.PDCBookingRow.ConvertedMachineDurationTrans;
                    this.myPersonDurationEditText.ValueAsDecimal = this.ContainerForm.Wizard.PDCBookingRow.ConvertedPersonDurationTrans;
                    this.myScrapQuantityEditText.ValueAsDecimal = this.ContainerForm.Wizard.PDCBookingRow.RejectedQuantity;
                }
                // Posting date and time are restored whatever the visibility setting.
                this.myPostingDateEditText.ValueAsDateTime = this.ContainerForm.Wizard.PDCBookingRow.PostingDate;
                this.myPostingTimeEditText.ValueAsTime = this.ContainerForm.Wizard.PDCBookingRow.PostingTime;
            }
            else
            {
                // Otherwise, fill it with initial values.
                // At the beginning, the posting date and time.

                DateTime now = this.App.GetDateTimeNow();

                // The time string pads minutes but not hours, so 9:05 becomes "9:05" and 14:30
                // becomes "14:30".
                this.myPostingDateEditText.ValueAsDateTime = now;
                this.myPostingTimeEditText.ValueAsString = now.Hour + ":" + (now.Minute < 10 ? "0" : "") + now.Minute;

                // The defaults are computed only when the fields are visible. Durations come after
                // the date and time are set, because ReComputeDurations reads those fields.
                if (this.myAreVisibleDurationAndQuantity)
                {
                    this.ReComputeQuantities();
                    this.ReComputeDurations();
                }
            }
        }

        /// <summary>
        /// Defaults good quantity to the planned in-house quantity minus what is already booked,
        /// clamped at zero. Example: planned 100 with 120 booked gives 0, not -20.
        /// </summary>
        protected virtual void ReComputeQuantities()
        {
            decimal totalQuantityPlannedQuantity =
            this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetPlannedInHouseQuantity(
                        this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID);
            decimal totalCompletedQtyOrRejQty =
                this.App.BLLModulesManager.GetPDCBLLModule().TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationID(
                                this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                                this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID, false, true, false);

            decimal qtyRemaining = totalQuantityPlannedQuantity - totalCompletedQtyOrRejQty;

            this.myGoodQuantityEditText.ValueAsDecimal = Math.Max(qtyRemaining, 0.0M);
            // Scrap always starts at zero.
            this.myScrapQuantityEditText.ValueAsDecimal = 0.0M;
        }
        /// <summary>
        /// Asks the PDC module for the duration remaining up to the entered posting date and time
        /// for this posting code. It converts the seconds into TimeUoMTrans and writes the same
        /// value to both machine and person duration.
        /// </summary>
        public virtual void ReComputeDurations()
        {
            TimeSpan durationRemaining =
                this.App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetDurationRemaining(
                        this.App.DBConnectionParams, this.ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                        this.ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                        BxLibCore.BxCoreUtility.JoinDateTimeComposite(this.myPostingDateEditText.ValueAsDateTime,
                                                                        this.myPostingTimeEditText.ValueAsTime),
                        this.ContainerForm.Wizard.PDCBookingRow.PostingCode);
            BxPPSBLLModules.BxUnitConversionModule ucm =
                this.App.BLLModulesManager.GetUnitConversionModule();

            decimal durationRemainingConverted =
                    Convert.ToDecimal(ucm.ConvertFromBaseTime(Convert.ToDouble(durationRemaining.TotalSeconds),
                                                                this.ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans)); // always in seconds

            // Person duration is set to the machine value; the user may change either one
            // afterwards.
            this.myMachineDurationEditText.ValueAsDecimal = durationRemainingConverted;
            this.myPersonDurationEditText.ValueAsDecimal = durationRemainingConverted;
        }
        #endregion
    }
}
