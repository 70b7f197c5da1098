/*
 * Defines the contract between the simple shop-floor PDC booking wizard and the object that holds
 * its booking state, plus an And/Or link enum for item properties. The wizard calls the On*
 * methods and passes itself as caller as the user logs in, picks a job or work-center allocation
 * and a posting code, and enters operation, material and product quantities. InsertBooking and
 * ClearBooking act on the booking being built. The Is* properties report state for each of these
 * stages, and the row and table properties expose the booking data gathered so far.
 */
using System;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxLibCore;


namespace ValmeTor.BxPPSForms
{
    public enum ItemPropertiesLinkEnum 
    { 
        And, 
        Or 
    }
    public interface Wiz_PDCSimpleShopFloorFoldersTerminalInterface
    {
        string EmpPinCode { get; }
        string EmpPicture { get; }
        BxPPSDataSet.PDCBookingRow PDCBookingRow { get; }
        BxPPSDataSet.PDCMaterialQuantitiesDataTable PDCMaterialQuantitiesTable { get; }
        BxPPSDataSet.PDCProductQuantitiesDataTable PDCProductQuantitiesTable { get; }
        /// <summary>
        /// Kept apart from PDCBookingRow, so both the current and the last booking row are
        /// available.
        /// </summary>
        BxPPSDataSet.PDCBookingRow LastPDCBookingRow { get; }
        BxPPSDataSet.PDCSerialBatchDataTable PDCSerialBatches { get; }
        BxPPSDataSet.ResourceAllocationRow Allocation { get; }
        BxPPSDataObjectSet.ProductionOrders_LinesObjectRow ProductionOrdersLineForOperation { get; }
        BxPPSDataObjectSet.ProductionOrderOperationObjectRow ProductionOrderOperation { get; }
        void OnUserLoggedIn(Frm_PDCSimpleShopFloorWizard caller, int empID, string empName, string empPinCode, string empPicture);
        void OnUserLoggedOut(Frm_PDCSimpleShopFloorWizard caller);
        void OnRequestAllocationForm(Frm_PDCSimpleShopFloorWizard caller);
        void OnRequestWorkCenterForm(Frm_PDCSimpleShopFloorWizard caller);
        /// <summary>
        /// One of two overloads: here the job is given by an allocation code alone.
        /// </summary>
        void OnOpenJobSelected(Frm_PDCSimpleShopFloorWizard caller, string allocationCode);
        /// <summary>
        /// Here the job is given by document entry, line number and work center instead.
        /// </summary>
        void OnOpenJobSelected(Frm_PDCSimpleShopFloorWizard caller, int docEntry, int lineNum, string workCenter);
        void OnWorkCenterAllocationSelected(Frm_PDCSimpleShopFloorWizard caller, string allocationCode, int docEntry, int lineNum, string workCenter);
        void Back(Frm_PDCSimpleShopFloorWizard caller);
        void OnPostingCodeSelected(Frm_PDCSimpleShopFloorWizard caller, int postingCode, string problemCode);
        /// <summary>
        /// Good and scrap quantities, machine and person durations and posting date and time arrive
        /// in one call, together with two flags.
        /// </summary>
        void OnOperationQuantitiesEntered(Frm_PDCSimpleShopFloorWizard caller, bool areVisibleDurationAndQuantity, decimal goodQuantity, decimal scrapQuantity, decimal machineDuration, 
            decimal personDuration, DateTime postingDate, BxTime postingTime, bool mustDeleteProducts);
        /// <summary>
        /// The same flag is also passed into OnOperationQuantitiesEntered.
        /// </summary>
        bool AreVisibleDurationAndQuantity { get; }
        void InsertBooking(Frm_PDCSimpleShopFloorWizard caller);
        void ClearBooking(Frm_PDCSimpleShopFloorWizard caller);
        void OnUsedMaterialQuantitiesEntered(Frm_PDCSimpleShopFloorWizard caller);
        void OnProductQuantitiesEntered(Frm_PDCSimpleShopFloorWizard caller);
        string GetPDCBookingSummary();
        string GetPDCBookingMaterialAndProductQuantities();
        bool IsUserLoggedIn { get; }
        bool IsOpenJobSelected { get; }
        bool IsWorkCenterAllocationSelected { get; }
        bool IsPostingCodeSelected { get; }
        bool IsOperationQuantitiesEntered { get; }
        bool IsUsedMaterialQuantitiesEntered { get; }
        bool IsProductQuantitiesEntered { get; }
    }
}
