/*
 * Extends the standard SBO sales order form with several additions: an MRP date field and MRP
 * check button, MTO planning and procurement entries plus a sales order calculation entry in the
 * right-click menu, and guards on the MTO columns of the lines matrix. During construction, the
 * extra items are placed under existing anchor items, unless another add-on has already created
 * the MRP date item. A progress bar runs from InitializeComponent to OnLoadCompleted. Data and
 * mode events clear the MRP date, which lives only in a form user data source. The duplicate menu
 * sets a flag that the next Validate event uses to blank the MTO reference columns. GotFocus
 * caches a line's MTO scenario so that Validate can restore it when the line already has
 * production or purchase order references.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BxLib;

using BxDataSets = BxPPSDataSets.BxPPSDataSet;

using BxPPSBOImplementations;

using TxBOImplementations.Interfaces;
using BxPPSDataSets;
using BxLibCore;
using BxDALforSBODIAPI;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.UISupport;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Wrapper for the form type in FORM_TYPE_CODE. Most overrides call the base handler and then
    /// act only after the action, and only while bubbleEvent is still true. PreInitialize expects
    /// its instance parameter to be a boxed int holding a document number.
    /// </summary>
    public class SBOFrm_SalesOrder : BxPPSSBOForm
    {
        #region constants

        /// <summary>
        /// The new modifier hides the base constant of the same name, so code reading
        /// FORM_TYPE_CODE through this type gets this value.
        /// </summary>
        public new const string FORM_TYPE_CODE = "139";

        // Form Item UIDs
        protected const string UID_MRPDATE = "BXPPS100";
        protected const string UID_MRPCHECK = "BXPPS101";
        protected const string UID_MRPDATEDATASOURCE = "DSMRPDT";

        /// <summary>
        /// UIDs of standard header items and of lines-matrix columns; UID_TYPE, UID_WAREHOUSE,
        /// UID_ITEM and UID_QUANTITY are looked up as matrix columns. UID_DOCNUM and UID_DocNumber
        /// hold the same value, and the code below reads UID_DocNumber.
        /// </summary>
        protected const string UID_POSTINGDATE = "10";
        protected const string UID_TYPE = "257";
        protected const string UID_WAREHOUSE = "24";
        protected const string UID_ITEM = "1";
        protected const string UID_QUANTITY = "11";
        protected const string UID_LINE = "110";
        protected const string UID_DELIVERYDATE = "12";
        protected const string UID_DOCNUM = "8";
        protected const string UID_CARDCODE = "4";

        /// <summary>
        /// Menu UIDs that AddRightClickMenuItems adds and MenuEventHandler dispatches on. Five of
        /// them are case labels in the same switch, so two of them sharing a value would not
        /// compile.
        /// </summary>
        public const string MENU_MTOPlanning = "BXMTOPL";
        public const string MENU_MTOProcurementOrders = "BXMTOPR";
        public const string MENU_MTOProcurementGraph = "BXMTOPG";
        public const string MENU_Recommendations = "BXRECOM";
        public const string MENU_ProblemReport = "BXPROB";
        public const string MENU_CalculateSalesOrder = "BXCSO";

        /// <summary>
        /// UID_Matrix is the lines matrix item. COLID_ItemCode is the matrix column from which
        /// OnMTORightMenuPressed reads the item code of the selected row.
        /// </summary>
        public const string UID_DocNumber = "8";
        public const string UID_Matrix = "38";
        public const string COLID_ItemCode = "1";

        /// <summary>
        /// Colour values written to the delivery date edit text's ForeColor by
        /// SetDeliveryDateEditTextColor.
        /// </summary>
        protected const int RGB_BLACK = 0;
        protected const int RGB_RED = 255;

        #endregion constants

        /// <summary>
        /// Set by InitializeComponentExtended when the MRP date item already exists. While it is
        /// true, this class adds no MRP items and ItemEvent_ItemPressed ignores presses on
        /// UID_MRPCHECK.
        /// </summary>
        protected bool myOtherBXAddOnAlreadyHandlingMRPDate = false;

        /// <summary>
        /// Document number to open right after the form loads; 0 means the form opens without
        /// searching. It is filled in PreInitialize and read in FormEvent_FormLoad.
        /// </summary>
        protected int myDocNumToFind;
        /// <summary>
        /// Caches filled lazily by the Matrix and ItemCodeColumn properties. Nothing in this class
        /// resets them, so they are reused for the whole life of this wrapper.
        /// </summary>
        protected SAPbouiCOM.Matrix myMatrixCached = null;
        protected SAPbouiCOM.Column myItemCodeColumnCached = null;

        #region constructors

        public SBOFrm_SalesOrder(BxApplication app, SAPbouiCOM.Form form, int docNum) : base(app, form, docNum) { }
        
        /// <summary>
        /// The cast needs instanceParam to be a boxed int; null or any other type throws before the
        /// base initialization runs.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            myDocNumToFind = (int)instanceParam;

            myUIDsToDisableAndNotUsedInUDFForm.Add("U_BXPUndon"); // only one unfinished order is allowed

            // The field is added before this call, so the list already holds it when
            // base.PreInitialize runs.
            base.PreInitialize(instanceParam);
        }

        #endregion constructors


        protected string myLastMTOScenarioValue; // cached value to check whether the user has modified the value or left it unmodified

        protected bool myHasBeenDuplicated; // if the form has just been created as a clone of an already existing form in Add Mode, we must empty hidden MTO fields

        /// <summary>
        /// Starts a progress bar that OnLoadCompleted stops on success, or the catch stops on
        /// failure. Painting is frozen while the extra items are created and is unfrozen in
        /// finally. A failure is rethrown with the same message and the original as inner
        /// exception, so base.InitializeComponent is then skipped.
        /// </summary>
        public override void InitializeComponent()
        {
            try
            {
                App.StartProgressBar(
                    BxPPSLocalization.L.ConstructingExtendedSalesOrderForm,
                    10);

                base.Freeze();
                InitializeComponentExtended();
            }
            catch (Exception E)
            {
                App.StopProgressBar();
                throw new Exception(E.Message, E);
            }
            finally
            {
                base.UnFreeze();
            }
            base.InitializeComponent();
        }

        /// <summary>
        /// Ends the progress bar from InitializeComponent. Then, only when MTO is enabled, it warns
        /// through a message box if any MTO line column is hidden or read-only; the boolean result
        /// of that check is not used here.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            App.StopProgressBar();

            base.OnLoadCompleted();

            if (ValmeTor.ModuleSettings.MTOEnabled)
                this.CheckMTOColumnsVisibleAndEditable();
        }

        /// <summary>
        /// Menu entries are added after the base call, so whatever the base loads is already in
        /// place when EnableMTOMenu reads the DocEntry from the data source.
        /// </summary>
        protected override void LoadExtendedData(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.LoadExtendedData(eventData, bubbleEvent);

            AddRightClickMenuItems();
        }

        /// <summary>
        /// Make sure that the MTO fields of the matrix are set to Visible and Editable.
        /// </summary>
        /// <returns>false if the check fails, true otherwise</returns>
        public virtual bool CheckMTOColumnsVisibleAndEditable()
        {
            // Captions are collected per column. Because of the else-if, a hidden column goes only
            // to the not-visible list, so editability is reported only for visible columns.
            List<string> fieldsNotVisible = new List<string>();
            List<string> fieldsNotEditable = new List<string>();

            // The check is performed on all the MTO fields, no matter user's license:
            // they will stay unchanged in case the user cannot edit them
            // (but it is important to know whether some users have them visible and editable
            //  and others do not enable all those fields, so that duplication will behave consistently for all users).
            foreach (
                DataColumn mtoColumn
                in
                this.MTOTechnicalFieldsToEmptyOnDuplicate
                )
            {
                // Matrix columns are looked up by database column name, so each field returned by
                // MTOTechnicalFieldsToEmptyOnDuplicate must exist as a matrix column with that
                // UID.
                SAPbouiCOM.Column uiColumn = this.Matrix.Columns.Item(BxCoreUtility.DBColumnName(mtoColumn));
                if (!uiColumn.Visible)
                    fieldsNotVisible.Add(BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(mtoColumn, true));
                else if (!uiColumn.Editable)
                    fieldsNotEditable.Add(BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(mtoColumn, true));
            }

            // Builds one message with one section per non-empty list, each caption on its own
            // line. For example, two hidden columns and one read-only column give the visible
            // prompt, two captions, the editable prompt and one caption, and the method returns
            // false.
            if (fieldsNotVisible.Count > 0 || fieldsNotEditable.Count > 0)
            {
                string notVisiblePrompt = BxPPSLocalization.L.FollowingColumnsMustBeVisible;
                string notEditablePrompt = BxPPSLocalization.L.FollowingColumnsMustBeEditable;

                string notVisibleList = "";
                string notEditableList = "";

                foreach (string s in fieldsNotVisible) notVisibleList += s + "\r\n";
                foreach (string s in fieldsNotEditable) notEditableList += s + "\r\n";

                string msg = "";
                if (fieldsNotVisible.Count > 0) msg += notVisiblePrompt + "\r\n" + notVisibleList;
                if (fieldsNotEditable.Count > 0) msg += notEditablePrompt + "\r\n" + notEditableList;

                App.MessageBox(msg);
                return false;
            }
            return true;
        }

        #region bubble events

        #region item events

        /// <summary>
        /// After the load, if a document number was passed in, the form switches to find mode,
        /// writes the number into the document number field and presses OK, so it searches for and
        /// shows that order.
        /// </summary>
        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
            {
                if (myDocNumToFind != 0)
                {
                    this.Select();
                    this.FormMode = BxFormMode.fm_FIND_MODE;
                    ((SAPbouiCOM.EditText)FindItem(UID_DocNumber).Specific).Value = BxCoreUtility.IntToString(myDocNumToFind);
                    ClickOKButton();
                }
            }

        }

        #endregion item events

        #region menu events

        /// <summary>
        /// Public way to show another order in a form that is already open. It uses the same
        /// find-and-OK sequence as FormEvent_FormLoad, but switches the mode only when needed and
        /// writes the number through SetFieldValue.
        /// </summary>
        public virtual void LoadRecord(int documentNumber)
        {
            this.Select();
            if (this.FormMode != BxFormMode.fm_FIND_MODE)
                this.FormMode = BxFormMode.fm_FIND_MODE;
            SetFieldValue(UID_DocNumber, BxCoreUtility.IntToString(documentNumber));
            FindItem(OKButtonID).Click();
        }

        /// <summary>
        /// The Calculate Sales Order entry is added unconditionally and without an icon. The MTO
        /// planning entry is added only when MTO is enabled, and four more only when EnableMTOMenu
        /// finds references. The Recommendations and Problem Report entries reuse the graph icon.
        /// </summary>
        protected virtual void AddRightClickMenuItems()
        {
            this.AddToGotoMenuOnSBOSystemForm(
                MENU_CalculateSalesOrder,
                BxPPSLocalization.L.CalculateSalesOrder,
                null
                );

            if (ValmeTor.ModuleSettings.MTOEnabled)
            {
                this.AddToGotoMenuOnSBOSystemForm(
                    MENU_MTOPlanning,
                    BxPPSLocalization.L.MTOPlanning,
                    BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, App.RightMenuIcon_MTOPlanning)
                    );

                // in case of a new offer or a draft, only orders relative to duplicated lines are displayed, so the menu is useless until the offer has been confirmed
                if (EnableMTOMenu()) // case of load/find/new selected 
                {
                    this.AddToGotoMenuOnSBOSystemForm(
                        MENU_MTOProcurementOrders,
                        BxPPSLocalization.L.MTOProcurementOrders,
                        BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, App.RightMenuIcon_MTOOrders)
                        );

                    this.AddToGotoMenuOnSBOSystemForm(
                        MENU_MTOProcurementGraph,
                        BxPPSLocalization.L.MTOProcurementGraph,
                        BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, App.RightMenuIcon_MTOGraph)
                        );

                    this.AddToGotoMenuOnSBOSystemForm(
                        MENU_Recommendations,
                        BxPPSLocalization.L.OrderRecommendation,
                        BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, App.RightMenuIcon_MTOGraph));
                    
                    this.AddToGotoMenuOnSBOSystemForm(
                        MENU_ProblemReport,
                        BxPPSLocalization.L.MTOProblemReport,
                        BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, App.RightMenuIcon_MTOGraph)
                        );
                }
            }
        }

        private bool EnableMTOMenu()
        {
            // Reads the header DocEntry from offset 0 of the sales order DB data source. A value
            // of 0 or less is treated as an unsaved order and disables the extra entries.
            int docEntry = BxCoreUtility.IntParse(
                SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(BxDataSets.Me.SalesOrders)).
                GetValue(BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders.DocEntrySBOColumn), 0));
            if (docEntry > 0)
            {
                // Asks for all line references of the order at once, with line -1. Any returned
                // row enables the procurement, graph, recommendation and problem entries.
                BxDataSets.OrderRecomTopOrderLinesReferenceDataTable recomRefs = App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(
                    App.DBConnectionParams, BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder,
                    true /* only sales order lines */, false /* all the lines at once, no matter which line number is required */,
                    docEntry, -1); 

                return recomRefs.Rows.Count > 0;
            }
            else return false; // new order

        }

        /// <summary>
        /// The base handler runs first. The MTO entries are handled only when MTO is enabled, and
        /// both branches act only after the action while bubbleEvent is still true.
        /// </summary>
        public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEventHandler(eventData, bubbleEvent);

            if (ValmeTor.ModuleSettings.MTOEnabled && bubbleEvent.Value && !eventData.BeforeAction)
            {
                switch (eventData.MenuUID)
                {
                    case MENU_MTOPlanning:
                    case MENU_MTOProcurementOrders:
                    case MENU_MTOProcurementGraph:
                    case MENU_Recommendations:
                    case MENU_ProblemReport:
                        OnMTORightMenuPressed(eventData.MenuUID);
                        break;
                }
            }

            if (eventData.MenuUID == MENU_CalculateSalesOrder && bubbleEvent.Value && !eventData.BeforeAction)
            {
                // Calculation needs a saved order shown unmodified. int.Parse throws on an empty
                // DocEntry, and the OK-mode test keeps the parse away from modes that have no
                // saved document.
                if (this.FormMode == BxFormMode.fm_OK_MODE)
                {
                    int docEntry = int.Parse(
                        GetDBDSValue(BxCoreUtility.DBTableName(BxDataSets.Me.SalesOrders),
                        BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders.DocEntrySBOColumn)));
                    bool cancelledOrClosed = false;
                    // The order is loaded through the DI API to read its current status from the
                    // database, not the form. The COMObjRef using block limits the DI object's
                    // scope to this status read.
                    using (COMObjRef<SAPbobsCOM.Documents> order = new COMObjRef<SAPbobsCOM.Documents>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oOrders))
                    {
                        order.Obj.GetByKey(docEntry);
                        // Either a cancelled flag or a closed document status blocks the
                        // calculation and shows a message instead of opening the form.
                        cancelledOrClosed = order.Obj.Cancelled == SAPbobsCOM.BoYesNoEnum.tYES
                            || order.Obj.DocumentStatus == SAPbobsCOM.BoStatus.bost_Close;
                    }

                    if (cancelledOrClosed)
                        App.MessageBox(BxPPSLocalization.L.CalculationCantBeRunForCancelledOrClosedDocument);
                    else
                    {
                        Frm_CalculateSalesOrder calculateForm = App.ServiceManager.UIFactory.NewFrm_CalculateSalesOrder(docEntry);
                        DisableForServerForm(calculateForm);
                    }
                }
                else
                    App.ShowBlueText(BxPPSLocalization.L.MustBeInOKModeToCalculate);
            }
        }

        #endregion menu events

        #region right menu events

        /// <summary>
        /// Resolved from the form on first use and reused after that. Every matrix access in this
        /// class goes through it except ValidateSalesOrder, which looks the item up again.
        /// </summary>
        protected SAPbouiCOM.Matrix Matrix
        {
            get
            {
                if (myMatrixCached == null)
                    myMatrixCached = (SAPbouiCOM.Matrix)FindItem(UID_Matrix).Specific;
                return myMatrixCached;
            }
        }

        protected SAPbouiCOM.Column ItemCodeColumn
        {
            get
            {
                if (myItemCodeColumnCached == null)
                    myItemCodeColumnCached = Matrix.Columns.Item(COLID_ItemCode);
                return myItemCodeColumnCached;
            }
        }

        /// <summary>
        /// Shared handler for the five MTO menu entries. It checks the licence, requires OK, view
        /// or print mode, resolves the selected matrix row and the order keys, and then opens the
        /// form that matches menuID.
        /// </summary>
        protected virtual void OnMTORightMenuPressed(string menuID)
        {
            if (!App.CheckBXMTOBasicLicenseAndShowIfErrorInStatus())
                return;
            // actually, all the appropriate license would be checked, as we are in a BXMTO License controlled section.
            // but, well... better be safe than sorry

            if (this.FormMode != BxFormMode.fm_OK_MODE && this.FormMode != BxFormMode.fm_VIEW_MODE
                && this.FormMode != BxFormMode.fm_PRINT_MODE)
            {
                App.ShowBlueText(TxLocalization.F.ThisOptionIsOnlyAvailableInOKMode);
            }
            else
            {
                // A negative result means no row is selected and becomes 0, meaning no particular
                // line. With no selection, the item-code check is skipped; a selected row whose
                // item code is empty stops here with an error.
                int selectedRow = Matrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                if (selectedRow < 0)
                    selectedRow = 0;
                if (selectedRow > 0)
                {
                    string itemCode = ((SAPbouiCOM.EditText)((SAPbouiCOM.CellPosition)ItemCodeColumn.Cells.Item(selectedRow)).Specific).Value;
                    if (BxCoreUtility.IsEmpty(itemCode))
                    {
                        App.ShowErrorText(BxPPSLocalization.L.NoItemCodeSelected);
                        return;
                    }
                }

                // The document keys come from offset 0 of the header DB data source. In the
                // allowed modes this is the order currently shown.
                SAPbouiCOM.DBDataSource dbds = SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(BxDataSets.Me.SalesOrders));
                int docEntry = BxCoreUtility.IntParse(
                    dbds.GetValue(BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders.DocEntrySBOColumn), 0));
                int docNum = BxCoreUtility.IntParse(
                    dbds.GetValue(BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders.DocNumSBOColumn), 0));
                // Converts the 1-based visual row into the stored line number by querying the
                // saved order, so it depends on the DocEntry read just above. Row 0 is passed to
                // the query unchanged.
                int salesOrderLineNumber = App.BusinessTransactions.SalesOrderLines_GetLineNumberFromGridRowNumber(App.DBConnectionParams, docEntry, selectedRow);
                
                switch (menuID)
                {
                    case MENU_MTOPlanning:
                        App.ServiceManager.UIFactory.NewFrm_SOLPicker(BxDataSets.VVOrderTypeEnum.ot_SalesOrder,
                            docEntry,
                            docNum,
                            salesOrderLineNumber,
                            this);
                        break;

                    case MENU_MTOProcurementOrders:
                        this.App.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxDataSets.VVOrderTypeEnum.ot_SalesOrder, docEntry, docNum, salesOrderLineNumber, selectedRow);
                        break;

                    case MENU_MTOProcurementGraph:
                        this.App.ServiceManager.UIFactory.NewFrm_ProcurementGraph(BxDataSets.VVOrderTypeEnum.ot_SalesOrder, docEntry, docNum, salesOrderLineNumber, selectedRow, null);
                        break;

                    case MENU_Recommendations:
                        // Looks up the MRP scenarios linked to this order line. With none, a blue
                        // status message is shown and nothing opens.
                        BxPPSDataSet.MRPScenarioDataTable scenarios = this.App.BusinessTransactions.SOLReferences_QueryScenariosBySalesOrProductionOrderAndLine(
                                App.DBConnectionParams,
                                BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder,
                                docEntry,
                                salesOrderLineNumber);

                        
                        if (scenarios.Count > 0)
                        {
                            // For each scenario, its AbsEntry and a refresh object holding this
                            // form and the document number are written into the PostOffice, and
                            // the same menu item is activated. With several scenarios, the menu is
                            // activated once per scenario, each time after the previous criteria
                            // are overwritten.
                            foreach (BxPPSDataSet.MRPScenarioRow scenario in scenarios)
                            {
                                
                                this.App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_ScenarioAbsEntry =
                                    scenario.AbsoluteEntrySBO;
                                this.App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_SalesOrdersRefreshData =
                                    new BxPPSPostOffice.SalesOrdersRefreshData(this, docNum);
                                this.App.ActivateMenuItem("4368");
                            }
                        }
                        else
                            this.App.ShowBlueText(BxPPSLocalization.L.NoRecommendationFound);
                        break;

                    case MENU_ProblemReport:
                        this.App.ServiceManager.UIFactory.NewFrm_MTOProblemReport(
                            BxDataSets.VVOrderTypeEnum.ot_SalesOrder, 
                            docEntry, 
                            salesOrderLineNumber);
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion right menu events

        #region component management

        /// <summary>
        /// Copies a set of numeric properties of a form item (its size and position) to another item
        /// </summary>
        /// <param name="targetItem">Item to be modified</param>
        /// <param name="sourceItem">Source of the property values</param>
        private void CopyItemProperties(SAPbouiCOM.Item targetItem, SAPbouiCOM.Item sourceItem)
        {
            // The target comes first here, while CopyItemPropertiesPaneParams takes the source
            // first. Swapping the arguments would copy in the wrong direction without any error.
            targetItem.FromPane = sourceItem.FromPane;
            targetItem.ToPane = sourceItem.ToPane;
            targetItem.Left = sourceItem.Left;
            targetItem.Top = sourceItem.Top;
            targetItem.Height = sourceItem.Height;
            targetItem.Width = sourceItem.Width;
        }

        private void CopyItemPropertiesPaneParams(SAPbouiCOM.Item sourceItem, SAPbouiCOM.Item targetItem)
        {
            // Copies only the pane range, so an added item appears on the same folder panes as its
            // anchor.
            targetItem.FromPane = sourceItem.FromPane;
            targetItem.ToPane = sourceItem.ToPane;
        }

        private void InitializeComponentExtended()
        {
            // The flag is reset on every initialization, so detection depends only on the form
            // being built now.
            myOtherBXAddOnAlreadyHandlingMRPDate = false;

            // Anchor items 30 and 29 give the position, width and panes for the new label and edit
            // text.
            SAPbouiCOM.Item findLabel = this.SBOFormItems.Item("30"); // standard static label, it's always shown
            SAPbouiCOM.Item findPostingDate = this.SBOFormItems.Item("29"); // there is no corresponding UDO field, use this item as an anchor

            // A non-null result means the MRP date UID already exists on this form, so no items
            // are added and only the flag is set.
            if (this.FindItem(UID_MRPDATE) != null)
            {
                // another BxAddOn has already handled MRP Date on the Sales order UDO
                myOtherBXAddOnAlreadyHandlingMRPDate = true;
            }
            else
            {
                // place the static text label two rows below the anchor label
                SAPbouiCOM.Item newLabel = this.AddStaticText(
                    findLabel.Left,
                    findLabel.Top + 2 * findLabel.Height + 2,
                    BxPPSLocalization.L.MRPDate,
                    findLabel.Width);

                // edit text for MRP Date on the Sales order UDO,
                // 15 pixel narrower than the anchor edit text
                SAPbouiCOM.Item newEditText = this.AddEditText(
                    findPostingDate.Left,
                    findPostingDate.Top + 2 * findPostingDate.Height + 2,
                    findPostingDate.Width - 15,
                    UID_MRPDATE);

                // The MRP date lives in a form user data source of date type, not in the order's
                // DB table, so it is not saved with the document and must be cleared when another
                // record is shown.
                this.SBOFormUserDataSources.Add(UID_MRPDATEDATASOURCE, SAPbouiCOM.BoDataType.dt_DATE, 18);

                ((SAPbouiCOM.EditText)newEditText.Specific).DataBind.SetBound(
                    true, null, UID_MRPDATEDATASOURCE);

                newLabel.LinkTo = UID_MRPDATE;

                // copy pane params from the anchor to have the fields in the correct pane
                this.CopyItemPropertiesPaneParams(findPostingDate, newLabel);
                this.CopyItemPropertiesPaneParams(findPostingDate, newEditText);

                // Disabled, and made non-editable through the auto-managed attribute with -1 as
                // the mode argument. It is filled only by OnMRPCheckButtonPressed and cleared by
                // EmptyMRPDate.
                newEditText.Enabled = false;
                newEditText.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

                // Newer SBO versions get a 16x16 picture box; older ones get an image button 15
                // wide and as tall as the edit text. Example: anchor 29 at Left 200, Width 100
                // gives an edit text 85 wide at Left 200 and a button at Left 285. With Top 50 and
                // Height 15, the edit text sits at 50 + 2*15 + 2 = 82, and the picture at 81.
                if (App.DBConnectionParams.SBOVersion >= BxB1Wizard.BxSuppotedSBOVersions.sbov86HO2006_SP01)
                {
                    // add "MRP Check" button
                    // button is 16 px wide and high
                    SAPbouiCOM.Item newButton = this.SBOFormItems.Add(
                        UID_MRPCHECK,
                        SAPbouiCOM.BoFormItemTypes.it_PICTURE);

                    newButton.Width = 16;
                    newButton.Height = 16;

                    // placed right after the MRP Date edit text
                    newButton.Top = newEditText.Top - 1;
                    newButton.Left = newEditText.Left + newEditText.Width;
                    this.CopyItemPropertiesPaneParams(findPostingDate, newButton);

                    ((SAPbouiCOM.PictureBox)newButton.Specific).Picture = BxUtility.PathGetFullBxImagePath(this.App.DICompany._DICompany, "CFL88.bmp");
                    newButton.LinkTo = UID_MRPDATE;
                }
                else
                {
                    SAPbouiCOM.Item newButton = this.SBOFormItems.Add(
                        UID_MRPCHECK,
                        SAPbouiCOM.BoFormItemTypes.it_BUTTON);

                    newButton.Width = 15;
                    newButton.Height = newEditText.Height;
                    newButton.Top = newEditText.Top;
                    newButton.Left = newEditText.Left + newEditText.Width;
                    this.CopyItemPropertiesPaneParams(findPostingDate, newButton);

                    ((SAPbouiCOM.Button)newButton.Specific).Type = SAPbouiCOM.BoButtonTypes.bt_Image;
                    ((SAPbouiCOM.Button)newButton.Specific).Image = "SALESMAN";
                    newButton.LinkTo = UID_MRPDATE;
                }
            }
        }

        private DateTime GetPostingDateValue()
        {
            SAPbouiCOM.Item dateItem = this.SBOFormItems.Item(UID_POSTINGDATE);
            SAPbouiCOM.EditText theDateItem = (SAPbouiCOM.EditText)(dateItem.Specific);
            return BxCoreUtility.DateParse(theDateItem.Value);
        }

        /// <summary>
        /// Reads the header delivery date as shown in its edit text. Callers test the result with
        /// IsNullDate to detect an empty field.
        /// </summary>
        private DateTime GetDeliveryDateValue()
        {
            SAPbouiCOM.Item dateItem = this.SBOFormItems.Item(UID_DELIVERYDATE);
            SAPbouiCOM.EditText theDateItem = (SAPbouiCOM.EditText)(dateItem.Specific);
            return BxCoreUtility.DateParse(theDateItem.Value);
        }

        protected int GetDocumentNumber()
        {
            return GetFieldValueInt(UID_DocNumber);
        }

        /// <summary>
        /// Reads the date through ValueEx. A lookup failure is rethrown with a localized message
        /// naming the data source, and MinValue is returned only when Item yields null.
        /// </summary>
        private DateTime GetMRPDateValue()
        {
            try
            {
                SAPbouiCOM.UserDataSource UDS = this.SBOFormUserDataSources.Item(UID_MRPDATEDATASOURCE);
                if (UDS != null)
                    return BxCoreUtility.DateParse(UDS.ValueEx);
            }
            catch (Exception E)
            {
                throw new Exception(BxPPSLocalization.L.NoUserDataSourceFoundForFormat(UID_MRPDATEDATASOURCE), E);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Writes the date through ValueEx, formatted by DateToString, and wraps lookup failures
        /// the same way GetMRPDateValue does.
        /// </summary>
        private void SetMRPDateValue(DateTime date)
        {
            try
            {
                SAPbouiCOM.UserDataSource UDS = this.SBOFormUserDataSources.Item(UID_MRPDATEDATASOURCE);
                if (UDS != null)
                    UDS.ValueEx = BxCoreUtility.DateToString(date);
            }
            catch (Exception E)
            {
                throw new Exception(BxPPSLocalization.L.NoUserDataSourceFoundForFormat(UID_MRPDATEDATASOURCE), E);
            }
        }

        /// <summary>
        /// changes the color of the DeliveryDate field text to red
        /// if the DeliveryDateValue is less than the MRPDateValue
        /// or to black for the other way round
        /// </summary>
        private void SetDeliveryDateEditTextColor()
        {
            // The text turns red only when both dates are set and the delivery date is earlier.
            // For example, delivery on day 10 with an MRP date on day 12 turns red; equal dates,
            // or an MRP date equal to MinValue, leave it black.
            DateTime dd = GetDeliveryDateValue();
            DateTime md = GetMRPDateValue();
            int black = RGB_BLACK;

            if (!BxCoreUtility.IsNullDate(dd) && md != DateTime.MinValue)
            {
                if (dd < md)
                {
                    black = RGB_RED;
                }
            }

            SAPbouiCOM.Item dateItem = this.SBOFormItems.Item(UID_DELIVERYDATE);
            SAPbouiCOM.EditText theDateItem = (SAPbouiCOM.EditText)(dateItem.Specific);
            theDateItem.ForeColor = black;
        }

        private List<BxPPSBSMRP.MRPCheckItemEntry> GetItemListForMRPCheck()
        {
            // The start date comes from the header DB data source, not from an on-screen field.
            // Every entry built below shares it.
            DateTime startDate = BxCoreUtility.DateParse( // get SALESORDER  'startDate' fld from dbDS
                GetDBDSValue(BxCoreUtility.DBTableName(BxDataSets.Me.SalesOrders), BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders.StartDateColumn)));

            

            // The due date is fixed to the day after today, whatever the order's delivery date is.
            DateTime dueDate = DateTime.Today.AddDays(1);

            List<BxPPSBSMRP.MRPCheckItemEntry> resultList = new List<BxPPSBSMRP.MRPCheckItemEntry>();

            // Builds one entry per row with an item code and a positive quantity. For example,
            // rows (A, 5), (empty, 3) and (B, 0) yield only A.
            for (int i = 1; i <= Matrix.RowCount; i++)
            {
                string itemCode = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(UID_ITEM, i)).Value;
                decimal quant = BxCoreUtility.DecimalParse(((SAPbouiCOM.EditText)(Matrix.GetCellSpecific(UID_QUANTITY, i))).Value);

                string warehouse = null;
                // The warehouse is read only while its column is visible. A hidden column or an
                // empty cell gives a null warehouse in the entry.
                if (Matrix.Columns.Item(UID_WAREHOUSE).Visible) // may be not shown
                    warehouse = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(UID_WAREHOUSE, i)).Value;

                if (BxUIComponentBase.IsEmpty(itemCode) || quant <= 0)
                    continue;

                BxPPSBSMRP.MRPCheckItemEntry newEntry = new BxPPSBSMRP.MRPCheckItemEntry();
                newEntry.ItemCode = itemCode;
                newEntry.Quantity = quant;
                newEntry.Warehouse = BxUIComponentBase.IsEmpty(warehouse) ? null : warehouse;
                newEntry.DueDate = dueDate;
                newEntry.StartDate = startDate;
                newEntry.AllocationStrategy = BxDataSets.VVAllocationStrategyEnum.as_Normal;
                resultList.Add(newEntry);
            }

            return resultList;
        }

        /// <summary>
        /// Runs only in OK mode and only when the status column equals the released status string.
        /// With no qualifying lines, an error is shown and mrpDate stays NULL_Date, which is still
        /// written to the field. Otherwise the MRP check returns the date through its out
        /// parameter. The colour is then refreshed, and a report opens if statistics were
        /// collected.
        /// </summary>
        private void OnMRPCheckButtonPressed()
        {
            if (this.FormMode == BxLib.BxFormMode.fm_OK_MODE)
            {

                // MRP Check is not available when the document has a 'closed' status
                if (GetDBDSValue(BxCoreUtility.DBTableName(BxDataSets.Me.SalesOrders), BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders.DocStatusColumn)) // get 'docStatusColumn' from dbDS
                    == BxPPSDataSet.VVSalesOrderStatus.ToString(BxPPSDataSet.VVSalesOrderStatusEnum.usp_Released))
                {
                    DateTime mrpDate = BxCoreUtility.NULL_Date;

                    List<BxPPSBSMRP.MRPCheckItemEntry> itemList = GetItemListForMRPCheck();
                    BxPPSMRPStatistics stat = null;
                    if (itemList.Count == 0)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.MRPCheckNeeds1OrMoreItemsInMatrix);
                    }
                    else
                    {
                        {
                            // Statistics are created only when the reasoning allocator option is
                            // on. Otherwise null is passed and no allocation report opens.
                            if (App.ReasoningProdOrderAllocator)
                                stat = new BxPPSMRPStatistics(this.App.DIApplication, true);
                            ServiceManager.OpenBxPPSBSMRP().RunMRPCheckWithProgressBar(App, itemList, out mrpDate, stat);
                        }
                    }

                    SetMRPDateValue(mrpDate);
                    SetDeliveryDateEditTextColor();

                    if (stat != null)
                       App.ServiceManager.UIFactory.NewFrm_AllocationReport(stat.GetAllLogEntries());

                }
                else
                {
                    App.ShowBlueText(BxPPSLocalization.L.SalesQuotationIsClosed);
                }
            }
            else
                App.ShowBlueText(BxPPSLocalization.L.MustBeInOKModeToCalculate);
        }

        /// <summary>
        /// Hidden columns containing references to documents that have to be removed
        /// on duplicate
        /// </summary>
        protected List<DataColumn> MTOTechnicalFieldsToEmptyOnDuplicate
        {
            get
            {
                // A new list is built on every access, so callers may change it. It holds the
                // manual planning flag, the MTO scenario, and the production order, purchase
                // order, purchase quotation and purchase request references.
                List<DataColumn> technicalFields = new List<DataColumn>();
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.ManualPlanningColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.MTOScenarioColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.ProductionOrderDocEntryColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.ProductionOrderDocNumberColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseOrderDocEntryColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseOrderDocNumberColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseOrderLineNumberColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseQuotationDocEntryColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseQuotationDocNumberColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseQuotationLineNumberColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseRequestDocEntryColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseRequestDocNumberColumn);
                technicalFields.Add(BxDataSets.Me.SalesOrders_Lines.PurchaseRequestLineNumberColumn);

                return technicalFields;
            }
        }

        /// <summary>
        /// Clears 1 or more user-defined columns. Columns are specified by mtoColumns matrix.
        /// Builds a list of the rows we have to clear and then loops each column to clear it
        /// if it is modifiable.
        /// </summary>
        /// <param name="doFreeze"></param>
        /// <returns></returns>
        protected virtual bool EmptyMTOFieldsInMatrix(bool doFreeze)
        {
            // Marks the rows whose type combo has an empty selection. Then, for each user-defined
            // MTO column that is visible and editable, it resets those rows. Any exception makes
            // it return false, and the form is always unfrozen in finally.
            bool retVal = true;
            try
            {
                base.Freeze();
                

                int rowCount = Matrix.RowCount;
                //Create a dictionary of the Row Number/Row Identifier(empty) that we want to clear
                Dictionary<int, string> rowsToClear = new Dictionary<int, string>();
                //Get the row identifier column
                SAPbouiCOM.Column typeCol = Matrix.Columns.Item(UID_TYPE);
                //Loop thru each row and see what the row identifier column contains in this row
                for (int row = 1; row <= rowCount; row++)
                {
                    // Only rows with no type selected are cleared; rows with a type keep their
                    // values. For example, in three rows where only row 2 has a type, rows 1 and 3
                    // are cleared.
                    object theCell = typeCol.Cells.Item(row).Specific;
                    //See if the row identifier column has a value inputed in this row.
                    //If it doesn't then we want to clear this row.
                    if (BxCoreUtility.IsEmpty(((SAPbouiCOM.ComboBox)theCell).Selected.Value))
                    {
                        rowsToClear.Add(row, "");
                    }
                }

                //Loop thru each mto user-defined column and check if it is editable and visible.
                //If both are true then we will clear all the rows(specified in rowsToClear) in this column

                foreach (DataColumn mtoCol in MTOTechnicalFieldsToEmptyOnDuplicate)
                {
                    // Non-user-defined columns are skipped. So is any column that is hidden or
                    // read-only, which is why duplication depends on the column settings that
                    // CheckMTOColumnsVisibleAndEditable reports.
                    if (BxCoreUtility.IsUserDefinedField(mtoCol))
                    {
                        typeCol = Matrix.Columns.Item(BxCoreUtility.DBColumnName(mtoCol));

                        if (typeCol.Visible && typeCol.Editable)
                        {
                            for (int row = 1; row <= rowCount; row++)
                            {
                                if (rowsToClear.ContainsKey(row))
                                {

                                    object theCell = typeCol.Cells.Item(row).Specific;
                                    // Boolean fields shown as combos are reset by selecting value
                                    // N, and edit texts are set to empty. Other combos are left
                                    // untouched.
                                    if (BxCoreUtility.IsBoolColumn(mtoCol) && theCell is SAPbouiCOM.ComboBox)
                                        ((SAPbouiCOM.ComboBox)theCell).Select("N", SAPbouiCOM.BoSearchKey.psk_ByValue);
                                    else if (theCell is SAPbouiCOM.EditText)
                                        ((SAPbouiCOM.EditText)theCell).Value = "";

                                }
                            }
                        }
                    }

                }
                
            }
            catch (Exception)
            {
                retVal = false;
            }
            finally
            {
                base.UnFreeze();
            }
            return retVal;
        }

        /// <summary>
        /// Remembers the MTO scenario cell value when focus enters it, before any edit, so
        /// ItemEvent_Validate can put it back. Rows beyond RowCount are ignored.
        /// </summary>
        public override void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_GotFocus(eventData, bubbleEvent);

            if (!eventData.BeforeAction && bubbleEvent.Value)
            {
                if(eventData.ColUID == BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders_Lines.MTOScenarioColumn) && 
                    eventData.Row <= this.Matrix.RowCount)
                {
                    myLastMTOScenarioValue = ((SAPbouiCOM.EditText)((SAPbouiCOM.CellPosition)this.Matrix.Columns.Item(BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders_Lines.MTOScenarioColumn)).Cells.Item(eventData.Row)).Specific).Value;
                }
            }
        }

        /// <summary>
        /// After the action, the delivery date field is recoloured. Otherwise, a pending duplicate
        /// clears the MTO fields. Then, outside add mode, a changed MTO scenario is reverted when
        /// its line has references. The base handler runs last, for before and after events alike.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_DELIVERYDATE)
                {
                    SetDeliveryDateEditTextColor();
                }
                else if (myHasBeenDuplicated)
                {
                    // The clearing happens on the first validate after duplication, not in
                    // MenuEvent_Duplicate. The flag is set again on failure, so the next validate
                    // retries.
                    myHasBeenDuplicated = false;
                    bool retVal = this.EmptyMTOFieldsInMatrix(true);
                    if(!retVal)
                        myHasBeenDuplicated = true;
                }

                // MTO Scenario modification is disabled for orders having MTO Items compiled or purchase order line references.
                // This check is performed only in ok, find or update mode, as on add mode the purchase order line references
                // are always unavailable
                if(this.FormMode != BxFormMode.fm_ADD_MODE)
                {
                    if (eventData.ColUID == BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders_Lines.MTOScenarioColumn) && 
                    eventData.Row <= this.Matrix.RowCount)
                    {
                        int docEntry = BxCoreUtility.IntParse(
                            GetDBDSValue(BxCoreUtility.DBTableName(BxDataSets.Me.SalesOrders), 
                            BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders.DocEntrySBOColumn)));
                        int lineNum = -1;
                        try
                        {
                            // The matrix row is 1-based and the DB data source offset is 0-based,
                            // hence Row - 1: row 3 reads offset 2. A parse or lookup failure
                            // leaves lineNum at -1 and skips the check.
                            lineNum = BxCoreUtility.IntParse(
                                GetDBDSValue(BxCoreUtility.DBTableName(BxDataSets.Me.SalesOrders_Lines), 
                                BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders_Lines.LineNumSBOColumn), eventData.Row - 1)); // we are checking the OLD VALUE, just passed, so the 'checked' line changes
                        }
                        catch (Exception)
                        {
                            
                        }
                        if (lineNum >= 0)
                        {
                            // Queries the references of this one line. Any row with a non-empty
                            // production or purchase order DocEntry blocks the scenario change.
                            BxDataSets.OrderRecomTopOrderLinesReferenceDataTable topOrderRefs = App.BusinessTransactions.SOLReferences_QueryBySalesOrProductionOrderAndLine(
                                App.DBConnectionParams, BxDataSets.VVOrderTypeEnum.ot_SalesOrder, docEntry, lineNum, true);
                            bool hasPOReferences = false;
                            foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow r in topOrderRefs)
                            {
                                if (!BxCoreUtility.IsEmpty(r.ProductionOrderDocEntry) ||
                                    !BxCoreUtility.IsEmpty(r.PurchaseOrderDocEntry))
                                {
                                    hasPOReferences = true;
                                    break;
                                }
                            }
                            if (hasPOReferences)
                            {
                                // reset the cell to the previous value, modification is not allowed
                                string newValue = ((SAPbouiCOM.EditText)((SAPbouiCOM.CellPosition)this.Matrix.Columns.Item(BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders_Lines.MTOScenarioColumn)).Cells.Item(eventData.Row)).Specific).Value;
                                // The cached value is written back only when it differs, so
                                // focusing and leaving without an edit shows no message.
                                if (newValue != myLastMTOScenarioValue)
                                {
                                    ((SAPbouiCOM.EditText)((SAPbouiCOM.CellPosition)this.Matrix.Columns.Item(BxCoreUtility.DBColumnName(BxDataSets.Me.SalesOrders_Lines.MTOScenarioColumn)).Cells.Item(eventData.Row)).Specific).Value = myLastMTOScenarioValue;
                                    App.ShowBlueText(BxPPSLocalization.L.MTOScenarioCannotBeModifiedForRowsHavingProcurementOrders);
                                }
                            }
                        }
                    }
                }

            }
            base.ItemEvent_Validate(eventData, bubbleEvent);
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Before the OK button acts in add or update mode with production base enabled,
            // delivery dates are checked. If bubbleEvent is false afterwards, the method returns
            // without calling the base handler.
            if (ValmeTor.ModuleSettings.ProductionBaseEnabled
                &&
                (eventData.BeforeAction &&
                 eventData.ItemUID == OKButtonID &&
                 (FormMode == BxFormMode.fm_ADD_MODE || FormMode == BxFormMode.fm_UPDATE_MODE)
                )
                )
            {
                // delivery dates are validated here, as an add-on with PPS features is the only case
                // when we want to work with delivery dates in this way.
                ValidateSalesOrder(bubbleEvent);
                if (!bubbleEvent.Value)
                    return;
            }

            // After the action, a press on the MRP check item runs the check, unless another
            // add-on owns the MRP date item.
            if (!myOtherBXAddOnAlreadyHandlingMRPDate && !eventData.BeforeAction && eventData.ItemUID == UID_MRPCHECK)
            {
                OnMRPCheckButtonPressed();
            }

            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        protected void ValidateSalesOrder(BxLib.BxBubbleEvent bubbleEvent)
        {
            // Nothing is checked when the header delivery date is empty.
            DateTime deliveryDate = GetDeliveryDateValue();

            if (BxCoreUtility.IsNullDate(deliveryDate))
                return;

            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)this.SBOFormItems.Item(UID_Matrix).Specific;

            // Visits rows 1 to RowCount - 1. For each line, it parses the ready-for-delivery cell
            // as yyyyMMdd and shows a blue warning for every line later than the header date, for
            // example a header on day 10 and a line ready on day 12. bubbleEvent is not changed
            // here, so the save goes on.
            for (int i = 1; i < matrix.RowCount; i++)
            {
                string readyForDelivery = ((SAPbouiCOM.EditText)
                    ((SAPbouiCOM.CellPosition)matrix.Columns.
                    Item(BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.SalesOrders_Lines.ReadyForDeliveryColumn)).
                    Cells.Item(i)).Specific).Value;

                DateTime readyForDeliveryDate = BxCoreUtility.DateParse(readyForDelivery, "yyyyMMdd");

                if (!BxCoreUtility.IsNullDate(readyForDeliveryDate) &&
                    readyForDeliveryDate > deliveryDate)
                {
                    App.ShowBlueText(BxPPSLocalization.L.ReadyForDeliveryDateIsLaterThanSalesOrderDeliveryDate);
                }
            }
        }

        #endregion item events

        #region data events

        /// <summary>
        /// Clears the MRP Date field
        /// </summary>
        protected virtual void EmptyMRPDate()
        {
            ((SAPbouiCOM.EditText)this.FindItem(UID_MRPDATE).Specific).Value = "";
        }

        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            // After the add, with bubbleEvent still true, the MRP date is cleared whether or not
            // the add succeeded. The recommendation clean-up runs only on success.
            base.FormDataEvent_Add(eventData, bubbleEvent);

            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();

                if(eventData.ActionSuccess)
                {
                    // remove 1) X flags from recommendations, 2) scenario, 3) posponed recommendations actions
                    DeselectQuoteItemPropertyX(); // update the lines: since BO has already been cleared
                    RemoveSalesQuotationRecommendationData(); 
                    
                    // we DO NOT need to break eventual relation between recommendations and purchase quote since the quote saved on the db will be 
                    // ADDED as a new row in reference table, the old one should STILL exist.
                }
            }
        }

        public override void FormDataEvent_Load(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            // Clears the MRP date, which was computed for the record shown before, and below drops
            // any pending duplicate clearing.
            base.FormDataEvent_Load(eventData, bubbleEvent);

            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
            }

            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                myHasBeenDuplicated = false;  // we have load a new form, previously duplicated or not, it doesn't matter -- load is called after the menu pressed.
            }
        }

        public override void FormDataEvent_Update(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            // Clears the MRP date after an update, so a date computed before the update is not
            // left on screen.
            base.FormDataEvent_Update(eventData, bubbleEvent);

            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
            }
        }

        #endregion data events

        #region menu events

        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Entering add mode starts a new document: the MRP date and any pending duplicate flag
            // are reset.
            base.MenuEvent_AddMode(eventData, bubbleEvent);

            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
                myHasBeenDuplicated = false;
            }
        }

        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Find mode resets the MRP date and the duplicate flag in the same way as add mode.
            base.MenuEvent_FindMode(eventData, bubbleEvent);
            
            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
                myHasBeenDuplicated = false;				
            }  
        }

        public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Only raises the flag. EmptyMTOFieldsInMatrix blanks the MTO columns on the next
            // ItemEvent_Validate, unless add mode, find mode or a load cancels it first.
            base.MenuEvent_Duplicate(eventData, bubbleEvent);

            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                myHasBeenDuplicated = true;
            }
        }

        #endregion menu events

        #endregion bubble events
    }
}
