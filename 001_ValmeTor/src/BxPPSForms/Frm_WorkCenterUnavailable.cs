/*
 * Shows a small form for entering or editing a period during which a manufacturing resource is
 * unavailable, and saves it as a resource allocation row. The constructor packs the parent form,
 * allocation code, resource code and resource type into an array; PreInitialize unpacks it, and
 * AfterLoadCompleted uses those values to open the form in Add mode or load an existing
 * allocation. The resource type combo drives the rest: it decides whether the resource field is
 * editable, whether it is cleared, and whether Amount is locked at 1. Pressing OK validates the
 * fields and checks for an overlapping unavailability. It then either writes the row at once or
 * opens a conflicts form, whose answer comes back through OnConflictsConfirmationFormClosed.
 */
using System;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    using PPSDataSet = BxPPSDataSets.BxPPSDataSet;

    public class Frm_WorkCenterUnavailable : BxPPSFormDANavigable, BxIChooseFromListClient
    {
        /// <summary>
        /// Form type code passed to the base constructor.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSUna2";
        /// <summary>
        /// Item UID checked in ItemEvent_ItemPressed; after that item is pressed, the conflicts
        /// form opens with no proposed allocation.
        /// </summary>
        public const string UID_ReportConfilcts = "Una2ReCo";
        /// <summary>
        /// UID given to the resource type combo in InitializeComponent; ItemEvent_ComboSelect
        /// compares against it to react only to that combo.
        /// </summary>
        public const string UID_RESTYPE = "BxResTy";
        
        /// <summary>
        /// Controls created in InitializeComponent; each is read back through its user data source
        /// when validating and saving.
        /// </summary>
        private BxLabeledItem myResourceType;
        private BxPPSResourceFKFieldSet myResource;
        private BxPPSReasonCodeFKFieldSet myReasonCodeX;
        private BxLabeledItem myAmount;
        private BxLabeledItem myDateFrom;
        private BxLabeledItem myTimeFrom;
        private BxLabeledItem myDateTo;
        private BxLabeledItem myTimeTo;

        /// <summary>
        /// Parent form, taken from the constructor's parameter array; after a save it is refreshed
        /// if it is a Frm_WCUnavailabilityManagement.
        /// </summary>
        private BxFormUI myParentForm;
        /// <summary>
        /// Allocation code from the constructor; null means the form opens in Add mode instead of
        /// loading a row.
        /// </summary>
        protected string myAllocationCodeToLoad;
        /// <summary>
        /// Resource code from the constructor; when it is non-empty in Add mode, the resource field
        /// is pre-filled and locked.
        /// </summary>
        protected string myResourceCodeToLoad;
        protected PPSDataSet.VVOperationResourceTypeEnum myResourceTypeToLoad;
        /// <summary>
        /// Last resource type seen by the combo, so a new selection clears the resource field only
        /// when the type really changes.
        /// </summary>
        protected PPSDataSet.VVOperationResourceTypeEnum myPreviousResourceType =
            PPSDataSet.VVOperationResourceTypeEnum.NotSet;

        /// <summary>
        /// The title depends on the multi-dimension allocation setting; the parameter array order
        /// must match the casts in PreInitialize.
        /// </summary>
        public Frm_WorkCenterUnavailable(ValmeTor app, BxFormUI parentForm, string allocationCode, string resourceCode, PPSDataSet.VVOperationResourceTypeEnum resourceType)
            : base(app, FORM_TYPE_CODE,
                    app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ?
                            BxPPSLocalization.L.ResourceUnavailability : 
                            BxPPSLocalization.L.WorkCenterUnavailability,
                    500, 140, 2, null, new object[] { parentForm, allocationCode, resourceCode, resourceType })
        {
            // myParentForm is filled only from the parameter array; when it is null, no parent
            // form is disabled.
            if (myParentForm != null)
                myParentForm.DisableForServerForm(this);
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            // Element order is parent form, allocation code, resource code, resource type, as
            // packed by the constructor; a different order would fail the casts.
            object[] paramss = (object[])instanceParam;
            myParentForm = (BxFormUI)paramss[0];
            myAllocationCodeToLoad = (string)paramss[1];
            myResourceCodeToLoad = (string)paramss[2];
            myResourceTypeToLoad = (PPSDataSet.VVOperationResourceTypeEnum)paramss[3];
        }
        
        protected PPSDataSet.ResourceAllocationRow CurrentDataRow
        {
            // The base keeps the row untyped; this cast assumes only ResourceAllocationRow
            // instances are stored there.
            get { return (PPSDataSet.ResourceAllocationRow)myCurrentDataRow; }
            set { myCurrentDataRow = value; }
        }

        protected override object CurrentDataRowPKValue
        {
            // The allocation's Code is the primary key used for navigation; with no current row
            // there is nothing to navigate from.
            get { return CurrentDataRow == null ? null : CurrentDataRow.Code; }
        }

        protected override System.Data.DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
        {
            // Navigation is two steps: the BLL module first resolves the target allocation code
            // and sets resultType, and the row is then fetched by that code.
            string resAllocationCode = 
                    App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().
                        ResourceAllocationNavigate(App.DBConnectionParams, type, pkValue, out resultType);
            return App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, resAllocationCode);
        }

        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_AddMode(eventData, bubbleEvent);
        }

        protected override string UIDToFocusInAddOrFindMode
        {
            get
            {
                // Focus goes to the first enabled of resource type, resource and reason code. With
                // multi-dimension allocation off the type combo is disabled, so focus lands on the
                // resource.
                if (myResourceType.DataEntryItem.Enabled)
                    return myResourceType.DataEntryItemUniqueID ;
                else if (myResource.DataEntryItem.Enabled)
                    return myResource.DataEntryItemUniqueID;
                else
                    return myReasonCodeX.DataEntryItemUniqueID; ;
            }
        }

        protected override string UIDToFocusInOkMode
        {
            get
            {
                // Same order as in Add and Find mode, so the cursor starts on the first field the
                // user can still change.
                if (myResourceType.DataEntryItem.Enabled)
                    return myResourceType.DataEntryItemUniqueID;
                else if (myResource.DataEntryItem.Enabled)
                    return myResource.DataEntryItemUniqueID;
                else
                    return myReasonCodeX.DataEntryItemUniqueID; ;
            }
        }

        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Setting the bubble value to false stops the Find mode menu action, so this form
            // never enters Find mode.
            bubbleEvent.Value = false;
        }

        protected override void OnDuplicate()
        {
            base.OnDuplicate();
            // The copied row gets a code and name from SetCodeAndName. It is then shown, and the
            // form switches to Add so that OK inserts it as a new allocation.
            BxCoreUtility.SetCodeAndName(CurrentDataRow, 1, true);
            LoadDataForDataRow(CurrentDataRow);
            FormMode = BxFormMode.Add;        
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            
            // Show the type passed to the constructor; SetFieldsEnabledIfNeeded below may still
            // override it.
            myResourceType.ValueAsInt = PPSDataSet.VVOperationResourceType.ToInt(myResourceTypeToLoad);
            // Matching the previous type to the shown type keeps a first selection of the same
            // type from clearing the resource field.
            myPreviousResourceType = myResourceTypeToLoad;
            // With multi-dimension allocation off, this forces the combo to WorkCenter and locks
            // it, overriding the value set just above.
            SetFieldsEnabledIfNeeded();
            // Also moves the reason code and resource rows up when the type and amount fields are
            // hidden.
            SetResourceTypeVisible(App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);

            if (myAllocationCodeToLoad == null)
            {
                FormMode = BxFormMode.Add;

                // A resource code given for a new allocation is looked up with the requested type.
                // If found, it is shown and locked; if not found, the field stays empty and
                // editable.
                if (!BxCoreUtility.IsEmpty(myResourceCodeToLoad))
                {
                    PPSDataSet.IResourceRow resourceRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceGetByCode(App.DBConnectionParams, myResourceCodeToLoad, myResourceTypeToLoad);
                    if (resourceRow != null)
                    {
                        myResource.SetValues(resourceRow.Code, resourceRow.Name);
                        myResource.DataEntryItem.Enabled = false;
                    }
                }
            }
            else
            {
                // Loading may itself fall back to Add mode when no allocation has that code.
                LoadDataForAllocation(myAllocationCodeToLoad);
            }

            // Uses the type now shown, which may come from the loaded allocation rather than the
            // constructor.
            SetAmountFieldEditableIfNeeded(GetResourceType());

            if (GetResourceType() == PPSDataSet.VVOperationResourceTypeEnum.NotSet)
            {
                // With no type chosen, a resource code cannot be looked up, so the field is locked
                // until a type is selected.
                myResource.DataEntryItem.Enabled = false;
            }
        }

        protected void EmptyResourceField()
        {
            // Clears both code and name so no stale name stays beside an empty code.
            myResource.SetValues("", "");
        }

        /// <summary>
        /// Hides or shows the type combo and Amount. When hiding, each row below moves up one slot
        /// to close the gap.
        /// </summary>
        protected void SetResourceTypeVisible(bool visible)
        {
            myResourceType.Visible = visible;
            myAmount.Visible = visible;

            if (!visible)
            {
                SAPbouiCOM.Item currItem = myReasonCodeX.DataEntryItem;
                SAPbouiCOM.Item currRightItem = myReasonCodeX.RightDataEntryItem;
                SAPbouiCOM.Item currButtonItem = myReasonCodeX.ChooseFromListButton;

                // The reason code row takes the resource row's Top before the resource row itself
                // is moved, so this order matters.
                myReasonCodeX.LabelItem.Top = currButtonItem.Top = currRightItem.Top = currItem.Top = myResource.Top;
                // The linked button sits 2 units below the top of its data entry item, keeping the
                // same offset after the move.
                myReasonCodeX.LinkedButtonItem.Top = myReasonCodeX.DataEntryItem.Top + 2;

                currItem = myResource.DataEntryItem;
                currRightItem = myResource.RightDataEntryItem;
                currButtonItem = myResource.ChooseFromListButton;

                // The resource row moves into the now hidden type combo's slot.
                myResource.LabelItem.Top = currButtonItem.Top = currRightItem.Top = currItem.Top = myResourceType.Top;
                myResource.LinkedButtonItem.Top = myResource.DataEntryItem.Top + 2;
            }
        }

        protected void SetFieldsEnabledIfNeeded()
        {
            // With the option on, the user picks the type; with it off, every unavailability is
            // for a work center.
            if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
            {
                myResourceType.Enable = true;
            }
            else
            {
                myResourceType.ValueAsInt = PPSDataSet.VVOperationResourceType.ToInt(PPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
                myResourceType.Enable = false;
                myResource.DataEntryItem.Enabled = true;
            }
        }

        /// <summary>
        /// Sets Amount's value and editability from the resource type. Other types can be handled
        /// by overriding this virtual method.
        /// </summary>
        protected virtual void SetAmountFieldEditableIfNeeded(PPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            switch (resourceType)
            {
                case PPSDataSet.VVOperationResourceTypeEnum.NotSet:
                case PPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
                    // A work center, or no type yet, always counts as a full unit, so Amount is
                    // fixed at 1.00 and cannot be edited.
                    myAmount.ValueAsDecimal = (decimal)1.00;
                    myAmount.DataEntryItem.Enabled = false;
                    myAmount.Enable = false;
                    break;
                case PPSDataSet.VVOperationResourceTypeEnum.Employee:
                case PPSDataSet.VVOperationResourceTypeEnum.ToolGroup:
                case PPSDataSet.VVOperationResourceTypeEnum.WorkStation:
                    myAmount.DataEntryItem.Enabled = true;
                    myAmount.Enable = true;
                    break;
                default:
            	    // Any enum value not listed above throws, so a new resource type must be added
            	    // here.
            	    throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(resourceType.ToString()));
            }
        }

        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Reacts only after the selection is applied, so the combo already holds the new value
            // when it is read.
            if(!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_RESTYPE)
                {
                    PPSDataSet.VVOperationResourceTypeEnum currResType = PPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
                    if (currResType == PPSDataSet.VVOperationResourceTypeEnum.NotSet)
                    {
                        // With NotSet, a resource code cannot belong to any type, so the field is
                        // cleared and locked.
                        EmptyResourceField();
                        myResource.DataEntryItem.Enabled = false;
                    }
                    else
                    {
                        // Example: going from WorkCenter to Employee clears the resource, while
                        // choosing Employee again keeps it. The code entered belongs to one type's
                        // list only.
                        if (myPreviousResourceType != currResType)
                        {
                            EmptyResourceField();
                            myPreviousResourceType = currResType;
                        }
                        myResource.DataEntryItem.Enabled = true;
                    }

                    SetAmountFieldEditableIfNeeded(currResType);
                }
            }

            // The base handler runs for every combo, whatever this method did above.
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);
        }

        private PPSDataSet.VVOperationResourceTypeEnum GetResourceType()
        {
            // The combo stores an int, which is converted to the resource type enum on every read.
            return PPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
        }

        /// <summary>
        /// Builds three item boxes: the first holds resource type, resource, reason code and
        /// amount; the second holds the start date and time; the third holds the end date and time.
        /// The resource field set receives the type combo and binds to the work center code and
        /// name columns. OK and Cancel are added before base.InitializeComponent runs last.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox itBox = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));

            myResourceType = itBox.AddLabeledComboBox(BxPPSLocalization.L.ResourceType, UID_RESTYPE, 0, PPSDataSet.VVOperationResourceType.Me);

            myResource = AddResourceFKFieldSet(itBox, myResourceType,
                            BxCoreUtility.GetNormalizedColumnName(PPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn),
                            BxCoreUtility.GetNormalizedColumnName(PPSDataSet.Me.ResourceAllocation.WorkCenterNameTransColumn),
                            BxPPSLocalization.L.Resource, true, true);

            myReasonCodeX = AddReasonCodeFKFieldSet(itBox,
                                        BxCoreUtility.GetNormalizedColumnName(PPSDataSet.Me.ResourceAllocation.ReasonCodeColumn),
                                        BxCoreUtility.GetNormalizedColumnName(PPSDataSet.Me.ResourceAllocation.ReasonNameTransColumn),
                                        (string)BxResourceManagerSet.Me.GetDataColumnCaption(PPSDataSet.Me.ResourceAllocation.ReasonCodeColumn, false), true, true);

            myAmount = itBox.AddLabeledItemForDataTableColumn(PPSDataSet.Me.ResourceAllocation.AmountColumn, 0);

            itBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

            myDateFrom = itBox.AddLabeledItemForDataTableColumn(PPSDataSet.Me.ResourceAllocation.DateFromColumn, 64);
            myTimeFrom = itBox.AddLabeledItemForDataTableColumn(PPSDataSet.Me.ResourceAllocation.TimeFromColumn, 0);

            itBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
            myDateTo = itBox.AddLabeledItemForDataTableColumn(PPSDataSet.Me.ResourceAllocation.DateToColumn, 64);
            myTimeTo = itBox.AddLabeledItemForDataTableColumn(PPSDataSet.Me.ResourceAllocation.TimeToColumn, 0);

           
            base.AddOKButton();
            base.AddCancelButton();

            base.InitializeComponent();
        }

        protected override void LoadDataForDataRow(System.Data.DataRow row)
        {
            // The base runs first; this method then fills every field from the typed row.
            base.LoadDataForDataRow(row);
            PPSDataSet.ResourceAllocationRow allocationRow = (PPSDataSet.ResourceAllocationRow)row;

            // The form stays frozen while all fields are filled and is released by UnFreeze below.
            Freeze();
            
            // The form mode is saved here and restored at the end, so filling the fields does not
            // leave the form in a different mode.
            BxFormMode previousFormMode = FormMode;
            

            myResourceType.ValueAsInt = PPSDataSet.VVOperationResourceType.ToInt(allocationRow.ResourceType); 
            
            // The resource name is looked up by code and type. If no resource is found, the field
            // keeps whatever it held before.
            PPSDataSet.IResourceRow resourceRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().
                                                  ResourceGetByCode(App.DBConnectionParams, allocationRow.ResourceCodeTrans, allocationRow.ResourceType);
            if (resourceRow!=null)
                myResource.SetValues(resourceRow.Code, resourceRow.Name);

            // The same applies to the reason code: it is shown only when the lookup returns a row.
            PPSDataSet.ReasonCodesRow allocTypeRow = App.BLLModulesManager.GetBLLModule().ReasonCodeGetByCode(App.DBConnectionParams, allocationRow.ReasonCode);
            if (allocTypeRow!=null)
                myReasonCodeX.SetValues(allocTypeRow.Code,allocTypeRow.Name);

            myAmount.ValueAsDecimal = allocationRow.Amount;
            SetUDSDateTimeValue(myDateFrom, allocationRow.DateFrom);
            SetUDSDateTimeValue(myDateFrom, allocationRow.DateFrom);
            // Times go into string user data sources in their SBO display format, while dates go
            // in as DateTime values.
            SetUDSStringValue(myTimeFrom, allocationRow.TimeFrom.SBODisplayFormat);
            SetUDSDateTimeValue(myDateTo, allocationRow.DateTo);
            SetUDSStringValue(myTimeTo, allocationRow.TimeTo.SBODisplayFormat);

            FormMode = previousFormMode;
            UnFreeze();
            // The row is remembered only after the fields are filled; saving in Update mode edits
            // this same row.
            myCurrentDataRow = row;
        }

        protected void LoadDataForAllocation(string allocationCode)
        {
            // Loads by code. A missing allocation leaves the form ready for a new entry with no
            // current row, so CurrentDataRowPKValue becomes null.
            PPSDataSet.ResourceAllocationRow allocationRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, allocationCode);
            
            if (allocationRow!=null)
            {
                LoadDataForDataRow(allocationRow);
                FormMode = BxFormMode.Ok;
            }
            else
            {
                FormMode = BxFormMode.Add;
                CurrentDataRow = null;
            }
            
        }

        /// <summary>
        /// Checks the fields in a fixed order and shows only the first failure. It returns false
        /// then, and true only when every check passes.
        /// </summary>
        private bool ValidateFields(bool isForAdd)
        {
            if (GetResourceType() == PPSDataSet.VVOperationResourceTypeEnum.NotSet)
            {
                App.ShowErrorText(BxPPSLocalization.L.ResourceTypeIsMandatory);
                return false;
            }
            else if (BxUIComponentBase.IsEmpty(GetUDSStringValue(myResource)))
            {
                App.ShowErrorText(BxPPSLocalization.L.ResourceCodeIsAMandatoryField);        
                return false;
            }
            else if (BxUIComponentBase.IsEmpty(GetUDSStringValue(myReasonCodeX)))
            {
                App.ShowErrorText(BxPPSLocalization.L.ReasonCodeIsMandatoryField);        
                return false;
            }
            else if (BxUIComponentBase.IsEmpty(GetUDSStringValue(myDateFrom)))
            {
                App.ShowErrorText(BxPPSLocalization.L.DateFromIsMandatoryField);        
                return false;
            }
            else if (BxUIComponentBase.IsEmpty(GetUDSStringValue(myDateTo)))
            {
                App.ShowErrorText(BxPPSLocalization.L.DateToIsMandatoryField);        
                return false;
            }
            else if (BxUIComponentBase.IsEmpty(GetUDSStringValue(myTimeFrom)))
            {
                App.ShowErrorText(BxPPSLocalization.L.TimeFromIsMandatoryField);        
                return false;
            }
            else if (BxUIComponentBase.IsEmpty(GetUDSStringValue(myTimeTo)))
            {
                App.ShowErrorText(BxPPSLocalization.L.TimeToIsMandatoryField);        
                return false;
            }
            else if (BxCoreUtility.JoinDateTimeComposite(GetUDSDateTimeValue(myDateTo), new BxTime(GetUDSStringValue(myTimeTo)))
                  <= BxCoreUtility.JoinDateTimeComposite(GetUDSDateTimeValue(myDateFrom), new BxTime(GetUDSStringValue(myTimeFrom)) ))
            {
                App.ShowErrorText(BxPPSLocalization.L.InvalidFromToDateTimes);        
                return false;    
            }
            else
            {
                // An existing allocation cannot change its resource type. This reads
                // CurrentDataRow, which is set whenever the form is in Update mode after loading a
                // row.
                if (!isForAdd)
                {
                    PPSDataSet.VVOperationResourceTypeEnum newResType = GetResourceType();
                    if (CurrentDataRow.ResourceType != newResType)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.CannotChangeResourceType);
                        return false;
                    }
                }
                return true;
            }
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            // Time checks run only before the value is accepted and only for the two time fields,
            // so the event can still be cancelled.
            if ((eventData.ItemUID == myTimeFrom.DataEntryItem.UniqueID || eventData.ItemUID == myTimeTo.DataEntryItem.UniqueID) && eventData.BeforeAction)
            {
                SAPbouiCOM.UserDataSource uds = FindUserDataSource(eventData.ItemUID);
                // An empty time is left to ValidateFields, which reports it as mandatory when OK
                // is pressed.
                if (!BxUIComponentBase.IsEmpty(uds.ValueEx))
                    base.ValidateTimeField(eventData.ItemUID, bubbleEvent);
            }
        }

        /// <summary>
        /// Writes a new unavailability through the capacity segment manager; subclasses may
        /// override how it is stored.
        /// </summary>
        protected virtual void DoAddAllocation(PPSDataSet.ResourceAllocationRow allocationRow)
        {
            BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerBase.DoAddUnavailability(App, allocationRow);
        }

        /// <summary>
        /// Receives both the edited row and a snapshot of its earlier values.
        /// </summary>
        protected virtual void DoUpdateAllocation(PPSDataSet.ResourceAllocationRow allocationRow, PPSDataSet.ResourceAllocationRow oldRow)
        {
            BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerBase.DoUpdateUnavailability(App, allocationRow, oldRow);
        }

        /// <summary>
        /// Called when the conflicts form closes, carrying the row proposed by
        /// ItemEvent_ItemPressed.
        /// </summary>
        public virtual void OnConflictsConfirmationFormClosed(Frm_ResourceAllocationConflicts.UnavailabilityConfirmationStatus confirmationStatus)
        {
            if (confirmationStatus.IsConfirmed)
            {
                // For an update, the proposed row is the form's CurrentDataRow and the old
                // allocation is the snapshot taken before editing.
                if (confirmationStatus.IsForUpdate)
                    DoUpdateAllocation(confirmationStatus.ProposedAllocation, confirmationStatus.OldAllocation);    
                else
                {
                    DoAddAllocation(confirmationStatus.ProposedAllocation);
                    EmptyAllBxPPSUserDataSources();
                    App.ShowGreenText(BxPPSLocalization.L.AllocationRowSuccessfullyCreated);
                }


                OnAfterUnavailabilityAllocationAddedOrUpdated();
                // After a confirmed save the form goes back to Add, ready for the next entry.
                FormMode = BxFormMode.Add;
            }
            else if (confirmationStatus.IsForUpdate)
            {
                // When an edit is rejected, the snapshot is copied back into the proposed row,
                // undoing the unsaved changes held in memory.
                BxCoreUtility.CloneRowTyped(confirmationStatus.OldAllocation, confirmationStatus.ProposedAllocation);
            }
        }

        /// <summary>
        /// Runs after every successful add or update: it refreshes the list in the parent form and,
        /// in Add mode, clears the inputs and confirms success.
        /// </summary>
        protected virtual void OnAfterUnavailabilityAllocationAddedOrUpdated()
        {
            if (myParentForm != null)
            {
                // Only that parent type has a RefreshData to call; any other parent is left alone.
                if (myParentForm is Frm_WCUnavailabilityManagement)
                    (myParentForm as Frm_WCUnavailabilityManagement).RefreshData(false);
            }  
            
            if (FormMode ==  BxFormMode.Add)
            {
                EmptyAllBxPPSUserDataSources();
                App.ShowGreenText(BxPPSLocalization.L.AllocationRowSuccessfullyCreated);
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                // Saving happens before the OK action, so returning false in the bubble value can
                // stop the base handling on error or while awaiting confirmation.
                if (eventData.ItemUID == OKButtonID)
                {
                    if (FormMode == BxFormMode.Add || FormMode == BxFormMode.Update)
                    {    
                        try
                        {
                            // The flag stays set during validation and saving, and the finally
                            // block clears it even when BxUserException is thrown.
                            myUpdatingInProgress = true;
                        
                            // PressTab runs before any field is read for validation or saving.
                            PressTab();
                        
                            if (ValidateFields(FormMode == BxFormMode.Add))
                            {
                                bool done = false;

                                if (FormMode == BxFormMode.Add)
                                {
                                    // The new row comes from a fresh data table and is filled only
                                    // from the form fields.
                                    PPSDataSet.ResourceAllocationRow newRow = PPSDataSet.Me.NewResourceAllocationDataTable().NewResourceAllocationRow();

                                    newRow.Amount = myAmount.ValueAsDecimal;
                                    newRow.DateFrom = GetUDSDateTimeValue(myDateFrom);
                                    newRow.DateTo = GetUDSDateTimeValue(myDateTo);
                                    newRow.TimeFrom = new BxTime(GetUDSStringValue(myTimeFrom));
                                    newRow.TimeTo = new BxTime(GetUDSStringValue(myTimeTo));
                                    // Duration is the gap between end and start in seconds.
                                    // Example: 08:00 to 10:30 on the same day gives 9000.
                                    newRow.Duration = (decimal)(BxCoreUtility.JoinDateTimeComposite(newRow.DateTo, newRow.TimeTo) - BxCoreUtility.JoinDateTimeComposite(newRow.DateFrom, newRow.TimeFrom)).TotalSeconds;

                                    newRow.ReasonCode = GetUDSStringValue(myReasonCodeX);
                                    newRow.ResourceType = GetResourceType();
                                    newRow.ResourceCodeTrans = GetUDSStringValue(myResource);
                                    // Code and name are assigned here, before the checks below
                                    // read the row.
                                    BxCoreUtility.SetCodeAndName(newRow, 1, true);                            
                                    newRow.IsHeader = false;
                                    // A manual, non-header unavailability marked Occupied and with
                                    // no next code.
                                    newRow.IsManual = true;
                                    newRow.NextCode = null;
                                    newRow.OperationState = PPSDataSet.VVOperationResourceStateEnum.Occupied;
                                    newRow.AllocationType = PPSDataSet.VVAllocationTypeEnum.IsUnavailability;

                                    // Looks for an existing unavailability on this resource and
                                    // type in the same range. Null is passed because a new row has
                                    // no code to exclude.
                                    PPSDataSet.ResourceAllocationDataTable checkUABResoure = App.BLLModulesManager.GetMasterDataBLLModule().
                                                                                                    ResourceAllocationQueryExistingUnavabilityInTimeRangeandResource(App.DBConnectionParams,
                                                                                                                                                    newRow.ResourceCodeTrans,
                                                                                                                                                    newRow.ResourceType,
                                                                                                                                                    newRow.DateFrom,
                                                                                                                                                    newRow.TimeFrom,
                                                                                                                                                    newRow.DateTo,
                                                                                                                                                    newRow.TimeTo,
                                                                                                                                                    null);

                                    

                                    if (checkUABResoure.Count > 0)
                                    {
                                        // Throwing aborts the save; the finally block still clears
                                        // the updating flag.
                                        throw new BxUserException(BxPPSLocalization.L.UnavailabilityExists);
                                    }

                                    // Finds other allocations that clash with the proposed one.
                                    PPSDataSet.ResourceAllocationDataTable conflictingAllocations = App.BLLModulesManager.GetBLLModule().
                                        ResourceAllocationQueryAllocationConflictForProposedAllocation(App.DBConnectionParams, newRow, false);

                                    if (conflictingAllocations.Count > 0)
                                    {
                                        // With conflicts, nothing is saved yet. The user decides
                                        // in the conflicts form, and the answer returns through
                                        // OnConflictsConfirmationFormClosed.
                                        Frm_ResourceAllocationConflicts.UnavailabilityConfirmationStatus confirmationStatus = 
                                            new Frm_ResourceAllocationConflicts.UnavailabilityConfirmationStatus(newRow, null, conflictingAllocations, false);
                                        App.ServiceManager.UIFactory.NewFrm_ResourceAllocationConflicts(this, confirmationStatus);
                                    }
                                    else
                                    {
                                        // No conflicts, so the row is written directly and done
                                        // marks the save as finished.
                                        DoAddAllocation(newRow);
                                        done = true;
                                    }

                                }
                                else //Update                          
                                {
                                    // A detached copy of the current row holds its values before
                                    // editing, so a rejected update can be undone.
                                    PPSDataSet.ResourceAllocationRow oldRow = PPSDataSet.Me.NewResourceAllocationDataTable().NewResourceAllocationRow();
                                    BxCoreUtility.CloneRowTyped(CurrentDataRow, oldRow);

                                    CurrentDataRow.Amount = myAmount.ValueAsDecimal;
                                    CurrentDataRow.DateFrom = GetUDSDateTimeValue(myDateFrom);
                                    CurrentDataRow.DateTo = GetUDSDateTimeValue(myDateTo);
                                    CurrentDataRow.TimeFrom = new BxTime(GetUDSStringValue(myTimeFrom));
                                    CurrentDataRow.TimeTo = new BxTime(GetUDSStringValue(myTimeTo));
                                    CurrentDataRow.Duration = (decimal)(BxCoreUtility.JoinDateTimeComposite(CurrentDataRow.DateTo, CurrentDataRow.TimeTo) - BxCoreUtility.JoinDateTimeComposite(CurrentDataRow.DateFrom, CurrentDataRow.TimeFrom)).TotalSeconds;
                                    CurrentDataRow.ReasonCode = GetUDSStringValue(myReasonCodeX);
                                    // Resource type is not copied from the form; ValidateFields
                                    // has already rejected any change to it.
                                    CurrentDataRow.ResourceCodeTrans = GetUDSStringValue(myResource);
                                


                                    // Passing the row's own Code keeps the row from matching
                                    // itself in the overlap check.
                                    PPSDataSet.ResourceAllocationDataTable checkUABResoure = App.BLLModulesManager.GetMasterDataBLLModule().
                                                                                                    ResourceAllocationQueryExistingUnavabilityInTimeRangeandResource(App.DBConnectionParams,
                                                                                                                                                                    CurrentDataRow.ResourceCodeTrans,
                                                                                                                                                                    CurrentDataRow.ResourceType,
                                                                                                                                                                    CurrentDataRow.DateFrom,
                                                                                                                                                                    CurrentDataRow.TimeFrom,
                                                                                                                                                                    CurrentDataRow.DateTo,
                                                                                                                                                                    CurrentDataRow.TimeTo,
                                                                                                                                                                    CurrentDataRow.Code);



                                    if (checkUABResoure.Count > 0)
                                    {
                                        // The old values are restored before throwing, so the
                                        // in-memory row does not keep the rejected edit.
                                        BxCoreUtility.CloneRowTyped(oldRow, CurrentDataRow);
                                        throw new BxUserException(BxPPSLocalization.L.UnavailabilityExists);
                                    }

                                    PPSDataSet.ResourceAllocationDataTable conflictingAllocations = App.BLLModulesManager.GetBLLModule().
                                        ResourceAllocationQueryAllocationConflictForProposedAllocation(App.DBConnectionParams, CurrentDataRow, true);

                                    if (conflictingAllocations.Count > 0)
                                    {
                                        Frm_ResourceAllocationConflicts.UnavailabilityConfirmationStatus confirmationStatus =
                                            new Frm_ResourceAllocationConflicts.UnavailabilityConfirmationStatus(CurrentDataRow, oldRow, conflictingAllocations, true);

                                        // The edited row and the snapshot are both handed over so
                                        // the callback can either save or roll back.
                                        App.ServiceManager.UIFactory.NewFrm_ResourceAllocationConflicts(this, confirmationStatus);
                                    }
                                    else
                                    {
                                        DoUpdateAllocation(CurrentDataRow, oldRow);
                                        done = true;
                                    }
                                }

                                // Reached only when a row was written here; while waiting for
                                // confirmation the event is cancelled instead.
                                if (done)
                                {                                         
                                    OnAfterUnavailabilityAllocationAddedOrUpdated();
                                }
                                else
                                {
                                    // Cancelling keeps the base from running its own OK handling
                                    // while the conflicts form decides.
                                    bubbleEvent.Value = false;
                                }
                            }
                            else
                            {
                                // Validation failed and has already shown its message, so the OK
                                // action is cancelled.
                                bubbleEvent.Value = false;
                            }
                        }
                        finally
                        {
                            myUpdatingInProgress = false;
                        }
                    }
                }
            }
            else
            {
                // After the button press, the conflicts form opens in report mode with no proposed
                // allocation.
                if (eventData.ItemUID == UID_ReportConfilcts)
                    App.ServiceManager.UIFactory.NewFrm_ResourceAllocationConflicts(this);
            }
        
            // The base handler always runs, including after the save logic above.
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// The interface method forwards to the base class implementation.
        /// </summary>
        void BxIChooseFromListClient.DisableForServerForm(BxFormUI serverForm) { base.DisableForServerForm(serverForm); }
    }
}
