/*
 * Lets a user filter production data collection (PDC) bookings, list the matches in a grid, and
 * then fix, undo or reprocess the selected ones. The filters are employee, identification code,
 * work center, operation, item, a production order range with series, an operation ID range, a
 * date/time range, and errors-only and hide-undone flags. Pressing a row in the bookings grid
 * stores the selected booking codes in myPDCBookingCodes and fills the material, product and, when
 * UseOperationParamsForPDC is set, operation parameter grids. The Modify, Undo and Redo inventory
 * transaction actions work on that stored list. Each action ends with a reload that either clears
 * the selection or restores it. The series of the two production order fields is tracked so that
 * choose-from-list filtering and link buttons resolve document numbers within a series.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using BxLib;
using BxLibCore;

using ValmeTor.BusinessObjectFramework;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxPPSBOImplementations;
using BxPPSBLLModules;

using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// A screen built entirely in code on top of BxPPSFormDA; it reacts to SBO item events by
    /// overriding the base event handlers and calling the base first in most of them.
    /// </summary>
    public class Frm_PDCAdministration : BxPPSFormDA
    {
        /// <summary>
        /// Form type code passed to the base constructor to identify this form.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSPDCAd";

        /// <summary>
        /// Hides the base App with the same instance cast to ValmeTor, so the members below can
        /// reach ServiceManager, BLLModulesManager and the SBO and DI applications without casting.
        /// </summary>
        protected new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        /// <summary>
        /// Unique item IDs for the filter fields; UID_PRODOCNUMFROM and UID_PRODOCNUMTO also serve
        /// as the IDs of the choose-from-lists fetched in ItemEvent_ChooseFromList.
        /// </summary>
        public const string UID_PRODOCNUMFROM = "BXPPSPOF";
        public const string UID_PRODOCNUMTO = "BXPPSPOT";
        public const string UID_PROOPIDFROM = "BXPPSOPFR";
        public const string UID_PROOPIDTO = "BXPPSOPTO";
        public const string UID_DATEFROM = "BXPPSDAFR";
        public const string UID_DATETO = "BXPPSDATO";
        public const string UID_TIMEFROM = "BXPPSTIFR";
        public const string UID_TIMETO = "BXPPSTITO";
        public const string UID_ERRORSONLY = "BXPPSERRON";
        public const string UID_HIDEUNDONE = "BXPPSUNDON";

        /// <summary>
        /// Button item IDs, matched in ItemEvent_ItemPressed and moved as a group in
        /// AfterLoadCompleted.
        /// </summary>
        public const string UID_BTRELOAD = "BXPPSRELOA";
        public const string UID_BTREDOINVTRX = "BXPPSREDO";
        public const string UID_BTUNDO = "BXPPSUNDO";
        public const string UID_BTUNPROCESSED = "BXPPSUNPRC";
        public const string UID_BTCLOSE = "BXPPSCLOSE";
        public const string UID_BTMODIFY = "BXPPSMOD";

        /// <summary>
        /// UID_IDENTIFICATIONCODE is the edit field whose validation fills the other filters in
        /// ItemEvent_Validate.
        /// </summary>
        public const string UID_ITEMCODE = "BXPPSITCD";
        public const string UID_IDENTIFICATIONCODE = "BXPPSIDCD";

        /// <summary>
        /// Filter field sets created in InitializeComponent; their current values are read by
        /// OnReloadButtonPressed as query parameters.
        /// </summary>
        protected BxPPSEmployeeFKFieldSet myEmployeeFKFieldSet;
        protected BxPPSWorkCenterFKFieldSet myWorkCenterFKFieldSet;
        protected BxPPSItemFKFieldSet myOperationFKFieldSet;
        protected BxPPSItemFKFieldSet myItemFKFieldSet; // to filter by line with Item

        /// <summary>
        /// Start and end of the production order document number range; each field set also carries
        /// a series combo box that qualifies the number.
        /// </summary>
        protected BxPPSProdOrderFKFieldSet myProdOrderFromFKFieldSet;

        protected BxPPSProdOrderFKFieldSet myProdOrderToFKFieldSet;

        /// <summary>
        /// Each date field set also has a time part, read through RightValueAsTime when querying.
        /// </summary>
        protected BxPPSDateTimeFieldSet myDateFromFieldSet;
        protected BxPPSDateTimeFieldSet myDateToFieldSet;

        protected BxLabeledItem myIdentificationCode;

        protected BxLabeledItem myPrOOpIDFromItem;
        protected BxLabeledItem myPrOOpIDToItem;

        protected BxLabeledItem myErrorsOnlyItem;
        protected BxLabeledItem myHideUndoneItem;

        /// <summary>
        /// The operation parameters grid is created only when UseOperationParamsForPDC is on and
        /// stays null otherwise, so every use of it is guarded by the same config flag.
        /// </summary>
        protected Grd_PDCBookings myGridBookings;
        protected Grd_PDCMaterials myGridMaterials;
        protected Grd_PDCProducts myGridProducts;
        protected Grd_PDCOperationParameters myGridOperationParameters;

        /// <summary>
        /// Column UID of the bookings grid row header, clicked in code to make a data cell press
        /// select the whole row.
        /// </summary>
        public const string ROWSHEADER = "RowsHeader";

        /// <summary>
        /// Passes a sizable border, the form type code and the localized title to the base; all
        /// items are added later in InitializeComponent.
        /// </summary>
        public Frm_PDCAdministration(BxLib.BxApplication app) :
            base(app, BxLib.BxFormBorderStyle.fbs_Sizable, FORM_TYPE_CODE, BxPPSLocalization.L.PDCBookingsAdministration, 1000, 600, 6, null, null) { ;}

        /// <summary>
        /// Builds the upper left filter box, then the production order and operation ID box, then
        /// the date and flag box, then the bookings grid, then the detail grids, and finally the
        /// six bottom buttons, calling the base last so it sees every item. An empty entry is added
        /// to both series combos only when the form is not loaded from SRF, but it is selected in
        /// both cases, so no series filter is active at start. With UseOperationParamsForPDC on,
        /// the materials and products grids use 4 layout columns and the operation parameters grid
        /// gets the remaining 6 - 4 = 2; otherwise the two grids use all 6.
        /// </summary>
        public override void InitializeComponent()
        {
            SBOForm.AutoManaged = false; // Il faut gérer la procédure de saisie manuellement sinon on a des plantages car des événements sont déclenchés alors que le formulaire n'est pas complètement chargé
            SupportedModes = 0;

            // on construit le coin en haut à gauche
            BxItemBox boxLeft = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5));
            myEmployeeFKFieldSet = AddEmployeeFKFieldSet(boxLeft, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn),
                                                                  BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn),
                                                                  BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, false), true, false);
            myIdentificationCode = boxLeft.AddLabeledEditText(BxPPSLocalization.L.IdentificationCode, UID_IDENTIFICATIONCODE);
            myWorkCenterFKFieldSet = AddWorkCenterFKFieldSet(boxLeft, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn),
                                                                      BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn),
                                                                      BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, false),
                                                                      true, false);
            myOperationFKFieldSet = AddItemFKFieldSet(boxLeft, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn),
                                                               BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn),
                                                               BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, false),
                                                               true, false, true);
            myItemFKFieldSet = AddItemFKFieldSet(boxLeft, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn),
                                                          BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Items.ItemNameSBOColumn),
                                                          BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.Items.ItemCodeSBOColumn, false), true, false);
            // On construit le coin en haut à droite
            BxItemBox boxRight = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));

            myProdOrderFromFKFieldSet = AddProdOrderFKFieldSet(boxRight, UID_PRODOCNUMFROM, BxPPSLocalization.L.PrOrdNoFrom, true, false, false);
            myProdOrderToFKFieldSet = AddProdOrderFKFieldSet(boxRight, UID_PRODOCNUMTO, BxPPSLocalization.L.PrOrdNoTo, true, false, false);

            // On ajoute un <Pas de filtre> dans celles-ci
            if (!LoadedFromSRF)
                myProdOrderFromFKFieldSet.SeriesComboBox.ValidValues.Add(EMPTY_STRING, EMPTY_STRING);

            myProdOrderFromFKFieldSet.SeriesComboBox.Select(EMPTY_STRING, SAPbouiCOM.BoSearchKey.psk_ByValue);

            if (!LoadedFromSRF)
                myProdOrderToFKFieldSet.SeriesComboBox.ValidValues.Add(EMPTY_STRING, EMPTY_STRING);

            myProdOrderToFKFieldSet.SeriesComboBox.Select(EMPTY_STRING, SAPbouiCOM.BoSearchKey.psk_ByValue);

            myPrOOpIDFromItem = boxRight.AddLabeledEditText(BxPPSLocalization.L.PrOrdOpIDFrom, UID_PROOPIDFROM, 2, BxLinkedObject.None, UID_PROOPIDFROM, null, BxDataType.String, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Items.ItemCodeSBOColumn));
            myPrOOpIDToItem = boxRight.AddLabeledEditText(BxPPSLocalization.L.PrOrdOpIDTo, UID_PROOPIDTO, 2, BxLinkedObject.None, UID_PROOPIDTO, null, BxDataType.String, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Items.ItemCodeSBOColumn));

            BxItemBox box3 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));

            myDateFromFieldSet = AddDateTimeFieldSet(box3, UID_DATEFROM, UID_TIMEFROM, BxPPSLocalization.L.DateTimeFrom, true, false);
            myDateToFieldSet = AddDateTimeFieldSet(box3, UID_DATETO, UID_TIMETO, BxPPSLocalization.L.DateTimeTo, true, false);
            myErrorsOnlyItem = box3.AddLabeledCheckbox(BxPPSLocalization.L.ErrorsOnly, UID_ERRORSONLY, UID_ERRORSONLY);
            myHideUndoneItem = box3.AddLabeledCheckbox(BxPPSLocalization.L.HideUndone, UID_HIDEUNDONE, UID_HIDEUNDONE);

            myGridBookings = new Grd_PDCBookings(App, this, new BxLayoutConditions(6, true, 5), 10);
            myGridBookings.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Single;

            int gridColumnCount = 6;
            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                gridColumnCount = 4;

            myGridMaterials = new Grd_PDCMaterials(App, this, new BxLayoutConditions(gridColumnCount, true, 5), 7);
            myGridProducts = new Grd_PDCProducts(App, this, new BxLayoutConditions(gridColumnCount, true, 5), 7);

            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                myGridOperationParameters = new Grd_PDCOperationParameters(App, this, new BxLayoutConditions(6 - gridColumnCount, false, 5), 16);

            ExpectedBottomButtons = 6;
            
            AddButton(BxPPSLocalization.L.Reload, UID_BTRELOAD);
            AddButton(BxPPSLocalization.L.RedoInvTr, UID_BTREDOINVTRX);
            AddButton(BxPPSLocalization.L.Modify, UID_BTMODIFY);
            AddButton(BxPPSLocalization.L.SetToUnprocessed, UID_BTUNPROCESSED);
            AddButton(BxPPSLocalization.L.Undo, UID_BTUNDO);
            AddButton(BxPPSLocalization.L.Close, UID_BTCLOSE);

            base.InitializeComponent();
        }

        /// <summary>
        /// Last known series for each production order field, set when a number is picked from a
        /// list or typed in; only the link buttons in ItemEvent_Click read these, while reload and
        /// list filtering read the combo directly.
        /// </summary>
        private int myProductionOrderFromSeries = BxCoreUtility.NULL_Int;
        private int myProductionOrderToSeries = BxCoreUtility.NULL_Int;

        /// <summary>
        /// Reads the Value of the selected entry in the "from" series combo and converts it to an
        /// int.
        /// </summary>
        private int GetCurrentSeriesProductionOrderFrom()
        {
            return ((SAPbouiCOM.IValidValue)myProdOrderFromFKFieldSet.SeriesComboBox.Selected).Value.ToInt();
        }

        /// <summary>
        /// Same as GetCurrentSeriesProductionOrderFrom, for the "to" series combo.
        /// </summary>
        private int GetCurrentSeriesProductionOrderTo()
        {
            return ((SAPbouiCOM.IValidValue)myProdOrderToFKFieldSet.SeriesComboBox.Selected).Value.ToInt();
        }

        /// <summary>
        /// After a pick from a list, stores the series currently selected for whichever production
        /// order field the list belonged to, so the link button later looks the order up in that
        /// series.
        /// </summary>
        public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
        {
            base.OnCFLElementsPicked(result, context);

            if (context.ItemUID == myProdOrderFromFKFieldSet.DataEntryItemUniqueID)
            {
                myProductionOrderFromSeries = GetCurrentSeriesProductionOrderFrom();
            }
            else if (context.ItemUID == myProdOrderToFKFieldSet.DataEntryItemUniqueID)
            {
                myProductionOrderToSeries = GetCurrentSeriesProductionOrderTo();
            }
        }

        /// <summary>
        /// Before a production order list opens, rebuilds its conditions from the series combo, so
        /// the list only shows orders of that series.
        /// </summary>
        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == myProdOrderFromFKFieldSet.DataEntryItemUniqueID)
                {
                    SAPbouiCOM.ChooseFromList cfl = myProdOrderFromFKFieldSet.SBOFormChooseFromLists.Item(UID_PRODOCNUMFROM);

                    SAPbouiCOM.Conditions conds = cfl.GetConditions();
                    // Loading an empty conditions document discards any condition left from an
                    // earlier opening, so the series filter never piles up.
                    conds.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    int series = GetCurrentSeriesProductionOrderFrom();
                    // A condition is added only for a positive series; for example series 12 gives
                    // Series = "12", while a zero or negative value leaves the list unfiltered.
                    if (series > 0)
                    {
                        SAPbouiCOM.Condition cond = conds.Add();
                        cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                        cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        cond.CondVal = series.ToString();
                        cond.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                    }

                    // Writes the rebuilt conditions back to the list before it opens.
                    cfl.SetConditions(conds);
                }
                else if (eventData.ItemUID == myProdOrderToFKFieldSet.DataEntryItemUniqueID)
                {
                    SAPbouiCOM.ChooseFromList cfl = myProdOrderToFKFieldSet.SBOFormChooseFromLists.Item(UID_PRODOCNUMTO);

                    SAPbouiCOM.Conditions conds = cfl.GetConditions();
                    conds.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    int series = GetCurrentSeriesProductionOrderTo();
                    if (series > 0)
                    {
                        SAPbouiCOM.Condition cond = conds.Add();
                        cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                        cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        cond.CondVal = series.ToString();
                        cond.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                    }

                    cfl.SetConditions(conds);
                }
            }
        }

        /// <summary>
        /// Handles the link arrows of the production order fields before SBO does.
        /// </summary>
        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Click(eventData, bubbleEvent);

            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == myProdOrderFromFKFieldSet.LinkedButtonUniqueID)
                {
                    // Cancels the default link action so only the lookup below decides which form
                    // opens.
                    bubbleEvent.Value = false;

                    // Looks the order up by document number and the stored series rather than the
                    // combo, then opens the standard SBO production order form by its absolute
                    // entry; if no order matches, nothing opens.
                    BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries
                        (App.DBConnectionParams, myProdOrderFromFKFieldSet.ValueAsInt, myProductionOrderFromSeries);

                    if (prodOrder != null)
                        App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, null, prodOrder.AbsoluteEntrySBO.ToString());
                }
                else if (eventData.ItemUID == myProdOrderToFKFieldSet.LinkedButtonUniqueID)
                {
                    bubbleEvent.Value = false;

                    BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries
                        (App.DBConnectionParams, myProdOrderToFKFieldSet.ValueAsInt, myProductionOrderToSeries);

                    if (prodOrder != null)
                        App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, null, prodOrder.AbsoluteEntrySBO.ToString());
                }
            }
        }

        /// <summary>
        /// Keeps the stored series in line when a document number is entered and resolved to an
        /// order; po is dereferenced, so it must not be null here.
        /// </summary>
        public override void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
        {
            base.OnProdOrderDocNumChanged(uid, po);

            if (uid == myProdOrderFromFKFieldSet.DataEntryItemUniqueID)
            {
                myProductionOrderFromSeries = po.SeriesSBO;
            }
            else if (uid == myProdOrderToFKFieldSet.DataEntryItemUniqueID)
            {
                myProductionOrderToSeries = po.SeriesSBO;
            }
        }

        /// <summary>
        /// Gives the series the list query should use for either production order field; any other
        /// edit field falls back to the base answer.
        /// </summary>
        public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            if (myProdOrderFromFKFieldSet.DataEntryItemUniqueID == editTextUID)
            {
                return GetCurrentSeriesProductionOrderFrom();
                
            }
            else if (myProdOrderToFKFieldSet.DataEntryItemUniqueID == editTextUID)
            {
                return GetCurrentSeriesProductionOrderTo();
            }
            else return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
        }
        protected override void OnLoadCompleted()
        {
            // Items are only changed when the form was built in code; items from an SRF keep their
            // saved AffectsFormMode, and the loop runs before the base completes loading.
            if (!LoadedFromSRF)
            {
                // On met tous les affectsformmode à false
                foreach (SAPbouiCOM.Item item in SBOFormItems)
                {
                    item.AffectsFormMode = false;
                }
            }
            
            base.OnLoadCompleted();
        }

        protected override void AfterLoadCompleted()
        {
            // Runs the base first, then applies saved form preferences to the bookings grid by its
            // matrix ID.
            base.AfterLoadCompleted();

            EnableFormPreferencesForMatrixID("GRDPDCBOOK");

            // Undo needs both the PDCAllowUndo setting and full access to the PDC undo permission.
            bool canUndoBooking = App.ServiceManager.ConfigService.PDCAllowUndo && BxPermissions.IsFullAccess(BxPermissions.GetCurrentUserPermission(App, BxPPSPermissions.PERM_BxPPSPDCUndo));
            
            FindItem(UID_BTUNDO).Visible = canUndoBooking;
            // With Undo hidden, Close takes Undo's left position so no gap is left in the button
            // row.
            if (!canUndoBooking)
                FindItem(UID_BTCLOSE).Left = FindItem(UID_BTUNDO).Left;

            // Hide-undone starts checked, so the query excludes undone bookings until the user
            // clears it (reload passes its negation).
            myHideUndoneItem.ValueAsBool = true;

            // A difference of more than 20 between outer and client width is taken as a vertical
            // scrollbar being shown. Shrinking the client height by 1 and then restoring the outer
            // size forces the layout to be recomputed. The buttons are then put at ClientHeight
            // minus button height minus 14; for example 560 - (19 + 14) = 527.
            if (SBOForm.Width - SBOForm.ClientWidth > 20)
            { // si le scrollbar vertical prend 20 pixel d?espace, alors on a un probl?me, on adapte
                int height = SBOForm.Height;
                int width = SBOForm.Width;
                SBOForm.ClientHeight = SBOForm.ClientHeight - 1; //pour it?ration forc?eS
                SBOForm.Height = height;
                SBOForm.Width = width;

                int top = SBOForm.ClientHeight - (FindItem(UID_BTRELOAD).Height + 14);

                FindItem(UID_BTRELOAD).Top = top;
                FindItem(UID_BTREDOINVTRX).Top = top;
                FindItem(UID_BTMODIFY).Top = top;
                FindItem(UID_BTUNPROCESSED).Top = top;                
                FindItem(UID_BTUNDO).Top = top;
                FindItem(UID_BTCLOSE).Top = top;
            }
        }

        /// <summary>
        /// Called after each grid fill in OnPDCBookingSelected and OnReloadButtonPressed so UDF
        /// columns stay disabled on freshly filled grids.
        /// </summary>
        public virtual void DisableUDFColumns()
        {
            myGridBookings.DisableUDFColumns();

            myGridMaterials.DisableUDFColumns();
            myGridProducts.DisableUDFColumns();

            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                myGridOperationParameters.DisableUDFColumns();
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Acts only after validation, when the identification code value is final.
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_IDENTIFICATIONCODE)
                {
                    string identificationCode = myIdentificationCode.ValueAsString;

                    // Fills the filters from an identification code, in this order: split it into
                    // production order entry, line number and work center; load the order with its
                    // lines; find the line; load that line's operation. If any step fails or finds
                    // nothing, the filters are left as they were and no message is shown.
                    if (!identificationCode.IsEmpty())
                    {
                        int prodOrderDocEntry, prodOrderLineNum;
                        string workCenterCode;
                        if (Fdr_PDCWizardWorkCenterSelection.SplitIdentificationCodeToProdOrderDocEntryAndLineNumAndWorkCenter(App, identificationCode, out prodOrderDocEntry, out prodOrderLineNum, out workCenterCode))
                        {
                            BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntryWithProdOrderLine(App.DBConnectionParams, prodOrderDocEntry);
                            if (prodOrder != null)
                            {
                                // On va chercher l?op?ration qui correspond ? la ligne concern?e
                                BxPPSDataObjectSet.ProductionOrders_LinesObjectRow prodOrderLine = null;
                                // The first line whose LineNumberSBO equals the decoded line
                                // number wins.
                                foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in prodOrder.ProductionOrders_Lines)
                                {
                                    if (line.LineNumberSBO == prodOrderLineNum)
                                    {
                                        prodOrderLine = line;
                                        break;
                                    }
                                }

                                if (prodOrderLine != null)
                                {
                                    // The operation is looked up by the line's BxID and attached
                                    // to the line object, so later code can read OperationCode
                                    // from it.
                                    prodOrderLine.ProductionOrdersOperation = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, prodOrderLine.BxID);

                                    if (prodOrderLine.ProductionOrdersOperation != null)
                                    {
                                        // Narrows both ends of each range to the same single order
                                        // and operation, so a reload returns only bookings of that
                                        // one operation.
                                        int prOrdNo = prodOrder.DocumentNumberSBO;
                                        myProdOrderFromFKFieldSet.ValueAsInt = prOrdNo;
                                        myProdOrderToFKFieldSet.ValueAsInt = prOrdNo;
                                        myPrOOpIDFromItem.ValueAsString = prodOrderLine.BxID;
                                        myPrOOpIDToItem.ValueAsString = prodOrderLine.BxID;
                                        myOperationFKFieldSet.ValueAsString = prodOrderLine.ProductionOrdersOperation.OperationCode;
                                        // A missing work center sets the field to EMPTY_STRING,
                                        // which clears any earlier work center filter.
                                        myWorkCenterFKFieldSet.ValueAsString = workCenterCode.IsEmpty() ? EMPTY_STRING : workCenterCode;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // After the action, dispatches each button to its handler; link buttons and grid
            // presses are handled in the branches below.
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_BTRELOAD)
                    OnReloadButtonPressed(true);
                else if (eventData.ItemUID == UID_BTREDOINVTRX)
                    OnRedoInventoryTransactionsButtonPressed();
                else if (eventData.ItemUID == UID_BTMODIFY)
                    OnModifyButtonPressed();
                else if (eventData.ItemUID == UID_BTUNDO)
                    OnUndoButtonPressed();
                else if (eventData.ItemUID == UID_BTUNPROCESSED)
                    OnSetToUnprocessedButtonPressed();  
                else if (eventData.ItemUID == UID_BTCLOSE)
                    OnCloseButtonPressed();
                else if (eventData.ItemUID == myPrOOpIDFromItem.LinkedButtonUniqueID)
                {
                    // Reads the operation ID from the field's user data source and opens operation
                    // details only when an operation with that code exists; otherwise it shows the
                    // code in a blue status message.
                    string operationID = GetUDSStringValue(myPrOOpIDFromItem);
                    BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOperation = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, operationID);
                    if (prodOrderOperation != null)
                        App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(operationID);
                    else
                        App.ShowBlueText(BxPPSLocalization.L.NoProductionOrderOperationFoundForCodeFormat(operationID));
                }
                else if (eventData.ItemUID == myPrOOpIDToItem.LinkedButtonUniqueID)
                {
                    string operationID = GetUDSStringValue(myPrOOpIDToItem);
                    BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOperation = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, operationID);
                    if (prodOrderOperation != null)
                        App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(operationID);
                    else
                        App.ShowBlueText(BxPPSLocalization.L.NoProductionOrderOperationFoundForCodeFormat(operationID));
                }
                else if (eventData.ItemUID == "GRDPDCBOOK" || eventData.ItemUID == "GRDPDCMAT" || eventData.ItemUID == "GRDPDCPROD")
                { // pour sauver/restorer les donn?es de trie
                    // Freeze and UnFreeze pair up in try/finally, so the form is unfrozen even if
                    // restoring widths throws.
                    try
                    {
                        Freeze();
                        // Widths of all three grids, keyed by column index, are captured before
                        // and written back after EnableFormPreferencesForMatrixID, whichever grid
                        // was pressed, so that call leaves column widths as they were.
                        BxDictionary<int, int> materialsColsWidth = new BxDictionary<int, int>();
                        BxDictionary<int, int> bookingsColsWidth = new BxDictionary<int, int>();
                        BxDictionary<int, int> productsColsWidth = new BxDictionary<int, int>();
                        for (int i = 0; i < myGridMaterials.ColumnCount; i++)
                        {
                            materialsColsWidth.Add(i, myGridMaterials.Column(i).Width);
                        }
                        for (int i = 0; i < myGridBookings.ColumnCount; i++)
                        {
                            bookingsColsWidth.Add(i, myGridBookings.Column(i).Width);
                        }
                        for (int i = 0; i < myGridProducts.ColumnCount; i++)
                        {
                            productsColsWidth.Add(i, myGridProducts.Column(i).Width);
                        }

                        EnableFormPreferencesForMatrixID(eventData.ItemUID);

                        for (int i = 0; i < myGridMaterials.ColumnCount; i++)
                        {
                            myGridMaterials.Column(i).Width = materialsColsWidth[i];
                        }
                        for (int i = 0; i < myGridBookings.ColumnCount; i++)
                        {
                            myGridBookings.Column(i).Width = bookingsColsWidth[i];
                        }
                        for (int i = 0; i < myGridProducts.ColumnCount; i++)
                        {
                            myGridProducts.Column(i).Width = productsColsWidth[i];
                        }
                    }
                    finally
                    {
                        UnFreeze();
                    }
                }
            }
            else
            {
                if (eventData.ItemUID == "GRDPDCBOOK")
                {
                    // Only data rows (row 0 and up) are handled here; header presses, with a
                    // negative row, go on to the base.
                    if (eventData.Row >= 0)
                    {
                        if (eventData.ColUID != ROWSHEADER)
                        // Just like in SBO, we'll automatically select the row header and clear all the other rows from the selection
                        {
                            myGridBookings.AsGridColumns.Item(ROWSHEADER).Click(eventData.Row, false, (int)eventData.Modifiers);
                        }

                        // Collects all selected row indexes after the header click, so the detail
                        // grids follow the grid's own selection.
                        List<int> rows = new List<int>();
                        foreach (int row in myGridBookings.AsGridRows.SelectedRows)
                        {
                            rows.Add(row);
                        }
                        OnPDCBookingSelected(rows);
                        // Returning here skips the base handler for row presses.
                        return;
                    }
                }
            }

            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// Codes of the bookings last selected in the grid. Null until the first selection or
        /// reload, replaced on each selection, emptied by a reload that clears the selection, and
        /// used by Modify, Undo and Redo.
        /// </summary>
        private List<string> myPDCBookingCodes;

        /// <summary>
        /// The grid changes the state itself; the reload then keeps the selection, so the same rows
        /// stay selected.
        /// </summary>
        public void OnSetToUnprocessedButtonPressed()
        {
            myGridBookings.SetToUnprocessed();
            OnReloadButtonPressed(false);
        }

        public virtual string GetSelectedBookingCode()
        {
            return myGridBookings.GetSelectedBookingCode();
        }

        /// <summary>
        /// Turns selected row indexes into booking codes from the Code column, queries materials,
        /// products and, if enabled, operation parameters for all of them at once, then fills the
        /// detail grids inside a frozen block. For example, rows [2, 5] give two codes, and both
        /// bookings' materials show together.
        /// </summary>
        protected void OnPDCBookingSelected(List<int> rows)
        {
            myPDCBookingCodes = new List<string>();
            foreach (int row in rows)
            {
                myPDCBookingCodes.Add(myGridBookings.GetValueString(BxPPSDataSet.Me.PDCBooking.CodeColumn, row));
            }

            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials = App.BLLModulesManager.GetPDCBLLModule().PDCMaterialQuantitiesQueryByBookingCodes(App.DBConnectionParams, myPDCBookingCodes);
            BxPPSDataSet.PDCProductQuantitiesDataTable products = App.BLLModulesManager.GetPDCBLLModule().PDCProductQuantitiesQueryByBookingCodes(App.DBConnectionParams, myPDCBookingCodes);
            
            BxPPSDataSet.PDCOperationParametersDataTable operationParameters = null;
            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                operationParameters = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().PDCOperationParametersGetByPDCBookings(App.DBConnectionParams, myPDCBookingCodes);

            try
            {
                Freeze();
                myGridMaterials.FillGrid(materials);
                myGridProducts.FillGrid(products);
                if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                    myGridOperationParameters.FillGrid(operationParameters);
            }
            finally
            {
                UnFreeze();
            }
            DisableUDFColumns();
        }

        /// <summary>
        /// Requeries the bookings with every filter and reloads the grid. Series come from the
        /// combos; the query receives the negation of hide-undone and a limit of MaxGridRows + 1
        /// (for example 500 gives 501). With clearSelection the detail grids and myPDCBookingCodes
        /// are emptied; otherwise the stored codes are handed back to the grid to reselect, and the
        /// detail grids keep their earlier contents.
        /// </summary>
        protected void OnReloadButtonPressed(bool clearSelection)
        {
            BxPPSDataSet.PDCBookingDataTable bookings =
                App.BLLModulesManager.GetPDCBLLModule().PDCBookingsQueryByManyFilters
                    (App.DBConnectionParams, myEmployeeFKFieldSet.ValueAsInt,
                                             myWorkCenterFKFieldSet.ValueAsString,
                                             myOperationFKFieldSet.ValueAsString,
                                             myProdOrderFromFKFieldSet.ValueAsInt,
                                             GetCurrentSeriesProductionOrderFrom(),
                                             myProdOrderToFKFieldSet.ValueAsInt,
                                             GetCurrentSeriesProductionOrderTo(),
                                             myPrOOpIDFromItem.ValueAsString,
                                             myPrOOpIDToItem.ValueAsString,
                                             myDateFromFieldSet.ValueAsDateTime,
                                             myDateFromFieldSet.RightValueAsTime,
                                             myDateToFieldSet.ValueAsDateTime,
                                             myDateToFieldSet.RightValueAsTime,
                                             myErrorsOnlyItem.ValueAsBool,
                                             !myHideUndoneItem.ValueAsBool,
                                             App.ServiceManager.ConfigService.MaxGridRows + 1,
                                             myItemFKFieldSet.ValueAsString);

            myGridBookings.FillGrid(bookings);
            // Selection is cleared right after filling, so the branch below starts from no
            // selected rows.
            myGridBookings.AsGridRows.SelectedRows.Clear();

            try
            {
                Freeze();
                if (clearSelection)
                {
                    myGridMaterials.Empty();
                    myGridProducts.Empty();
                    if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                        myGridOperationParameters.Empty();
                    
                    if (myGridBookings.AsGridRows.SelectedRows != null)
                        myGridBookings.AsGridRows.SelectedRows.Clear();
                    myPDCBookingCodes = new List<string>();
                }
                else
                {
                    myGridBookings.SetSelectedBookingCodes(myPDCBookingCodes);
                }
            }
            finally
            {
                UnFreeze();
            }
            DisableUDFColumns();
        }

        /// <summary>
        /// Runs two queries for one booking and returns true if either the materials or the
        /// products table has rows; a null table counts as empty.
        /// </summary>
        public virtual bool DoesBookingHaveMaterialsOrProducts(string bookingCode)
        {
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materialsTable =
                App.BLLModulesManager.GetPDCBLLModule().PDCMaterialQuantitiesQueryByBookingCode(App.DBConnectionParams, bookingCode);

            BxPPSDataSet.PDCProductQuantitiesDataTable productsTable =
                App.BLLModulesManager.GetPDCBLLModule().PDCProductQuantitiesQueryByBookingCode(App.DBConnectionParams, bookingCode);

            return ((materialsTable != null && materialsTable.Count > 0) ||
                    (productsTable != null && productsTable.Count > 0));
        }

        /// <summary>
        /// False when undo is disabled; true when it is enabled without PDCUndoOnlyNoTransaction.
        /// With that option on, a booking can be undone unless its inventory state is P03OK and it
        /// has materials or products. For example, a P03OK booking with one material row gives
        /// false, while the same booking with no rows gives true.
        /// </summary>
        protected virtual bool CanUndoBooking(BxPPSDataSet.PDCBookingRow booking)
        {
            if (App.ServiceManager.ConfigService.PDCAllowUndo)
            {
                if (App.ServiceManager.ConfigService.PDCUndoOnlyNoTransaction)
                {
                    return booking.InventoryProcessState != BxPPSDataSet.VVPDCProcessStateEnum.P03OK
                            || !DoesBookingHaveMaterialsOrProducts(booking.Code);
                }
                else return true;
            }
            else return false;
        }

        /// <summary>
        /// Requires full access to the modify-booking permission, then exactly one selected
        /// booking. No selection shows SelectLineInGrid and several show SelectRow. The edit form
        /// gets this form as owner and a flag telling it whether the booking holds serial or batch
        /// managed items.
        /// </summary>
        protected void OnModifyButtonPressed()
        {
            if (!BxPermissions.IsFullAccess(BxPermissions.GetCurrentUserPermission(App, BxPPSPermissions.PERM_BxPPSPDCAdministrationModifyBooking)))
            {
                App.ShowErrorText(BxPPSLocalization.L.YouDontHavePermissionToModifyPDCBookings);
                return;
            }

            if (myPDCBookingCodes != null && myPDCBookingCodes.Count > 0)
            {
                if (myPDCBookingCodes.Count == 1)
                {
                    bool modifyMaterialsOrProductsManagedBySerialOrBatchNumbers = false;
                    if (App.BLLModulesManager.GetPDCBLLModule().PDCBookingContainsSerBatItem(App.DBConnectionParams, myPDCBookingCodes[0]))
                    {
                        modifyMaterialsOrProductsManagedBySerialOrBatchNumbers = true;
                    }

                    // Frm_PDCAdministrationEditItem calls OnPDCBookingEntryModified on this form
                    // once a change is saved.
                    Frm_PDCAdministrationEditItem frm = App.ServiceManager.UIFactory.NewFrm_PDCAdministrationEdit(myPDCBookingCodes[0], this, modifyMaterialsOrProductsManagedBySerialOrBatchNumbers);
                    DisableForServerForm(frm);
                }
                else
                {
                    App.ShowBlueText(BxPPSLocalization.L.SelectRow);
                }
            }
            else
                App.ShowBlueText(BxPPSLocalization.L.SelectLineInGrid);
        }

        /// <summary>
        /// Undoes each selected booking in turn, with a progress bar of one step per code. count
        /// goes up for every code visited, and errs for a refusal by CanUndoBooking or a false
        /// result from PDCBookingUndo. For example, three codes with one refused end with the
        /// message showing 2 and 1.
        /// </summary>
        protected void OnUndoButtonPressed()
        {
            if (myPDCBookingCodes != null && myPDCBookingCodes.Count > 0)
            {
                int errs = 0;
                int count = 0;
                int total = myPDCBookingCodes.Count;

                try
                {
                    App.StartProgressBar(BxPPSLocalization.L.UndoingPDCBooking, total);

                    foreach (string bookingCode in myPDCBookingCodes)
                    {
                        App.IncrementProgressBar();
                        App.ShowProgressbarText(BxPPSLocalization.L.UndoingPDCBooking + " " + ++count + "/" + total);

                        BxPPSDataSet.PDCBookingRow booking = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetByCode(App.DBConnectionParams, bookingCode);
                        // The booking is looked up again by code so the checks use its current
                        // database state rather than the grid row.
                        if (!CanUndoBooking(booking))
                        {
                            errs++;
                            continue;
                        }

                        // A booking past the unprocessed and processed states that holds serial or
                        // batch managed items is skipped with an error message, without being
                        // counted in errs.
                        if (booking.InventoryProcessState != BxPPSDataSet.VVPDCProcessStateEnum.P00Unprocessed
                            && booking.InventoryProcessState != BxPPSDataSet.VVPDCProcessStateEnum.P01Processed
                            && App.BLLModulesManager.GetPDCBLLModule().PDCBookingContainsSerBatItem(App.DBConnectionParams, bookingCode))
                        {
                            App.ShowErrorText(BxPPSLocalization.L.CannotUndoPDCBookingContainingMaterialsOrProductsManagedBySerialOrBatchNumbers);
                            continue;
                        }

                        // Adjustment bookings of type P07 or P08 get a stronger warning than the
                        // plain confirmation; only button 1 (Yes) goes on to undo, and No moves to
                        // the next booking.
                        string confirmMessage = (booking.PostingCodeAsEnumValue == BxPPSDataSet.VVPDCPostingCodeEnum.P07AdjustmentOnOperationDone || booking.PostingCodeAsEnumValue == BxPPSDataSet.VVPDCPostingCodeEnum.P08AdjustmentOnOperationNotDone) ?
                                            BxPPSLocalization.L.PDCUndoMessageBoxWarning : BxPPSLocalization.L.AreYouSureYouWantToUndoThisBooking;

                        int res = App.MessageBox(confirmMessage, 2, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, "");
                        if (res == 1)
                        {
                            string adjBookingCode;

                            bool needToRecalcOpStats = App.BLLModulesManager.GetPDCBLLModule().PDCBookingUndo(App.DBConnectionParams, 
                                bookingCode, App.DIApplication.GetCurrentUserNew().InternalKeySBO, null, out adjBookingCode);

                            // A false result counts as an error and triggers a statistics
                            // recalculation for the booking's production order operation.
                            if (!needToRecalcOpStats)
                            {
                                errs++;
                                App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationRecalculateStatistics(App.DBConnectionParams, booking.ProductionOrderOperationID, true, true);
                            }
                        }
                    }

                    // Any error reloads with the selection cleared; with none, the same codes stay
                    // selected.
                    if (errs > 0)
                        OnReloadButtonPressed(true);
                    else
                        OnReloadButtonPressed(false);

                    App.MessageBox(BxPPSLocalization.L.BookingsSuccessfullyProcessedWithErrorsFormat(count - errs, errs));
                }
                finally
                {
                    // The progress bar is stopped in finally, so an exception in the loop does not
                    // leave it running.
                    App.StopProgressBar();
                }
            }
            else
                App.ShowBlueText(BxPPSLocalization.L.SelectLineInGrid);
        }

        /// <summary>
        /// Appell? depuis Frm_PDCAdministrationEditItem
        /// </summary>
        public void OnPDCBookingEntryModified()
        {
            // Reloads with the selection kept, so the edited booking stays selected.
            App.ShowGreenText(BxPPSLocalization.L.PDCBookingHasBeenChangedSuccessfully);
            OnReloadButtonPressed(false);
        }

        /// <summary>
        /// Reprocesses each selected booking that is not already in inventory state P03OK. Those in
        /// P03OK are skipped without counting, and a false result from PDCBookingProcess counts as
        /// an error. With errors the reload keeps the selection; with none it clears it. The final
        /// message shows count - errs and errs.
        /// </summary>
        protected void OnRedoInventoryTransactionsButtonPressed()
        {
            if (myPDCBookingCodes != null && myPDCBookingCodes.Count > 0)
            {
                int errs = 0;
                int count = 0;
                int total = myPDCBookingCodes.Count;

                try
                {
                    App.StartProgressBar(BxPPSLocalization.L.RedoInvTr, total);

                    foreach (string bookingCode in myPDCBookingCodes)
                    {
                        App.IncrementProgressBar();
                        App.ShowProgressbarText(BxPPSLocalization.L.RedoInvTr + " " + ++count + "/" + total);

                        BxPPSDataSet.PDCBookingRow booking = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetByCode(App.DBConnectionParams, bookingCode);
                        if (booking.InventoryProcessState == BxPPSDataSet.VVPDCProcessStateEnum.P03OK)
                            continue;

						// When TCCanInsertNewMaterialsIntoPO is set, materials missing from the
						// production order are inserted before the booking is reprocessed.
						if (App.ServiceManager.ConfigService.TCCanInsertNewMaterialsIntoPO)
                        {
							App.BLLModulesManager.GetPDCBLLModule().PDCBooking_InsertMissingMaterials(booking);
                        }

                        string tmpMsg = null;
                        // On retraite uniquement les transactions d'inventaire, a priori c'est le seul soucis qu'on aura??
                        bool res = App.BLLModulesManager.GetPDCBLLModule().PDCBookingProcess
                            (App.DBConnectionParams, booking, ref tmpMsg, new BxPPSBLLModule.FreeAllocationForOperationDelegate((App.DIApplication as BxPPSIDICore).BSMRP().FreeAllocationsForOperation), 1, ValmeTorUtility.DefaultInventoryTransactionPriority());

                        if (!res)
                            errs++;
                    }

                    if (errs > 0)
                        OnReloadButtonPressed(false);
                    else
                        OnReloadButtonPressed(true);

                    App.MessageBox(BxPPSLocalization.L.BookingsSuccessfullyProcessedWithErrorsFormat(count - errs, errs));
                }
                finally
                {
                    App.StopProgressBar();
                }
            }
            else
                App.ShowBlueText(BxPPSLocalization.L.SelectLineInGrid);
        }

        protected void OnCloseButtonPressed()
        {
            // Closes the form directly, with no check on the current selection.
            Close();
        }
    }
}
