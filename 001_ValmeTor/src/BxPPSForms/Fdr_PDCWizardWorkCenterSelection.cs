/*
 * Drives a wizard step where the user enters or picks the work center for a production data
 * collection booking. The step keys everything on a text identification code of the form
 * docEntry-lineNum[-workCenter], which the static split and join helpers convert to and from its
 * parts. OnValidate checks the code against the production order, its line and its operation. It
 * then fills the grid with the work centers that match the operation's machine feature and selects
 * the one named in the code. Clicking a grid row writes that row's work center back into the code,
 * and the Next button hands the allocation, order and line to the wizard. OnKeyDown and OnClick
 * set flags during the before-action phase that OnValidate reads to decide whether the edit field
 * may be left.
 */
using System;
using System.Windows.Forms;
using BxLib;
using ValmeTor.BL;
using ValmeTor.BxObjTools;
using ValmeTor.UIComponents;
using ValmeTor.UISupport;
using ValmeTor.Util;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    public class Fdr_PDCWizardWorkCenterSelection
        : Fdr_PDCWizardBase
    {
        /// <summary>
        /// Set to true when the booking row already carries a work center at load time, or when
        /// OnValidate finds the code's work center among the queried work centers. Set to false
        /// when that lookup fails.
        /// </summary>
        protected bool myIsValidWorkCenter;
        /// <summary>
        /// True only between the before-action and after-action phases of a click on the item
        /// "BXNEXT", as tracked by OnClick.
        /// </summary>
        protected bool myIsSelectButtonPressed;
        /// <summary>
        /// True only between the before-action and after-action phases of a Tab key press in the
        /// identification code field, as tracked by OnKeyDown.
        /// </summary>
        protected bool myIsTabPressed;
        protected bool myRightKeyHasBeenPressed = false;

        #region UIDs
        public const string FOLDER_ID = "BXFDRWCS";
        /// <summary>
        /// Passed to the grid constructor as its unique ID and compared against in OnItemPressed,
        /// so both must stay equal.
        /// </summary>
        public const string UID_GRID = "BXGRDWCS";
        public const string UID_IDENTIFICATIONCODE = "BXIDCODE";
        #endregion
        protected Grd_WorkCenters myGrid;
        protected BxLabeledItem myIdentificationCode;

        public override string GetFirstGridUID()
        {
            return UID_GRID;
        }

        /// <summary>
        /// Reads and writes the user data source bound to the identification code edit text.
        /// Assigning the current value back to itself is used elsewhere to refresh the field.
        /// </summary>
        public string IdentificationCode
        {
            get
            {
                return ContainerForm.GetUDSStringValue(myIdentificationCode);
            }
            set
            {
                ContainerForm.SetUDSStringValue(myIdentificationCode, value);
            }
        }
        public Fdr_PDCWizardWorkCenterSelection(BxApplication app, BxTabStrip parent)
            : base(app, parent, L.WorkCenter, FOLDER_ID, 2)
        {
        }

        /// <summary>
        /// Builds the code field, then the grid, then a button row. The grid shows 10 rows when the
        /// 800x600 wizard option is configured and 16 otherwise. base.InitializeComponent runs
        /// last, after all child items exist.
        /// </summary>
        public override void InitializeComponent()
        {
            #region Descr
            #region bxlaypan
  
		    BxItemBox item_1 = new BxItemBox(App, this, new BxLayoutConditions(2,false,5,true));
    
			myIdentificationCode =item_1.AddLabeledEditText(
				L.IdentificationCode,
			    UID_IDENTIFICATIONCODE,
				0,
				BxLinkedObject.lf_None,
				UID_IDENTIFICATIONCODE,null, BxDataType.dt_LONG_TEXT,254,true);

            myGrid = new Grd_WorkCenters(App, this, new BxLayoutConditions(2, true, 5, false),
                               (App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 10 : 16));
            myGrid.SelectionMode = BoMatrixSelect.ms_Auto;

			 item_1 = new BxItemBox(App, this, new BxLayoutConditions(1,false,5,true));
        
			BxPushButtonGroup btnPanel = new BxPushButtonGroup(App, item_1, 1, System.Windows.Forms.HorizontalAlignment.Left);
            #endregion
            #endregion
            base.InitializeComponent();
        }

        /// <summary>
        /// Splits on '-' into at most three parts, so a work center containing '-' stays whole:
        /// "123-4-WC-A" gives docEntry 123, lineNum 4 and workCenter "WC-A". "123" returns false
        /// because it has fewer than two parts. "123-x" returns false because the line number does
        /// not parse. "123-4" returns true with workCenter null.
        /// </summary>
        public static bool SplitIdentificationCodeToProdOrderDocEntryAndLineNumAndWorkCenter(ValmeTor app,string identificationCode, out int docEntry, out int lineNum,out string workCenter)
        {
            bool ret = true;
            string[] identificationCodeLst = identificationCode.Split(new char[] { '-' }, 3);
            // The outputs are preset so that callers get NULL_Int and null when the code has too
            // few parts.
            docEntry = BxCoreUtility.NULL_Int;
            lineNum = BxCoreUtility.NULL_Int;
            workCenter = null;
            if ( identificationCodeLst.Length < 2 )
            {
                ret = false;
            }
            else
            {
                // Both number parts are parsed through the application's value formatter rather
                // than int.TryParse.
                BxSBOValueFormaterService formater = app.ServiceManager.OpenBxSBOValueFormater();

                if(!formater.IntTryParse(identificationCodeLst[0], out docEntry))
                {
                    ret = false;
                }
                else
                {
                    if (!formater.IntTryParse(identificationCodeLst[1], out lineNum))
                    {
                        ret = false;
                    }
                    else
                    {
                        if( identificationCodeLst.Length > 2 )
                        {
                            workCenter = identificationCodeLst[2];
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Inverse of the split helper. (123, 4, "WC") gives "123-4-WC", and (123, 4, "") gives
        /// "123-4". A docEntry of 0 or less, or a negative lineNum, gives "", which callers treat
        /// as a failure.
        /// </summary>
        public static string JoinDocEntryLineNumWorkCenter(int docEntry, int lineNum, string workCenter)
        {
            string ret = "";
            if (docEntry > 0 && lineNum >= 0)
            {
                ret += docEntry.ToString() + "-" + lineNum.ToString();
                if (!BxCoreUtility.IsEmpty(workCenter)) ret += "-" + workCenter;
            }
            return ret;
        }

        /// <summary>
        /// Runs only when the wizard's booking row already holds a work center. It marks the work
        /// center valid and rewrites the code to refresh the field. If the code names a work
        /// center, that work center must already be in the grid, otherwise an exception is thrown.
        /// </summary>
        public void OnLoadCompleted()
        {
            if (!BxCoreUtility.IsEmpty(ContainerForm.Wizard.PDCBookingRow.WorkCenter))
            {
                myIsValidWorkCenter = true;

                // refresh the grid
                string v = IdentificationCode;
                IdentificationCode = v;
                int docEntry, lineNum;
                string identifierPassedInBookingCriteria;
                // The booking row's work center is only tested for emptiness; the work center
                // selected is the one parsed from the code.
                if (SplitIdentificationCodeToProdOrderDocEntryAndLineNumAndWorkCenter(App, v, out docEntry, out lineNum, out identifierPassedInBookingCriteria) && !BxCoreUtility.IsEmpty(identifierPassedInBookingCriteria))
                {
                    bool foundId = myGrid.SetSelectedWorkCenter(identifierPassedInBookingCriteria);
                    if( !foundId )
                    {
                        throw new Exception( string.Format("Selected Work Center '{0}' was not found in the grid", identifierPassedInBookingCriteria) );
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to presses on grid rows. Before the action it forces a single-row selection.
        /// After the action it rebuilds the code from the code's order and line plus the selected
        /// row's work center, replacing any work center the code had, and then refreshes the
        /// displayed info.
        /// </summary>
        public override void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == UID_GRID)
            {
                if (eventData.Row >= 0)
                {
                    if (!eventData.BeforeAction)
                    {
                        string selWC = myGrid.GetSelectedWorkCenter();
                        int docEntry;
                        int lineNum;
                        string workCenter;
                        string ic = IdentificationCode;
                        // The code must already hold a valid order and line, normally after
                        // OnValidate has accepted it, or an error is shown and a user exception is
                        // thrown.
                        bool ok = SplitIdentificationCodeToProdOrderDocEntryAndLineNumAndWorkCenter(App, ic, out docEntry, out lineNum, out workCenter);
                        if (ok)
                        {   
                            // An empty join result means docEntry was 0 or less or lineNum was
                            // negative, even though parsing succeeded.
                            string j = JoinDocEntryLineNumWorkCenter(docEntry, lineNum, selWC);
                            if (!BxCoreUtility.IsEmpty(j))
                            {
                                IdentificationCode = JoinDocEntryLineNumWorkCenter(docEntry, lineNum, selWC);
                                ContainerForm.DisplayInfoByDocEntryLineNumWorkCenter(docEntry, lineNum, selWC);
                            }
                            else
                                throw new Exception(string.Format("Can't join the DocEntry '{0}', LineNum '{1}', WorkCenter '{2}'", docEntry, lineNum, selWC));
                        }
                        else
                        {
                            string msg = string.Format("Wrong Identification Code '{0}'", ic);
                            App.ShowErrorText(msg);
                            throw new BxUserException(msg);
                        }
                        // Reached only when no exception was thrown above.
                        ContainerForm.PressTab();
                    }
                    else
                    {
                        // Clearing before adding keeps exactly one selected row, which is what
                        // GetSelectedWorkCenter reads.
                        myGrid.AsGridRows.SelectedRows.Clear();
                        myGrid.AsGridRows.SelectedRows.Add(eventData.Row);
                    }
                }
            }
        }

        /// <summary>
        /// Works only in the before-action phase, only on the code field, and only while no earlier
        /// handler has cancelled. Each failed check shows a message and clears bubbleEvent.Value,
        /// which keeps focus in the field. The checks run in this order: parse, work center
        /// required, order exists, order released, line exists, line is an operation, positive
        /// in-house quantity, work center found.
        /// </summary>
        public override void OnValidate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (bubbleEvent.Value && eventData.BeforeAction && eventData.ItemUID == myIdentificationCode.DataEntryItem.UniqueID)
            {
                // Leaving the field is refused when Next was clicked without a valid work center,
                // or when Tab was pressed. The checks below still run and can refill the grid.
                if ((myIsSelectButtonPressed && !myIsValidWorkCenter) || myIsTabPressed)
                {
                    bubbleEvent.Value = false;
                }
                // Self-assignment refreshes the field value before it is parsed.
                IdentificationCode = IdentificationCode;

                bool someWCFillsOp = myGrid.AsGridRows != null && myGrid.AsGridRows.SelectedRows != null && myGrid.AsGridRows.SelectedRows.Count > 0;

                int docEntry;
                int lineNum;
                string identifierPassedInBookingCriteria;
                bool ok = SplitIdentificationCodeToProdOrderDocEntryAndLineNumAndWorkCenter(App, IdentificationCode, out docEntry, out lineNum, out identifierPassedInBookingCriteria);
                // When the code does not parse, this handler shows no message and does not cancel.
                if (ok)
                {
                    // A code without a work center is rejected only when the configuration
                    // requires the code to carry one. Otherwise it goes on to list the work
                    // centers.
                    if (BxCoreUtility.IsEmpty(identifierPassedInBookingCriteria) && App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDCNoWorkCenterChange)
                    {
                        App.ShowErrorText(L.WorkCenterShouldBeDefinedInIdentificationCo);
                        bubbleEvent.Value = false;
                    }
                    else
                    {
                        ProductionOrdersObjectRow productionOrderObj = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
                        if (productionOrderObj != null)
                        {
                            if (productionOrderObj.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                            {
                                BxPPSDataSet.ProductionOrders_LinesRow prodOrderLin = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, docEntry, lineNum);
                                if (prodOrderLin == null)
                                {
                                    App.ShowErrorText(L.ThereIsNoLineNumberInTheGivenProductionFormat(lineNum));
                                    bubbleEvent.Value = false;
                                }
                                else
                                {
                                    ProductionOrderOperationObjectRow prodOrderOpeObjRow = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, prodOrderLin.BxID, true);
                                    if (prodOrderOpeObjRow == null)
                                    {
                                        App.ShowErrorText(L.TheGivenProductionOrderLineIsNotAnOperatio);
                                        bubbleEvent.Value = false;
                                    }
                                    else
                                    {
                                        // An in-house quantity of zero or less only shows a
                                        // message. The event is not cancelled and the grid is left
                                        // as it was.
                                        if (prodOrderOpeObjRow.InHouseQuantity > 0.0M)
                                        {
                                            string processId = null;
                                            // The process ID is the Feature of the first
                                            // machine-type resource requirement of the operation.
                                            // It stays null when there is none, and that null is
                                            // passed to the work center query.
                                            ProductionOrderOperationResourceRequirementsObjectRow prodOrderResReqObjRow = prodOrderOpeObjRow.ResourceRequirements.FindFirstRowByOperationIDAndResourceType(prodOrderOpeObjRow.Code, BxPPSDataSet.VVOperationResourceTypeEnum.Machine);
                                            if (prodOrderResReqObjRow != null)
                                                processId = prodOrderResReqObjRow.Feature;

                                            BxPPSDataSet.WorkCenterDataTable workCenterDataTable = App.BLLModulesManager.GetBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, processId, true);

                                            // The lookup uses the unfiltered query result. The
                                            // grid is filled whether or not the code names a work
                                            // center, so a code without one shows the full list
                                            // with nothing selected.
                                            BxPPSDataSet.WorkCenterRow workCenterDataRow = workCenterDataTable.FindByCode(identifierPassedInBookingCriteria);
                                            myGrid.FillGrid(workCenterDataTable);
                                            if (!BxCoreUtility.IsEmpty(identifierPassedInBookingCriteria))
                                            {
                                                if (workCenterDataRow == null)
                                                {
                                                    myIsValidWorkCenter = false;

                                                    // On a miss the grid is emptied and the form's info
                                                    // fields are reset, so no stale order details stay
                                                    // on screen.
                                                    myGrid.FillGrid(BxPPSDataSet.Me.NewWorkCenterDataTable());
                                                    DisplayWorkCenterNotFound();
                                                    
                                                    App.ShowErrorText(L.WorkCenterIsNotValidForTheGivenProductioFormat(identifierPassedInBookingCriteria));
                                                    bubbleEvent.Value = false;
                                                }
                                                else
                                                {
                                                    myIsValidWorkCenter = true;
                                                    myGrid.SetSelectedWorkCenter(identifierPassedInBookingCriteria);
                                                    ContainerForm.DisplayInfoByDocEntryLineNumWorkCenter(docEntry, lineNum, identifierPassedInBookingCriteria);
                                                }
                                            }
                                        }
                                        else App.ShowErrorText(L.NullIHQtyForOutsourcing);
                                    }
                                }
                            }
                            else
                            {
                                App.ShowErrorText(L.TheProductionOrderIsNotReleasedForDocEntryFormat(docEntry));
                                bubbleEvent.Value = false;
                            }
                        }
                        else
                        {
                            App.ShowErrorText(L.ThereIsNoProductionOrderForDocEntryFormat(docEntry));
                            bubbleEvent.Value = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Tab in the code field changes the flag: it is set in the before-action phase and
        /// cleared in the after-action phase, so OnValidate sees it only while the key press is in
        /// progress.
        /// </summary>
        public void OnKeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == myIdentificationCode.DataEntryItem.UniqueID && eventData.CharPressed == '\t')
            {
                if (eventData.BeforeAction) myIsTabPressed = true;
                else myIsTabPressed = false;
            }
        }
        public void OnClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == "BXNEXT")
            {
               if (eventData.BeforeAction) myIsSelectButtonPressed = true;
               else myIsSelectButtonPressed = false;
            }
        }

        /// <summary>
        /// Calls the base handler first, then re-parses the code. A code without a work center only
        /// shows an error, with no exception and no wizard call. An unparseable code throws a user
        /// exception.
        /// </summary>
        public override void OnNextButtonPressed()
        {
            base.OnNextButtonPressed();

            int docEntry;
            int lineNum;
            string workCenter;
            string ic = IdentificationCode;
            bool ok = SplitIdentificationCodeToProdOrderDocEntryAndLineNumAndWorkCenter(App, ic, out docEntry, out lineNum, out workCenter);
            if (ok)
            {
                if (!BxCoreUtility.IsEmpty(workCenter))
                {
                    // The allocation is resolved by GetAllocation from the code's operation and
                    // work center, not from the grid selection. The two agree after OnItemPressed
                    // has rewritten the code.
                    ContainerForm.Wizard.OnWorkCenterAllocationSelected(ContainerForm, myGrid.GetAllocation(), docEntry, lineNum, workCenter);

                    ProductionOrdersObjectRow prodOrderObj = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
                    if (prodOrderObj != null)
                    {
                        ContainerForm.SetProductionOrderSeries(prodOrderObj.SeriesSBO);
                    }
                }
                else
                    App.ShowErrorText(L.WorkCenterShouldBeDefinedInIdentificationCo);

            }
            else
            {
                string msg = string.Format("Wrong Identification Code '{0}'", ic);
                App.ShowErrorText(msg);
                throw new BxUserException(msg);
            }
        }

        /// <summary>
        /// Clears every order, operation, product, work center and last-posting field on the
        /// container form. The order key is set to "0" and the doc line to 0 rather than left
        /// empty.
        /// </summary>
        protected void DisplayWorkCenterNotFound()
        {
            ContainerForm.ProdOrderFKFieldSet.SetValues("0", "");
            ContainerForm.SetUDSIntValue(ContainerForm.ProdOrderDocLineItem, 0);
            ContainerForm.SetUDSStringValue(ContainerForm.ProdOrderOperationCodeItem, "");

            ContainerForm.SetUDSStringValue(ContainerForm.AllocationCodeItem, "");
            ContainerForm.OperationFKFieldSet.SetValues("", "");

            ContainerForm.ProductFKFieldSet.SetValues("", "");
            ContainerForm.WorkCenterFKFieldSet.SetValues("", "");

            ContainerForm.LastPDCPostingDateTimeFieldSet.SetValues("","");
            ContainerForm.SetUDSStringValue(ContainerForm.LastPDCPostingCodeItem, "");
        }

        /// <summary>
        /// Grid of candidate work centers. OnValidate fills it and the outer folder reads its
        /// selection and allocation.
        /// </summary>
        protected class Grd_WorkCenters
            : UISupport.BxPPSGridDA
        {
            public string SelectedWorkCenter;

            #region Columns

            protected BxGridColumn myWorkCenterCodeCol;
            protected BxGridColumn myWorkCenterNameCol;

            protected BxGridColumn myProfitCenterCodeCol;
            protected BxGridColumn myProfitCenterNameCol;

            protected BxGridColumn myWarehouseCodeCol;
            protected BxGridColumn myWarehouseNameCol;
            #endregion


            /// <summary>
            /// Casts the base application to the concrete application type so the services used
            /// here are reachable.
            /// </summary>
            protected ValmeTor App { get { return ((ValmeTor)base.App); } }


            public Grd_WorkCenters(BxApplication app, BxUIComponent parent,
                BxLayoutConditions layoutConditions,int rows)
                : base(app, parent, layoutConditions, UID_GRID,rows,false,(object)null)
            {
                
            }

            protected override void PreInitialize(object instanceParam)
            {
                SelectedWorkCenter = null;

            }
            /// <summary>
            /// Creates four read-only columns: work center code and name, and profit center code
            /// and translated name. The code column carries a link arrow.
            /// </summary>
            public override void InitializeComponent()
            {
                BxGridColumn gridCol;
                myWorkCenterCodeCol = gridCol = AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenter.CodeColumn,BoLinkedObject.lf_Items);
                gridCol.Editable = false;

                myWorkCenterNameCol = gridCol = AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenter.NameColumn, BoLinkedObject.lf_None);
                gridCol.Editable = false;

                myProfitCenterCodeCol = gridCol = AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenter.ProfitCenterCodeColumn, BoLinkedObject.lf_ProfitCenter);
                gridCol.Editable = false;

                myProfitCenterNameCol = gridCol = AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenter.ProfitCenterNameTransColumn,BoLinkedObject.lf_None);
                gridCol.Editable = false;

                base.InitializeComponent();
            }

            /// <summary>
            /// On a link press in the code column, the default link action is cancelled and the
            /// work center form is opened for that row's code.
            /// </summary>
            public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
                if (eventData.ColUID == myWorkCenterCodeCol.UniqueID)
                {
                    if (eventData.BeforeAction)
                    {
                        bubbleEvent.Value = false;
                        App.ServiceManager.UIFactory.NewFrm_WorkCenter(GetValueString(myWorkCenterCodeCol.UniqueID, eventData.Row));
                    }
                }
            }

            /// <summary>
            /// Freezes the form while rebuilding. The finally block unfreezes it even if filling
            /// throws. A null table leaves the grid empty. Rows are appended up front and then
            /// written by index in table order.
            /// </summary>
            public void FillGrid(BxPPSDataSet.WorkCenterDataTable dataTable)
            {
                
                try
                {
                    this.ContainerForm.Freeze();
                    this.Empty();
                    if (dataTable != null)
                    {
                        AppendRows(dataTable.Count);
                        int i = 0;

                        // Only non-empty values are written while the flag is on. It is turned
                        // back off after the loop.
                        this.SetOnlyNonEmptyValuesWithSetValue = true;

                        foreach (BxPPSDataSet.WorkCenterRow dataRow in dataTable)
                        {
                            SetValueString(i, myWorkCenterCodeCol.UniqueID, dataRow.Code);
                            SetValueString(i, myWorkCenterNameCol.UniqueID, dataRow.Name);

                            SetValueString(i, myProfitCenterCodeCol.UniqueID, dataRow.ProfitCenterCode);
                            SetValueString(i, myProfitCenterNameCol.UniqueID, dataRow.ProfitCenterNameTrans);

                            i++;
                        }

                        this.SetOnlyNonEmptyValuesWithSetValue = false;

                        this.AutoResizeColumnsAndSetRowHeadersWidth();
                    }
                }
                finally
                {
                    this.ContainerForm.UnFreeze();
                }
            }

            /// <summary>
            /// Returns the code in the first selected row, counted in row order, or "" when the
            /// grid has no selection.
            /// </summary>
            public string GetSelectedWorkCenter()
            {
                if (AsGridRows == null || AsGridRows.SelectedRows == null || AsGridRows.SelectedRows.Count==0)
                    return "";
                int sel;
                sel = AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                return GetValueString(myWorkCenterCodeCol.UniqueID, sel);
            }
            /// <summary>
            /// An empty argument clears the selection and returns false. If the argument is already
            /// selected, it returns true at once without refreshing the allocation info. Otherwise
            /// it selects the first row whose code matches case-insensitively under the invariant
            /// culture ("wc01" matches "WC01"), shows that row's allocation, and returns whether a
            /// row was found.
            /// </summary>
            public bool SetSelectedWorkCenter(string workCenter)
            {
                if (BxCoreUtility.IsEmpty(workCenter))
                {
                    AsGridRows.SelectedRows.Clear();
                    return false;
                }
                SelectedWorkCenter = workCenter;
                if (GetSelectedWorkCenter() == workCenter) return true;
                bool found = false;
                AsGridRows.SelectedRows.Clear();
                int rowNb = this.RowCount;
                for (int i = 0; i < rowNb; i++)
                {
                    if (0==String.Compare(GetValueString(myWorkCenterCodeCol.UniqueID, i), workCenter, true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        AsGridRows.SelectedRows.Add(i);
                        found = true;
                        ContainerForm.DisplayWorkCenterAllocationInfo(GetAllocation());
                        break;
                    }
                }
                return found;
            }
            /// <summary>
            /// Casts the base container to the shop floor wizard form so its folders and display
            /// methods can be called.
            /// </summary>
            protected Frm_PDCSimpleShopFloorWizard ContainerForm
            {
                get
                {
                    return ((Frm_PDCSimpleShopFloorWizard)base.ContainerForm);
                }
            }

            /// <summary>
            /// Reads the identification code from the wizard's work center folder and looks up the
            /// order line and its operation. It returns the code of the first released, unlimited
            /// resource allocation for that operation and the code's work center. A missing line,
            /// missing operation or empty query returns "", in the first two cases with a message.
            /// An unparseable code throws a user exception.
            /// </summary>
            public string GetAllocation()
            {
                string retVal = "";
                int docEntry;
                int lineNum;
                string workCenter;
                string identifierPassedInBookingCriteria = ContainerForm.SubFolderWorkCenter.IdentificationCode;
                bool ok = Fdr_PDCWizardWorkCenterSelection.SplitIdentificationCodeToProdOrderDocEntryAndLineNumAndWorkCenter(App,identifierPassedInBookingCriteria, out docEntry, out lineNum, out workCenter);
                if (ok)
                {
                    BxPPSDataSet.ProductionOrders_LinesRow prodOrderLin = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, docEntry, lineNum);
                    if (prodOrderLin == null)
                    {
                        App.ShowErrorText(L.ThereIsNoLineNumberInTheGivenProductionFormat(lineNum));
                    }
                    else
                    {
                        ProductionOrderOperationObjectRow prodOrderOpeObjRow = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, prodOrderLin.BxID, true);
                        if (prodOrderOpeObjRow == null)
                        {
                            App.ShowErrorText(L.TheGivenProductionOrderLineIsNotAnOperatio);
                        }
                        else
                        {
                            BxPPSDataSet.ResourceAllocationDataTable resAllocationsData = App.BLLModulesManager.GetBLLModule().ResourceAllocationsReleasedAndUnlimitedQueryByOperationIDAndWorkCenter(App.DBConnectionParams, prodOrderOpeObjRow.Code, workCenter);

                            if (resAllocationsData.Count > 0)
                                retVal = resAllocationsData[0].Code;
                        }
                    }
                }
                else
                {
                    string msg = string.Format("Wrong Identification Code '{0}'", identifierPassedInBookingCriteria);
                    App.ShowErrorText(msg);
                    throw new BxUserException(msg);
                }
                return retVal;
            }
            
        }
    }
}
