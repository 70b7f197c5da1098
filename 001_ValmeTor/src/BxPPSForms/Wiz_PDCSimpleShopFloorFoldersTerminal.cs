/*
 * Runs a step-by-step shop-floor data collection (PDC) booking wizard for one employee at a time.
 * It keeps the booking being built as an unattached booking row plus detail tables for material
 * quantities, product quantities and serial/batch numbers. The calling wizard form reports each
 * finished step through an On... handler, which fills the row or tables, sets myStatus and tells
 * the form which screen to show next. The usual order is login, then allocation, work center or
 * open job, then posting code, then operation quantities, then optional issued materials, optional
 * received products and confirmation. Back retraces that path from myStatus and the entered flags.
 * InsertBooking hands everything to the PDC business module and then starts a fresh booking that
 * keeps the login.
 */
using BxLib;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;
using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSLocalization;
using System;
using System.Collections.Generic;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Holds all wizard state between steps. The form is passed in as caller on every call and is
    /// never stored, so each handler acts only on the form that called it.
    /// </summary>
    public class Wiz_PDCSimpleShopFloorFoldersTerminal : Wiz_PDCSimpleShopFloorFoldersTerminalInterface
    {
        /// <summary>
        /// Step codes stored in myStatus and switched on by Back. The numbers do not follow step
        /// order; STATUS_ASKWORKCENTER is 7 although it is the other choice to step 1.
        /// </summary>
        public const int STATUS_UNDEFINED = -1;
        public const int STATUS_ASKLOGIN = 0;

        public const int STATUS_ASKWORKCENTERALLOCATION = 1;

        /// <summary>
        /// Used instead of the allocation step when the user picks a work center and production
        /// order line rather than an allocation code.
        /// </summary>
        public const int STATUS_ASKWORKCENTER = 7;

        public const int STATUS_ASKPOSTINGCODE = 2;

        public const int STATUS_ASKOPERATIONQUANTITIES = 3;

        public const int STATUS_ASKUSEDMATERIALQUANTITIES = 4;

        public const int STATUS_ASKPRODUCTQUANTITIES = 5;

        public const int STATUS_ASKTRANSACTIONCONFIRMATION = 6;



        /// <summary>
        /// Current wizard step, one of the STATUS_ constants. OnNewWizardOpened resets it to
        /// STATUS_ASKLOGIN, and Back reads it to choose the previous screen.
        /// </summary>
        protected int myStatus;

        /// <summary>
        /// Set true when the materials or products screen is shown after the operation quantities,
        /// and false when that step goes straight to confirmation.
        /// </summary>
        protected bool myIsMilestoneJob;
        /// <summary>
        /// Records whether the operation quantities screen showed duration and quantity inputs.
        /// Back passes it on when it redisplays that screen, and GetPDCBookingSummary lists
        /// quantities and durations only when it is true.
        /// </summary>
        protected bool myAreVisibleDurationAndQuantity;

        protected bool myIsUserLoggedIn;

        /// <summary>
        /// True when the job came through OnOpenJobSelected. In that case Back from the posting
        /// code step returns to login, because no allocation or work center screen was shown.
        /// </summary>
        protected bool myIsOpenJobSelected;

        protected bool myIsWorkCenterAllocationSelected;

        protected bool myIsPostingCodeSelected;

        /// <summary>
        /// This flag and the two below tell Back which optional steps were really visited, so that
        /// stepping back skips screens the user never saw.
        /// </summary>
        protected bool myIsOperationQuantitiesEntered;

        protected bool myIsUsedMaterialQuantitiesEntered;

        protected bool myIsProductQuantitiesEntered;

        /// <summary>
        /// Holds at most the single booking row. InsertBooking attaches the row only when this
        /// table is still empty.
        /// </summary>
        protected BxPPSDataSet.PDCBookingDataTable myPDCBookingTable;

        /// <summary>
        /// The booking being built. It is created unattached in OnNewWizardOpened, and every step
        /// writes its fields.
        /// </summary>
        protected BxPPSDataSet.PDCBookingRow myPDCBookingRow;
        /// <summary>
        /// Most recent stored booking for the same work center and operation, fetched in
        /// SetAllocationData. The document entry overload refreshes it only when a work center is
        /// given, and OnNewWizardOpened does not clear it.
        /// </summary>
        protected BxPPSDataSet.PDCBookingRow myLastPDCBookingRow;

        /// <summary>
        /// One table holds serial/batch rows for materials (IsForMaterial true) and for products
        /// (false). Each step replaces only its own half through RemoveSerialBatchesRows.
        /// </summary>
        protected BxPPSDataSet.PDCSerialBatchDataTable myPDCSerialBatchesTable;

        protected BxPPSDataSet.PDCMaterialQuantitiesDataTable myPDCMaterialQuantitiesTable;

        protected BxPPSDataSet.PDCProductQuantitiesDataTable myPDCProductQuantitiesTable;

        protected BxPPSDataSet.ResourceAllocationRow myAllocation;

        /// <summary>
        /// Filled in place by LoadFromDataRowWithAllProperties, so the instance made in
        /// OnNewWizardOpened must exist before SetAllocationData runs.
        /// </summary>
        protected ProductionOrders_LinesObjectRow myProductionOrdersLineForOperation;
        protected ProductionOrderOperationObjectRow myProductionOrderOperation;

        protected ValmeTor myApp;

        /// <summary>
        /// The PIN and picture are not kept on the booking row. They are held here so
        /// OnNewWizardOpened can carry them over when login data is kept.
        /// </summary>
        protected string myEmpPinCode;
        protected string myEmpPicture;



        public ValmeTor App { get { return myApp; } }

        public BxPPSDataSet.PDCBookingRow LastPDCBookingRow { get { return myLastPDCBookingRow; } }

        public BxPPSDataSet.PDCBookingRow PDCBookingRow { get { return myPDCBookingRow; } }

        public BxPPSDataSet.PDCMaterialQuantitiesDataTable PDCMaterialQuantitiesTable { get { return myPDCMaterialQuantitiesTable; } }

        public BxPPSDataSet.PDCProductQuantitiesDataTable PDCProductQuantitiesTable { get { return myPDCProductQuantitiesTable; } }

        public BxPPSDataSet.PDCSerialBatchDataTable PDCSerialBatches { get { return myPDCSerialBatchesTable; } }

        public BxPPSDataSet.ResourceAllocationRow Allocation { get { return myAllocation; } }

        public ProductionOrders_LinesObjectRow ProductionOrdersLineForOperation { get { return myProductionOrdersLineForOperation; } }

        public ProductionOrderOperationObjectRow ProductionOrderOperation { get { return myProductionOrderOperation; } }

        public string EmpPinCode { get { return myEmpPinCode; } }

        public string EmpPicture { get { return myEmpPicture; } }

        public bool IsUserLoggedIn { get { return myIsUserLoggedIn; } }

        public bool IsOpenJobSelected { get { return myIsOpenJobSelected; } }

        public bool IsWorkCenterAllocationSelected { get { return myIsWorkCenterAllocationSelected; } }

        public bool IsPostingCodeSelected { get { return myIsPostingCodeSelected; } }

        public bool IsOperationQuantitiesEntered { get { return myIsOperationQuantitiesEntered; } }

        public bool IsUsedMaterialQuantitiesEntered { get { return myIsUsedMaterialQuantitiesEntered; } }

        public bool IsProductQuantitiesEntered { get { return myIsProductQuantitiesEntered; } }

        public bool AreVisibleDurationAndQuantity { get { return myAreVisibleDurationAndQuantity; } }


        /// <summary>
        /// Casts the generic application to ValmeTor, so any other BxApplication type fails here.
        /// It then starts a blank booking with no one logged in.
        /// </summary>
        public Wiz_PDCSimpleShopFloorFoldersTerminal(BxApplication app)
        {
            myApp = (ValmeTor)app;

            OnNewWizardOpened(false);
        }



        /// <summary>
        /// Rebuilds every table, row and flag for a new booking. With keepLoginData it copies the
        /// employee ID, name, PIN and picture first and puts them back afterwards, so the user
        /// stays logged in. If the old row is null, the restored values stay 0 and null, but the
        /// user is still marked logged in. The constructor passes false, so later calls with true
        /// always find a row.
        /// </summary>
        protected void OnNewWizardOpened(bool keepLoginData)
        {
            int vEmpID;
            string vEmpName;
            string vEmpPinCode;
            string vEmpPicture;

            vEmpID = 0;
            vEmpName = null;
            vEmpPinCode = null;
            vEmpPicture = null;

            // This must run before the row is replaced below, because the employee ID and name
            // exist only on the old row.
            if ((keepLoginData) &&
                (myPDCBookingRow != null))
            {
                vEmpID = myPDCBookingRow.EmployeeID;
                vEmpName = myPDCBookingRow.EmployeeNameTrans;
                vEmpPinCode = myEmpPinCode;
                vEmpPicture = myEmpPicture;
            }

            // New tables come from the BxPPSDataSet.Me factory. The row is created from its table
            // but not added until InsertBooking.
            myPDCBookingTable = BxPPSDataSet.Me.NewPDCBookingDataTable();
            myPDCBookingRow = myPDCBookingTable.NewPDCBookingRow();

            myPDCSerialBatchesTable = BxPPSDataSet.Me.NewPDCSerialBatchDataTable();

            myPDCMaterialQuantitiesTable = BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable();

            myPDCProductQuantitiesTable = BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable();

            myProductionOrdersLineForOperation = new ProductionOrders_LinesObjectRow();
            myProductionOrderOperation = new ProductionOrderOperationObjectRow();

            // Gives the booking row its code and name from counter 1, the same helper the detail
            // rows use with their running counter.
            BxCoreUtility.SetCodeAndName(myPDCBookingRow, 1, true);

            myStatus = STATUS_ASKLOGIN;

            myIsMilestoneJob = false;
            myAreVisibleDurationAndQuantity = false;

            myIsUserLoggedIn = false;

            myIsWorkCenterAllocationSelected = false;

            myIsPostingCodeSelected = false;

            myIsOperationQuantitiesEntered = false;

            myIsUsedMaterialQuantitiesEntered = false;

            myIsProductQuantitiesEntered = false;

            // Restores the saved login after the flag resets above, so it overrides
            // myIsUserLoggedIn = false.
            if (keepLoginData)
            {
                myPDCBookingRow.EmployeeID = vEmpID;
                myPDCBookingRow.EmployeeNameTrans = vEmpName;
                myEmpPinCode = vEmpPinCode;
                myEmpPicture = vEmpPicture;

                myIsUserLoggedIn = true;
            }
        }



        protected void OpenFirstForm()
        {
        }



        /// <summary>
        /// Stores the employee on the booking row and marks the login. It changes neither the step
        /// nor the screen; the form moves on through OnRequestAllocationForm or
        /// OnRequestWorkCenterForm.
        /// </summary>
        public void OnUserLoggedIn(Frm_PDCSimpleShopFloorWizard caller, int empID, string empName, string empPinCode, string empPicture)
        {
            myPDCBookingRow.EmployeeID = empID;
            myPDCBookingRow.EmployeeNameTrans = empName;
            myEmpPinCode = empPinCode;
            myEmpPicture = empPicture;

            myIsUserLoggedIn = true;
        }

        /// <summary>
        /// Drops the whole booking, including the employee, so the next user must log in again.
        /// </summary>
        public void OnUserLoggedOut(Frm_PDCSimpleShopFloorWizard caller)
        {
            OnNewWizardOpened(false);
        }

        /// <summary>
        /// Throws away the booking in progress but keeps the employee, then returns to the login
        /// form.
        /// </summary>
        public void ClearBooking(Frm_PDCSimpleShopFloorWizard caller)
        {
            OnNewWizardOpened(true);

            caller.DisplayLoginForm();
        }

        /// <summary>
        /// Moves to the allocation step. Clearing myIsOpenJobSelected makes Back from the posting
        /// code step return to this screen and not to login.
        /// </summary>
        public void OnRequestAllocationForm(Frm_PDCSimpleShopFloorWizard caller)
        {
            myStatus = STATUS_ASKWORKCENTERALLOCATION;
            myIsOpenJobSelected = false;

            caller.DisplayAllocationForm();

            myIsUserLoggedIn = true;
        }

        /// <summary>
        /// Same as the allocation request, but for the work center path used when bookings are
        /// keyed by production order entry and line.
        /// </summary>
        public void OnRequestWorkCenterForm(Frm_PDCSimpleShopFloorWizard caller)
        {
            myStatus = STATUS_ASKWORKCENTER;
            myIsOpenJobSelected = false;

            caller.DisplayWorkCenterForm();

            myIsUserLoggedIn = true;
        }


        /// <summary>
        /// Resolves everything from an allocation code. The allocation gives the work center and an
        /// object entry, the object entry gives the production order line, and the line's BxID
        /// gives the operation. The order matters, because each lookup needs the result of the one
        /// before it. The results are copied onto the booking row, including the time unit used for
        /// all later duration conversions.
        /// </summary>
        protected void SetAllocationData(string allocationID)
        {
            myPDCBookingRow.AllocationCode = allocationID;
            myAllocation = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, allocationID);

            myPDCBookingRow.WorkCenter = myAllocation.WorkCenterCode;
            myPDCBookingRow.WorkCenterNameTrans = myAllocation.WorkCenterNameTrans;

            BxPPSDataSet.ProductionOrders_LinesRow vProductionOrdersLineForOperationRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, myAllocation.ProductionOrderOperationID);
            myProductionOrdersLineForOperation.LoadFromDataRowWithAllProperties(vProductionOrdersLineForOperationRow);

            myProductionOrderOperation = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, myProductionOrdersLineForOperation.BxID, true);

            myPDCBookingRow.ProductionOrderDocEntry = myProductionOrdersLineForOperation.DocumentAbsoluteEntrySBO;
            myPDCBookingRow.ProductionOrderDocLine = myProductionOrdersLineForOperation.LineNumberSBO;
            myPDCBookingRow.ProductionOrderDocNum = myProductionOrdersLineForOperation.DocNumberTrans;
            myPDCBookingRow.ProductionOrderOperationID = myProductionOrdersLineForOperation.BxID;

            myPDCBookingRow.OperationCode = myProductionOrdersLineForOperation.ItemNoSBO;
            myPDCBookingRow.OperationNameTrans = myProductionOrdersLineForOperation.ItemNameTrans;

            // TimeUoMTrans is the unit in which durations are entered and shown.
            // OnOperationQuantitiesEntered converts between it and base time.
            myPDCBookingRow.TimeUoMTrans = myProductionOrderOperation.OperationTimeUoM;

            // Looks up the latest stored booking for this work center and operation, so the form
            // can show what was booked last.
            myLastPDCBookingRow = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(App.DBConnectionParams, myAllocation.WorkCenterCode, myProductionOrdersLineForOperation.BxID, false);
        }

        /// <summary>
        /// Resolves the operation from a production order document entry and line number instead of
        /// an allocation. AllocationCode is not set on this path. The work center is optional: when
        /// it is empty, WorkCenter stays unset and the last booking is not fetched.
        /// </summary>
        protected void SetAllocationData(int docEntry, int lineNum, string workCenter)
        {
            BxPPSDataSet.ProductionOrders_LinesRow vProductionOrdersLineForOperationRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, docEntry, lineNum);
            myProductionOrdersLineForOperation.LoadFromDataRowWithAllProperties(vProductionOrdersLineForOperationRow);

            if (!BxCoreUtility.IsEmpty(workCenter))
            {
                BxPPSDataSet.WorkCenterRow vWorkCenterRow = App.BLLModulesManager.GetBLLModule().WorkCenterGetByCode(App.DBConnectionParams, workCenter);
                myPDCBookingRow.WorkCenter = vWorkCenterRow.Code;
                myPDCBookingRow.WorkCenterNameTrans = vWorkCenterRow.Name;


                myLastPDCBookingRow = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(App.DBConnectionParams, vWorkCenterRow.Code, myProductionOrdersLineForOperation.BxID, false);
            }

            // Runs after the line is loaded, because the operation is found by the line's BxID.
            myProductionOrderOperation = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, myProductionOrdersLineForOperation.BxID, true);

            myPDCBookingRow.ProductionOrderDocEntry = myProductionOrdersLineForOperation.DocumentAbsoluteEntrySBO;
            myPDCBookingRow.ProductionOrderDocLine = myProductionOrdersLineForOperation.LineNumberSBO;
            myPDCBookingRow.ProductionOrderDocNum = myProductionOrdersLineForOperation.DocNumberTrans;

            myPDCBookingRow.ProductionOrderOperationID = myProductionOrdersLineForOperation.BxID;

            myPDCBookingRow.OperationCode = myProductionOrdersLineForOperation.ItemNoSBO;
            myPDCBookingRow.OperationNameTrans = myProductionOrdersLineForOperation.ItemNameTrans;

            myPDCBookingRow.TimeUoMTrans = myProductionOrderOperation.OperationTimeUoM;
        }

        /// <summary>
        /// Picks a job directly by allocation code. It clears the form's material lists, loads the
        /// data, skips straight to the posting code step and marks the job as open so that Back
        /// goes to login.
        /// </summary>
        public void OnOpenJobSelected(Frm_PDCSimpleShopFloorWizard caller, string allocationCode)
        {
            caller.ClearIssuedAndReceivedMaterials();

            SetAllocationData(allocationCode);

            myIsWorkCenterAllocationSelected = true;
            myStatus = STATUS_ASKPOSTINGCODE;

            myIsOpenJobSelected = true;

            caller.DisplayPostingCodeForm();

            myIsUserLoggedIn = true;
        }

        /// <summary>
        /// Same flow as the allocation code version, but the job is identified by document entry,
        /// line number and an optional work center.
        /// </summary>
        public void OnOpenJobSelected(Frm_PDCSimpleShopFloorWizard caller, int docEntry, int lineNum, string workCenter)
        {
            caller.ClearIssuedAndReceivedMaterials();

            SetAllocationData(docEntry, lineNum, workCenter);

            myIsWorkCenterAllocationSelected = true;
            myStatus = STATUS_ASKPOSTINGCODE;

            myIsOpenJobSelected = true;

            caller.DisplayPostingCodeForm();

            myIsUserLoggedIn = true;
        }

        /// <summary>
        /// Handles the allocation or work center screen. With the config option off, an empty
        /// allocation code returns without changing state, after the form's materials were already
        /// cleared. With the option on and no code, the document entry overload is used. Any
        /// non-empty code uses the allocation overload whatever the config. myIsOpenJobSelected is
        /// left false.
        /// </summary>
        public void OnWorkCenterAllocationSelected(Frm_PDCSimpleShopFloorWizard caller, string allocationCode, int docEntry, int lineNum, string workCenter)
        {
            caller.ClearIssuedAndReceivedMaterials();

            if (BxCoreUtility.IsEmpty(allocationCode) && !App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                return;

            if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC && BxCoreUtility.IsEmpty(allocationCode))
                SetAllocationData(docEntry, lineNum, workCenter);
            else
                SetAllocationData(allocationCode);

            myIsWorkCenterAllocationSelected = true;
            myStatus = STATUS_ASKPOSTINGCODE;

            caller.DisplayPostingCodeForm();
        }

        /// <summary>
        /// Stores the posting code as an enum and always moves on to operation quantities. The
        /// problem code is kept only for Rep. Only the two duration posting codes open the
        /// quantities screen with duration and quantity inputs visible.
        /// </summary>
        public void OnPostingCodeSelected(Frm_PDCSimpleShopFloorWizard caller, int postingCode, string problemCode)
        {
            myPDCBookingRow.PostingCode = BxPPSDataSet.VVPDCPostingCode.ToEnum(postingCode);
            myIsPostingCodeSelected = true;
            myStatus = STATUS_ASKOPERATIONQUANTITIES;
            if (postingCode == (int)BxPPSDataSet.VVPDCPostingCodeEnum.Rep)
                myPDCBookingRow.ReasonCode = problemCode;

            switch (postingCode)
            {
                case (int)BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependent__DurationOnly:
                case (int)BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependent__QuantitiesAndDuration:
                    caller.DisplayOperationQuantitiesForm(true);
                    break;

                default:
                    caller.DisplayOperationQuantitiesForm(false);
                    break;
            }
        }

        /// <summary>
        /// Builds the quantity and duration part of the booking, then chooses the next step. Later
        /// blocks override earlier ones: input values are copied first, then zeroed for posting
        /// codes without durations, then replaced by server-computed durations for some codes.
        /// Finally the next screen is chosen: materials if any milestone materials apply, otherwise
        /// products if MustDisplayProductsQuantities says so, otherwise confirmation.
        /// </summary>
        public void OnOperationQuantitiesEntered(Frm_PDCSimpleShopFloorWizard caller, bool areVisibleDurationAndQuantity, decimal goodQuantity, decimal scrapQuantity, decimal machineDuration, decimal personDuration, DateTime postingDate, BxTime postingTime, bool mustDeleteProducts)
        {
            // Input values are copied only when the screen showed them; otherwise the fields keep
            // their earlier values until the zeroing below.
            myAreVisibleDurationAndQuantity = areVisibleDurationAndQuantity;

            if (myAreVisibleDurationAndQuantity)
            {
                myPDCBookingRow.CompletedQuantity = goodQuantity;

                BxPPSBLLModules.BxUnitConversionModule vUnitConversionService = App.BLLModulesManager.GetUnitConversionModule();
                // Stored durations are converted to base time from the operation's unit. The
                // Converted...Trans fields keep the numbers exactly as entered, for display.
                myPDCBookingRow.MachineDuration = Convert.ToDecimal(vUnitConversionService.ConvertToBaseTime(Convert.ToDouble(machineDuration), PDCBookingRow.TimeUoMTrans));
                myPDCBookingRow.PersonDuration = Convert.ToDecimal(vUnitConversionService.ConvertToBaseTime(Convert.ToDouble(personDuration), PDCBookingRow.TimeUoMTrans));
                myPDCBookingRow.ConvertedMachineDurationTrans = machineDuration;
                myPDCBookingRow.ConvertedPersonDurationTrans = personDuration;

                myPDCBookingRow.RejectedQuantity = scrapQuantity;
            }
            myPDCBookingRow.PostingDate = postingDate;
            myPDCBookingRow.PostingTime = postingTime;

            // Every posting code except the two duration codes is stored with zero quantities and
            // durations, even if values were typed in.
            if ((myPDCBookingRow.PostingCode != BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependent__DurationOnly) &&
                (myPDCBookingRow.PostingCode != BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependent__QuantitiesAndDuration))
            {
                myPDCBookingRow.MachineDuration = 0.0M;
                myPDCBookingRow.PersonDuration = 0.0M;

                myPDCBookingRow.ConvertedMachineDurationTrans = 0.0M;
                myPDCBookingRow.ConvertedPersonDurationTrans = 0.0M;

                myPDCBookingRow.CompletedQuantity = 0.0M;
                myPDCBookingRow.RejectedQuantity = 0.0M;
            }

            // For these codes the server works out the remaining duration at the posting date and
            // time. Machine and person durations both get it. A remaining TimeSpan of 1 h 30 min
            // gives TotalSeconds 5400, which is stored as base time and then converted back to the
            // operation's unit for display.
            if ((myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentStartingJob) ||
                (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentFinishingJob) ||
                (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentInterruptingJob) ||
                (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentResumingJob))
            { //The durations for these booking types have to be recalculated
                TimeSpan vDurationRemaining = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetDurationRemaining(App.DBConnectionParams, myPDCBookingRow.WorkCenter, myPDCBookingRow.ProductionOrderOperationID, BxCoreUtility.JoinDateTimeComposite(myPDCBookingRow.PostingDate, myPDCBookingRow.PostingTime), myPDCBookingRow.PostingCode);

                BxPPSBLLModules.BxUnitConversionModule vUnitConversionService = App.BLLModulesManager.GetUnitConversionModule();
                myPDCBookingRow.PersonDuration = myPDCBookingRow.MachineDuration = BxCoreUtility.DoubleToDecimal(vDurationRemaining.TotalSeconds);
                myPDCBookingRow.ConvertedMachineDurationTrans = Convert.ToDecimal(vUnitConversionService.ConvertFromBaseTime(Convert.ToDouble(myPDCBookingRow.MachineDuration), myPDCBookingRow.TimeUoMTrans));
                myPDCBookingRow.ConvertedPersonDurationTrans = Convert.ToDecimal(vUnitConversionService.ConvertFromBaseTime(Convert.ToDouble(myPDCBookingRow.PersonDuration), myPDCBookingRow.TimeUoMTrans));
            }

            // When this option is on, independent setup, job and teardown bookings get the time
            // elapsed since the matching earlier booking. This replaces the zeros set above. Setup
            // and teardown share one query and differ only in the boolean argument.
            if (App.ServiceManager.ConfigService.PDC_BookDurationInBreakBookings)
            {
                if ((myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentSetup) ||
                    (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentJob) ||
                    (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentTeardown))
                {
                    if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentSetup)
                    {
                        myPDCBookingRow.PersonDuration = myPDCBookingRow.MachineDuration = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetTimeSinceLastSetupOrTeardownBooking(App.DBConnectionParams, myPDCBookingRow.WorkCenter, myPDCBookingRow.ProductionOrderOperationID, true, BxCoreUtility.JoinDateTimeComposite(postingDate, postingTime));
                    }
                    else if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentJob)
                    {
                        myPDCBookingRow.PersonDuration = myPDCBookingRow.MachineDuration = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetTimeSinceLastJobBooking(App.DBConnectionParams, myPDCBookingRow.WorkCenter, myPDCBookingRow.ProductionOrderOperationID, BxCoreUtility.JoinDateTimeComposite(postingDate, postingTime));
                    }
                    else if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentTeardown)
                    {
                        myPDCBookingRow.PersonDuration = myPDCBookingRow.MachineDuration = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetTimeSinceLastSetupOrTeardownBooking(App.DBConnectionParams, myPDCBookingRow.WorkCenter, myPDCBookingRow.ProductionOrderOperationID, false, BxCoreUtility.JoinDateTimeComposite(postingDate, postingTime));
                    }

                    BxPPSBLLModules.BxUnitConversionModule vUnitConversionService = App.BLLModulesManager.GetUnitConversionModule();
                    myPDCBookingRow.ConvertedMachineDurationTrans = Convert.ToDecimal(vUnitConversionService.ConvertFromBaseTime(Convert.ToDouble(myPDCBookingRow.MachineDuration), myPDCBookingRow.TimeUoMTrans));
                    myPDCBookingRow.ConvertedPersonDurationTrans = Convert.ToDecimal(vUnitConversionService.ConvertFromBaseTime(Convert.ToDouble(myPDCBookingRow.PersonDuration), myPDCBookingRow.TimeUoMTrans));
                }
            }

            // When the form asks for it, product quantities and product serial rows are dropped
            // and must be entered again.
            if (mustDeleteProducts)
            {
                myPDCProductQuantitiesTable.Clear();

                RemoveSerialBatchesRows(myPDCSerialBatchesTable, false);

                myIsProductQuantitiesEntered = false;
            }

            myIsOperationQuantitiesEntered = true;

            // Runs after the booking row is filled, because the query takes the row. A null result
            // is treated like an empty list.
            ProductionOrders_LinesObjectList vMaterials = QueryNeededMaterials();
            if (vMaterials != null && vMaterials.Count > 0)
            {
                myStatus = STATUS_ASKUSEDMATERIALQUANTITIES;
                myIsMilestoneJob = true;

                caller.DisplayIssuedMaterialsForm(vMaterials);
            }
            else
            {
                // No materials apply, so material serial rows and quantities from an earlier pass
                // are discarded. This keeps them out of the summary and the insert.
                RemoveSerialBatchesRows(myPDCSerialBatchesTable, true);

                myPDCMaterialQuantitiesTable.Clear();
                myIsUsedMaterialQuantitiesEntered = false;

                if (MustDisplayProductsQuantities())
                {
                    myStatus = STATUS_ASKPRODUCTQUANTITIES;
                    myIsMilestoneJob = true;

                    caller.DisplayReceivedProductsForm();
                }
                else
                {
                    // Neither materials nor products apply, so product data is cleared as well and
                    // the wizard goes straight to confirmation.
                    RemoveSerialBatchesRows(myPDCSerialBatchesTable, false);

                    myPDCProductQuantitiesTable.Clear();
                    myIsProductQuantitiesEntered = false;

                    myStatus = STATUS_ASKTRANSACTIONCONFIRMATION;
                    myIsMilestoneJob = false;

                    caller.DisplayConfirmationForm();
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass can choose the materials differently. It passes the whole booking
        /// row, so posting code and operation are both available to the query.
        /// </summary>
        protected virtual ProductionOrders_LinesObjectList QueryNeededMaterials()
        {
            return App.BLLModulesManager.GetProdOrderBLLModule().MaterialsGetAllMilestonedForProdOrderOperationAndPDCBooking(App.DBConnectionParams, PDCBookingRow);
        }

        /// <summary>
        /// Decides whether the received products screen is needed. Only operation lines marked
        /// OperationMilestone qualify. It collects which product milestone types occur among the
        /// operation's products and, when the milestone group matches, on the order header. Then
        /// the posting code decides: duration only needs rework, quantities and duration needs
        /// co-product or rework, working needs products. Example: a working booking whose header is
        /// ProductsMilestone in the same group returns true; a duration-only booking with just
        /// ProductsMilestone returns false.
        /// </summary>
        protected bool MustDisplayProductsQuantities()
        {
            if (myProductionOrdersLineForOperation.MilestoneType != BxPPSDataSet.VVMilestoneTypeEnum.OperationMilestone)
                return false;

            ProductionOrders_LinesObjectList vProducts = App.BLLModulesManager.GetProdOrderBLLModule().ProductsGetAllMilestonedForProdOrderOperation(App.DBConnectionParams, myPDCBookingRow.ProductionOrderOperationID);
            bool vProductsMilestoneFound = false;
            bool vReworkProductsMilestoneFound = false;
            bool vCoProductsMilestoneFound = false;
            foreach (ProductionOrders_LinesObjectRow internalRow in vProducts)
            {
                if (internalRow.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.ProductsMilestone)
                    vProductsMilestoneFound = true;
                if (internalRow.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.CoProductMilestone)
                    vCoProductsMilestoneFound = true;
                if (internalRow.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.ReworkProductMilestone)
                    vReworkProductsMilestoneFound = true;
            }

            // The header's milestone type counts only when its milestone group equals the
            // operation line's group.
            ProductionOrdersObjectRow vHeader = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, myPDCBookingRow.ProductionOrderDocEntry);

            if (vHeader.MilestoneGroup == myProductionOrdersLineForOperation.MilestoneGroup)
            {
                if (vHeader.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.ProductsMilestone)
                    vProductsMilestoneFound = true;
                if (vHeader.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.CoProductMilestone)
                    vCoProductsMilestoneFound = true;
                if (vHeader.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.ReworkProductMilestone)
                    vReworkProductsMilestoneFound = true;
            }

            if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependent__DurationOnly)
                return vReworkProductsMilestoneFound;

            if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependent__QuantitiesAndDuration)
                return vCoProductsMilestoneFound || vReworkProductsMilestoneFound;

            if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingDependentWorking)
                return vProductsMilestoneFound;

            return false;
        }

        /// <summary>
        /// Removes either the material or the product serial/batch rows. Rows are collected first
        /// and removed in a second loop so that the table is not changed while it is being
        /// enumerated.
        /// </summary>
        protected void RemoveSerialBatchesRows(BxPPSDataSet.PDCSerialBatchDataTable dTable, bool isForMaterial)
        {
            List<BxPPSDataSet.PDCSerialBatchRow> vRowsToBeRemoved = new List<BxPPSDataSet.PDCSerialBatchRow>();

            foreach (BxPPSDataSet.PDCSerialBatchRow dataRow in dTable)
            {
                if (dataRow.IsForMaterial == isForMaterial)
                    vRowsToBeRemoved.Add(dataRow);
            }

            foreach (BxPPSDataSet.PDCSerialBatchRow dataRow in vRowsToBeRemoved)
                dTable.RemovePDCSerialBatchRow(dataRow);
        }

        /// <summary>
        /// Rebuilds the material part from the form's issued materials grids: first the
        /// serial/batch rows, then the material quantity rows. Product serial rows stay as they
        /// are. One counter numbers both loops, so 3 serial rows and 2 material rows get codes 1 to
        /// 3 and 4 to 5. Each material row costs one production order line lookup to fetch its
        /// RowType.
        /// </summary>
        public void OnUsedMaterialQuantitiesEntered(Frm_PDCSimpleShopFloorWizard caller)
        {
            RemoveSerialBatchesRows(myPDCSerialBatchesTable, true);

            myPDCMaterialQuantitiesTable.Clear();

            myIsUsedMaterialQuantitiesEntered = true;

            int vRowCounter = 1;
            for (int i = 0; i < caller.SubFolderIssuedMaterialsQuantities.SBNumberGrid.RowCount; i++)
            {
                BxPPSDataSet.PDCSerialBatchRow newDataRow = myPDCSerialBatchesTable.NewPDCSerialBatchRow();
                BxCoreUtility.SetCodeAndName(newDataRow, vRowCounter++, true);

                newDataRow.IsForMaterial = true;
                newDataRow.ItemCode = caller.SubFolderIssuedMaterialsQuantities.SBNumberGrid.GetItemCode(i);
                newDataRow.SerialBatchNo = caller.SubFolderIssuedMaterialsQuantities.SBNumberGrid.GetSBNumber(i);
                newDataRow.Quantity = caller.SubFolderIssuedMaterialsQuantities.SBNumberGrid.GetQuantity(i);
                // The counter was already advanced and the row created, so a skipped row leaves a
                // gap in the numbering and is never added.
                if (newDataRow.Quantity <= 0.0M) //Do not send SN with zero quantity to insert
                    continue;

                newDataRow.WorkCenter = myPDCBookingRow.WorkCenter;
                newDataRow.ProductionOrderOperationID = myPDCBookingRow.ProductionOrderOperationID;
                newDataRow.IsSerialNumber = caller.SubFolderIssuedMaterialsQuantities.SBNumberGrid.IsSerialNumber(i);

                myPDCSerialBatchesTable.AddPDCSerialBatchRow(newDataRow);
            }

            for (int i = 0; i < caller.SubFolderIssuedMaterialsQuantities.MaterialGrid.RowCount; i++)
            {
                BxPPSDataSet.PDCMaterialQuantitiesRow newDataRow = myPDCMaterialQuantitiesTable.NewPDCMaterialQuantitiesRow();
                BxCoreUtility.SetCodeAndName(newDataRow, vRowCounter++, true);

                newDataRow.MaterialCode = caller.SubFolderIssuedMaterialsQuantities.MaterialGrid.GetItemCode(i);
                newDataRow.MaterialNameTrans = caller.SubFolderIssuedMaterialsQuantities.MaterialGrid.GetItemName(i);
                newDataRow.UsedQuantity = caller.SubFolderIssuedMaterialsQuantities.MaterialGrid.GetUsedQuantityThisBooking(i);
                newDataRow.ProductionOrderMaterialLineID = caller.SubFolderIssuedMaterialsQuantities.MaterialGrid.GetObjEntry(i);
                BxPPSDataSet.ProductionOrders_LinesRow vMaterialLineData = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, newDataRow.ProductionOrderMaterialLineID);
                newDataRow.MaterialType = vMaterialLineData.RowType;
                newDataRow.ProductionOrderOperationID = myPDCBookingRow.ProductionOrderOperationID;

                myPDCMaterialQuantitiesTable.AddPDCMaterialQuantitiesRow(newDataRow);
            }

            // The products decision is made again here, so a booking can go from materials
            // straight to confirmation; stale product data is then cleared.
            if (MustDisplayProductsQuantities())
            {
                myStatus = STATUS_ASKPRODUCTQUANTITIES;

                caller.DisplayReceivedProductsForm();
            }
            else
            {
                RemoveSerialBatchesRows(myPDCSerialBatchesTable, false);

                myPDCProductQuantitiesTable.Clear();
                myIsProductQuantitiesEntered = false;

                myStatus = STATUS_ASKTRANSACTIONCONFIRMATION;

                caller.DisplayConfirmationForm();
            }
        }

        /// <summary>
        /// Rebuilds the product part from the received products grids in the same way as the
        /// materials step. Product serial rows get codes prefixed with "A", such as "A1" and "A2",
        /// which keeps them apart from the plain-numbered material serial rows in the shared table.
        /// Product quantity rows carry on with plain numbers from the same counter, here 3, 4 and
        /// so on. This step always leads to confirmation.
        /// </summary>
        public void OnProductQuantitiesEntered(Frm_PDCSimpleShopFloorWizard caller)
        {
            RemoveSerialBatchesRows(myPDCSerialBatchesTable, false);

            myPDCProductQuantitiesTable.Clear();

            myIsProductQuantitiesEntered = true;

            int vRowCounter = 1;
            for (int i = 0; i < caller.SubFolderReceivedProductsQuantities.SBNumberGrid.RowCount; i++)
            {
                BxPPSDataSet.PDCSerialBatchRow newDataRow = myPDCSerialBatchesTable.NewPDCSerialBatchRow();
                BxCoreUtility.SetCodeAndName(newDataRow, "A" + vRowCounter++, true);

                newDataRow.IsForMaterial = false;
                newDataRow.ItemCode = caller.SubFolderReceivedProductsQuantities.SBNumberGrid.GetItemCode(i);
                newDataRow.SerialBatchNo = caller.SubFolderReceivedProductsQuantities.SBNumberGrid.GetSBNumber(i);
                newDataRow.Quantity = caller.SubFolderReceivedProductsQuantities.SBNumberGrid.GetQuantity(i);
                // The rejected flag is read before the zero-quantity check, but like the other
                // values it is dropped with the row when the quantity is not positive.
                newDataRow.IsRejected = caller.SubFolderReceivedProductsQuantities.SBNumberGrid.GetIsRejected(i);
                if (newDataRow.Quantity <= 0.0M) //Do not send SN with zero quantity to insert
                    continue;

                newDataRow.WorkCenter = myPDCBookingRow.WorkCenter;
                newDataRow.ProductionOrderOperationID = myPDCBookingRow.ProductionOrderOperationID;
                newDataRow.IsSerialNumber = caller.SubFolderReceivedProductsQuantities.SBNumberGrid.IsSerialNumber(i);

                myPDCSerialBatchesTable.AddPDCSerialBatchRow(newDataRow);
            }

            for (int i = 0; i < caller.SubFolderReceivedProductsQuantities.ProductsGrid.RowCount; i++)
            {
                BxPPSDataSet.PDCProductQuantitiesRow newDataRow = myPDCProductQuantitiesTable.NewPDCProductQuantitiesRow();
                BxCoreUtility.SetCodeAndName(newDataRow, vRowCounter++, true);

                newDataRow.ProductCode = caller.SubFolderReceivedProductsQuantities.ProductsGrid.GetItemCode(i);
                newDataRow.ProductNameTrans = caller.SubFolderReceivedProductsQuantities.ProductsGrid.GetItemName(i);
                newDataRow.CompletedQuantity = caller.SubFolderReceivedProductsQuantities.ProductsGrid.GetCompletedQuantityThisBooking(i);
                newDataRow.RejectedQuantity = caller.SubFolderReceivedProductsQuantities.ProductsGrid.GetRejectedQuantityThisBooking(i);
                newDataRow.ProductionOrderProductLineID = caller.SubFolderReceivedProductsQuantities.ProductsGrid.GetObjEntry(i);
                BxPPSDataSet.ProductionOrders_LinesRow vMaterialLineData = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, newDataRow.ProductionOrderProductLineID);
                // The product type comes from the grid, not from the looked-up line.
                newDataRow.ProductType = caller.SubFolderReceivedProductsQuantities.ProductsGrid.GetProductType(i);
                newDataRow.ProductionOrderOperationID = myPDCBookingRow.ProductionOrderOperationID;

                myPDCProductQuantitiesTable.AddPDCProductQuantitiesRow(newDataRow);
            }

            myStatus = STATUS_ASKTRANSACTIONCONFIRMATION;

            caller.DisplayConfirmationForm();
        }

        /// <summary>
        /// Returns a new filtered copy on each access, holding only rows with a positive used
        /// quantity. The stored table keeps its zero rows, so the summary still lists them. A null
        /// table gives an empty copy.
        /// </summary>
        protected BxPPSDataSet.PDCMaterialQuantitiesDataTable PDCMaterialQuantitiesTableWithoutZero
        {
            get
            {
                BxPPSDataSet.PDCMaterialQuantitiesDataTable vDataTable = BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable();

                if (myPDCMaterialQuantitiesTable != null)
                    foreach (BxPPSDataSet.PDCMaterialQuantitiesRow dataRow in myPDCMaterialQuantitiesTable)
                    {
                        if (dataRow.UsedQuantity > 0.0M)
                        {
                            BxPPSDataSet.PDCMaterialQuantitiesRow newDataRow = vDataTable.NewPDCMaterialQuantitiesRow();
                            BxCoreUtility.CloneRowTyped<BxPPSDataSet.PDCMaterialQuantitiesRow>(dataRow, newDataRow);

                            vDataTable.AddPDCMaterialQuantitiesRow(newDataRow);
                        }
                    }

                return vDataTable;
            }
        }

        /// <summary>
        /// A product row is kept when either quantity is positive; completed 0 and rejected 2 is
        /// kept, while 0 and 0 is dropped.
        /// </summary>
        protected BxPPSDataSet.PDCProductQuantitiesDataTable PDCProductQuantitiesTableWithoutZero
        {
            get
            {
                BxPPSDataSet.PDCProductQuantitiesDataTable vDataTable = BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable();

                if (myPDCProductQuantitiesTable != null)
                    foreach (BxPPSDataSet.PDCProductQuantitiesRow dataRow in myPDCProductQuantitiesTable)
                    {
                        if (dataRow.CompletedQuantity > 0.0M || dataRow.RejectedQuantity > 0.0M)
                        {
                            BxPPSDataSet.PDCProductQuantitiesRow newDataRow = vDataTable.NewPDCProductQuantitiesRow();
                            BxCoreUtility.CloneRowTyped<BxPPSDataSet.PDCProductQuantitiesRow>(dataRow, newDataRow);

                            vDataTable.AddPDCProductQuantitiesRow(newDataRow);
                        }
                    }

                return vDataTable;
            }
        }

        /// <summary>
        /// Sets the inventory process state from config, attaches the row, and calls the PDC
        /// module's create-and-process with the serial rows, the zero-filtered material and product
        /// tables, and an allocation-freeing callback. Afterwards it handles troubleshooting and
        /// operation parameters, shows the result and resets the wizard. The reset keeps the login
        /// whether or not the call succeeded, so a failed booking's entries are not kept in the
        /// wizard.
        /// </summary>
        public void InsertBooking(Frm_PDCSimpleShopFloorWizard caller)
        {
            if (App.ServiceManager.ConfigService.PDCUseDirectStateOption)
                myPDCBookingRow.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.InventoryTransactionCreatedInSAP;
            else
                myPDCBookingRow.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.NoInventoryTransacted;

            // A DataRow that already belongs to the table cannot be added again, so the row is
            // attached only while the table is still empty.
            if (myPDCBookingTable.Count == 0)
                myPDCBookingTable.AddPDCBookingRow(myPDCBookingRow);

            string vProductionOrderReceiptOfProductsNumber;
            string vGoodsIssueNumber;

            bool vSucceeded = App.BLLModulesManager.GetPDCBLLModule().PDCBookingCreateAndProcess(App.DBConnectionParams, myPDCBookingRow,
                    myPDCSerialBatchesTable, PDCMaterialQuantitiesTableWithoutZero, PDCProductQuantitiesTableWithoutZero,
                    out vProductionOrderReceiptOfProductsNumber, out vGoodsIssueNumber, new BxPPSBSMRP(App.DIApplication as BxPPSIDICore).FreeAllocationsForOperation);

            // Troubleshooting bookings free the operation's allocations, whether or not the create
            // call succeeded.
            if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.BookingIndependentTroubleshooting)
            {
                ProductionOrderOperationObjectRow vProductionOrderOperationDataRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, myPDCBookingRow.ProductionOrderOperationID);
                App.ServiceManager.OpenBxPPSBSMRP().FreeAllocationsForOperation(vProductionOrderOperationDataRow);
            }

            // Operation parameters are saved only after success and when the config enables them.
            // Each copy gets a fresh sequence number as its code and name and is linked to the new
            // booking's code and operation.
            if (vSucceeded && App.ServiceManager.ConfigService.UseOperationParamsForPDC)
            {
                if (myPDCBookingRow.OperationParameters != null)
                {
                    BxPPSDataSet.PDCOperationParametersDataTable vOperationParameters = BxPPSDataSet.Me.NewPDCOperationParametersDataTable();

                    foreach (BxPPSDataSet.PDCOperationParametersRow operationParamsRow in myPDCBookingRow.OperationParameters)
                    {
                        BxPPSDataSet.PDCOperationParametersRow newParam = vOperationParameters.NewPDCOperationParametersRow();
                        BxCoreUtility.CloneRowTyped<BxPPSDataSet.PDCOperationParametersRow>(operationParamsRow, newParam);

                        newParam.Code = newParam.Name = App.BLLModulesManager.GetSequenceService().GetNextNumber();
                        newParam.PDCBookingCode = myPDCBookingRow.Code;
                        newParam.ProductionOrderOperationID = myPDCBookingRow.ProductionOrderOperationID;

                        vOperationParameters.AddPDCOperationParametersRow(newParam);
                    }

                    App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().PDCOperationParametersCreateOrUpdate(App.DBConnectionParams, vOperationParameters);

                    // The temporary parameter table is emptied once the create-or-update call has
                    // returned.
                    vOperationParameters.Clear();
                }
            }

            if (vSucceeded)
                App.ShowGreenText(BxPPSLocalization.L.PDCBookingAdded);
            else
                App.ShowBlueText(BxPPSLocalization.L.PostingInventoryTransactionsFailure);

            // Starts a new booking for the same employee and returns to the login form.
            OnNewWizardOpened(true);

            caller.DisplayLoginForm();
        }

        /// <summary>
        /// Moves one step back based on myStatus and shows that screen; at login it does nothing.
        /// From the posting code step it goes to login for open jobs, otherwise to the allocation
        /// or work center screen according to the config. Later steps use the entered flags to skip
        /// screens that were never shown; for example, confirmation reached without products but
        /// with materials goes back to the materials screen.
        /// </summary>
        public void Back(Frm_PDCSimpleShopFloorWizard caller)
        {
            switch (myStatus)
            {
                case STATUS_ASKLOGIN:
                    break;

                case STATUS_ASKWORKCENTERALLOCATION:
                    myStatus = STATUS_ASKLOGIN;

                    caller.DisplayLoginForm();
                    break;

                case STATUS_ASKWORKCENTER:
                    myStatus = STATUS_ASKLOGIN;

                    caller.DisplayLoginForm();
                    break;

                case STATUS_ASKPOSTINGCODE:
                    if (myIsOpenJobSelected)
                    {
                        myStatus = STATUS_ASKLOGIN;

                        caller.DisplayLoginForm();
                    }
                    else
                    {
                        if (!App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                        {
                            myStatus = STATUS_ASKWORKCENTERALLOCATION;

                            caller.DisplayAllocationForm();
                        }
                        else
                        {
                            myStatus = STATUS_ASKWORKCENTER;

                            caller.DisplayWorkCenterForm();
                        }
                    }

                    break;

                case STATUS_ASKOPERATIONQUANTITIES:
                    myStatus = STATUS_ASKPOSTINGCODE;

                    caller.DisplayPostingCodeForm();
                    break;

                case STATUS_ASKUSEDMATERIALQUANTITIES:
                    myStatus = STATUS_ASKOPERATIONQUANTITIES;

                    caller.DisplayOperationQuantitiesForm(myAreVisibleDurationAndQuantity);
                    break;

                case STATUS_ASKPRODUCTQUANTITIES:
                    if (myIsUsedMaterialQuantitiesEntered)
                    {
                        myStatus = STATUS_ASKUSEDMATERIALQUANTITIES;

                        // Passes null instead of querying the materials again; the form is shown
                        // without a new list.
                        caller.DisplayIssuedMaterialsForm(null);
                    }
                    else
                    {
                        myStatus = STATUS_ASKOPERATIONQUANTITIES;

                        caller.DisplayOperationQuantitiesForm(myAreVisibleDurationAndQuantity);
                    }

                    break;

                case STATUS_ASKTRANSACTIONCONFIRMATION:
                    if (myIsProductQuantitiesEntered)
                    {
                        myStatus = STATUS_ASKPRODUCTQUANTITIES;

                        caller.DisplayReceivedProductsForm();
                    }
                    else if (myIsUsedMaterialQuantitiesEntered)
                    {
                        myStatus = STATUS_ASKUSEDMATERIALQUANTITIES;

                        caller.DisplayIssuedMaterialsForm(null);
                    }
                    else
                    {
                        myStatus = STATUS_ASKOPERATIONQUANTITIES;

                        caller.DisplayOperationQuantitiesForm(myAreVisibleDurationAndQuantity);
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds the confirmation text by joining localized format strings in order: employee,
        /// allocation, posting code, the trouble code for Rep, then quantities and durations only
        /// if they were visible, then the posting date and time, then the material and product
        /// details. Durations are shown in the operation's time unit.
        /// </summary>
        public string GetPDCBookingSummary()
        {
            string vSummary = "";
            vSummary += BxPPSLocalization.L.EmployeeIDFormat(myPDCBookingRow.EmployeeID);
            vSummary += BxPPSLocalization.L.WorkCenterAllocationIDFormat(myPDCBookingRow.AllocationCode);
            vSummary += BxPPSLocalization.L.PostingCode0Format(myPDCBookingRow.PostingCode.ToString());
            if (myPDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.Rep)
                vSummary += BxPPSLocalization.L.TroubleCodeFormat(myPDCBookingRow.ReasonCode);
            if (myAreVisibleDurationAndQuantity)
            {
                vSummary += BxPPSLocalization.L.GoodQuantityFormat(myPDCBookingRow.CompletedQuantity);
                vSummary += BxPPSLocalization.L.ScrapQuantityFormat(myPDCBookingRow.RejectedQuantity);
                vSummary += BxPPSLocalization.L.MachineDuration0Format(myPDCBookingRow.ConvertedMachineDurationTrans, myPDCBookingRow.TimeUoMTrans);
                vSummary += BxPPSLocalization.L.PersonDuration0Format(myPDCBookingRow.ConvertedPersonDurationTrans, myPDCBookingRow.TimeUoMTrans);
            }
            vSummary += BxPPSLocalization.L.PostingDateFormat(App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(myPDCBookingRow.PostingDate, myPDCBookingRow.PostingTime));

            vSummary += GetPDCBookingMaterialAndProductQuantities();

            return vSummary;
        }

        /// <summary>
        /// Adds a section only when its table has rows. It reads the stored tables, so
        /// zero-quantity material and product rows appear here even though InsertBooking filters
        /// them out. Products show only their completed quantity, and each serial/batch row is
        /// labeled as used or issued by IsForMaterial.
        /// </summary>
        public string GetPDCBookingMaterialAndProductQuantities()
        {
            string vSummary = "";

            if (myPDCMaterialQuantitiesTable.Rows.Count > 0)
            {
                vSummary += BxPPSLocalization.L.UsedMaterials;

                foreach (BxPPSDataSet.PDCMaterialQuantitiesRow dataRow in myPDCMaterialQuantitiesTable)
                {
                    vSummary += BxPPSLocalization.L.MaterialUsedQuantityFormat(dataRow.MaterialCode, dataRow.UsedQuantity);
                }
            }

            if (myPDCProductQuantitiesTable.Rows.Count > 0)
            {
                vSummary += BxPPSLocalization.L.IssuedProducts;

                foreach (BxPPSDataSet.PDCProductQuantitiesRow dataRow in myPDCProductQuantitiesTable)
                {
                    vSummary += BxPPSLocalization.L.ProductIssuedQuantityFormat(dataRow.ProductCode, dataRow.CompletedQuantity);
                }
            }

            if (myPDCSerialBatchesTable.Rows.Count > 0)
            {
                vSummary += BxPPSLocalization.L.SerialBatchNumbers;

                foreach (BxPPSDataSet.PDCSerialBatchRow dataRow in myPDCSerialBatchesTable)
                    if (dataRow.IsForMaterial)
                        vSummary += BxPPSLocalization.L.UsedItemSerialBatchQuantityFormat(dataRow.ItemCode, dataRow.SerialBatchNo, dataRow.Quantity);
                    else
                        vSummary += BxPPSLocalization.L.IssuedItemSerialBatchQuantityFormat(dataRow.ItemCode, dataRow.SerialBatchNo, dataRow.Quantity);
            }

            return vSummary;
        }
    }
}
