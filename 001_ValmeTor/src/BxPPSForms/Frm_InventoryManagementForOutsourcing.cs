/*
 * Drives a SAP Business One form for outsourced production operations. The user picks a supplier
 * and one of its purchase orders, and the form loads the linked production order operation. From
 * there it can issue or transfer the operation's materials to the supplier and receive the
 * finished products, optionally with a goods receipt PO. Choosing an order runs
 * OnPurchaseOrderChanged, which fills the header, the supplier (through SetBusinessPartner) and
 * both nested grids (through InitGrid); erasing the supplier or the order runs
 * OnPurchaseOrderErased. On Update, IsFormDataValid and then OnUpdateData post the documents. When
 * serial or batch selection is needed, OnUpdateData opens a selector and stops; the selector calls
 * SetSelectedSerialBatches, which fills mySerialBatchRequestDataTable and runs OnUpdateData again
 * as a callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using ValmeTor.Localization;
using BxPPSBOImplementations;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSBLLModules;
using System.Linq;
using BxPPSDALModules;
using static BxPPSDataSets.BxPPSDataSet;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Implements ISerialBatchNumberSelectorParent so that the serial/batch selector opened from
  /// OnUpdateData can hand its result back through SetSelectedSerialBatches.
  /// </summary>
  public class Frm_InventoryManagementForOutsourcing : BxPPSFormDA, ISerialBatchNumberSelectorParent
  {
    #region Constants

    /// <summary>
    /// Form type code passed to the base constructor together with the localized title.
    /// </summary>
    public const string FORM_TYPE_CODE = "BXPPSInvMO";

    /// <summary>
    /// Item UIDs for the supplier warehouse combo and the action checkboxes; each constant is
    /// passed both as the item UID and as its data alias when the item is created.
    /// </summary>
    public const string UID_SUPPLIERWAREHOUSE = "BXPPSSUPWH";
    public const string UID_TRANSFERMATERIAL = "BXPPSTRMAT";
    public const string UID_DELIVERMATERIAL = "BXPPSDVMAT";
    public const string UID_PRINTDELIVERYNOTE = "BXPPSPRDEL";
    public const string UID_PRODUCTSRECEIVED = "BXPPSPRORE";
    public const string UID_GOODSRECEIPTPO = "BXPPSGDREC";

    /// <summary>
    /// Item UIDs for the posting header fields; OnUpdateData reads these values and turns empty
    /// ones into null before passing them to the postings.
    /// </summary>
    public const string UID_DOCUMENTDATE = "BXPPSDOCDA";
    public const string UID_REFERENCE2 = "BXPPSREF";
    public const string UID_COMMENTS = "BXPPSCOMM";
    public const string UID_JOURNALMEMO = "BXPPSJRNLM";
    public const string UID_VENDORREFNO = "BXPPSVRFNO";

    #endregion

    #region Inherited UI componentsType

    /// <summary>
    /// Supplier chooser; its choose-from-list is limited to business partners whose card type is
    /// supplier.
    /// </summary>
    protected BxPPSBusinessPartnerFKFieldSet mySupplierFKFieldSet;

    /// <summary>
    /// Purchase order number plus a series combo; the selected series is cached in
    /// myPurchaseOrderSeries and also narrows the order choose-from-list.
    /// </summary>
    protected BxPPSPurchaseOrderFKFieldSet myPurchaseOrderDocNumEditText;
    protected BxLabeledItem myPurchaseOrderDueDateEditText;

    /// <summary>
    /// Header values for the postings; InitGrid resets them to defaults each time an order is
    /// loaded or a posting run finishes.
    /// </summary>
    protected BxLabeledItem myDocDateEditText;
    protected BxLabeledItem myRef2EditText;
    protected BxLabeledItem myCommentsEditText;
    protected BxLabeledItem myJournalMemoEditText;
    protected BxLabeledItem myVendorRefNoEditText;

    /// <summary>
    /// Lists only the warehouses whose outsourcing partner is the current supplier;
    /// FillWarehousesComboBox refills it whenever the supplier changes.
    /// </summary>
    protected BxLabeledItem mySupplierWarehouseComboBox;

    /// <summary>
    /// Transfer and deliver are kept mutually exclusive by their press handlers; each press also
    /// refills the materials grid.
    /// </summary>
    protected BxLabeledItem myTransferMaterialCheckBox;
    protected BxLabeledItem myDeliverMaterialCheckBox;
    protected BxLabeledItem myPrintDeliveryNoteCheckBox;

    /// <summary>
    /// Editable operation quantity; validating it rescales the products grid, and OnUpdateData
    /// posts it as the quantity received for the operation.
    /// </summary>
    protected BxLabeledItem myOperationQuantityCompletedEditText;

    /// <summary>
    /// Coupled checkboxes: a checked goods receipt PO forces products received on, and clearing
    /// products received clears goods receipt PO.
    /// </summary>
    protected BxLabeledItem myProductsReceivedCheckBox;
    protected BxLabeledItem myGoodsReceiptPOCheckBox;

    /// <summary>
    /// Read-only quantities from the purchase order line extension; their difference is the default
    /// operation quantity.
    /// </summary>
    protected BxLabeledItem myQuantityOnOrderEditText;
    protected BxLabeledItem myQuantityReceivedEditText;

    protected BxLabeledItem myOutsourcingUoMEditText;
    /// <summary>
    /// Read-only factor that converts the operation quantity into the goods receipt PO quantity.
    /// </summary>
    protected BxLabeledItem myItemsPerOutsourcingUoMEditText;

    /// <summary>
    /// Production order fields are read-only and are filled from the operation line linked to the
    /// selected purchase order.
    /// </summary>
    protected BxPPSProdOrderFKFieldSet myProdOrderFKFieldSet;
    protected BxLabeledItem myProdOrderDocLineEditText;
    protected BxLabeledItem myOperationCodeEditText;
    protected BxLabeledItem myOperationNameEditText;
    protected BxLabeledItem myProdOrderOperationIDEditText;

    /// <summary>
    /// Nested grids defined at the end of this class; both read supplier and warehouse settings
    /// back through their ContainerForm property.
    /// </summary>
    protected Grd_MaterialsToDeliver myGridMaterialsToDeliver;
    protected Grd_ProductsReceived myGridProductsReceived;

    #endregion

    #region Other components types

    /// <summary>
    /// Serial or batch managed items met during one OnUpdateData run, keyed by item code;
    /// SetSelectedSerialBatches uses it to flag serial-number lines.
    /// </summary>
    protected BxDictionary<string, ItemsRow> myTransferedSerialBatchItems;

    /// <summary>
    /// Null while no supplier is set; OnBusinessPartnerFKFieldSetValueChanged compares it with the
    /// newly chosen code so that re-picking the same supplier changes nothing.
    /// </summary>
    protected string mySupplierCode;
    protected string mySupplierName;
    /// <summary>
    /// Null until an order is loaded; OnPurchaseOrderChanged compares its DocNum with the new order
    /// to skip a reload.
    /// </summary>
    protected PurchaseOrdersRow myPurchaseOrder;
    /// <summary>
    /// Code of the purchase order line extension row; both grids and every posting in OnUpdateData
    /// are keyed by it.
    /// </summary>
    protected string myPurchaseOrderLineExtensionCode;
    /// <summary>
    /// DocEntry of the production order behind the operation; reset to 0 when the order is erased.
    /// </summary>
    protected int myProdOrderDocEntry;

    /// <summary>
    /// Captured in the before-action phase of a combo select so that the after-action phase can
    /// restore Ok mode.
    /// </summary>
    protected bool myWasOkModeBeforeComboSelect;

    /// <summary>
    /// Set only when the PMX interface is enabled; when true, materials may only come from
    /// myProdOrderPmxWarehouse and receipts carry PMX data.
    /// </summary>
    protected bool myIsProdOrderWarehousePmxManaged;
    protected string myProdOrderPmxWarehouse;

    /// <summary>
    /// Enter-key bookkeeping shared by ItemEvent_KeyDown, ItemEvent_Click and ItemEvent_ItemPressed
    /// to stop an Enter press from closing the form through the OK button.
    /// </summary>
    protected bool myIsEnterKeyPressed;
    protected bool myMustPreventFormClose;

    #endregion

    #region Properties

    /// <summary>
    /// Narrows the base application to ValmeTor so the BLL module manager and service manager can
    /// be reached.
    /// </summary>
    protected ValmeTor App
    {
      get  { return (ValmeTor)base.App; }
    }

    /// <summary>
    /// These read-only properties are what the nested grids query, through ContainerForm, to build
    /// warehouse filters and defaults.
    /// </summary>
    public bool IsTransferMaterialChecked
    {
      get  { return myTransferMaterialCheckBox.ValueAsBool; }
    }

    public bool IsDeliverMaterialChecked
    {
      get  { return myDeliverMaterialCheckBox.ValueAsBool; }
    }

    public string SupplierCode
    {
      get  { return mySupplierCode; }
    }

    public string SupplierWarehouse
    {
      get  { return mySupplierWarehouseComboBox.ValueAsString; }
    }

    public int ProductionOrderDocEntry
    {
      get  { return myProdOrderDocEntry; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Opens the form with a supplier and a purchase order already chosen; this(app) builds the
    /// form first, and the fields are then filled while the UI is frozen.
    /// </summary>
    public Frm_InventoryManagementForOutsourcing(BxLib.BxApplication app, string supplierCode, int docEntry)
      : this(app)
    {
      try
      {
        Freeze();

        // Supplier code was selected before this Form was opened.

        BusinessPartnersRow bpRow = ((ValmeTor)app).BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(app.DBConnectionParams, supplierCode);
        // Only fills the supplier field; mySupplierCode and the warehouse combo are set later by
        // SetBusinessPartner, called from OnPurchaseOrderChanged.
        mySupplierFKFieldSet.SetValuesForBusinessPartner(bpRow);

        // Purchase order was selected before this Form was opened.

        PurchaseOrdersRow puoRow = ((ValmeTor)app).BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByDocEntry(app.DBConnectionParams, docEntry);

        // The document number and series are written before OnPurchaseOrderChanged so that the
        // series combo matches the loaded order.
        myPurchaseOrderDocNumEditText.ValueAsInt = puoRow.DocNumSBO;
        myPurchaseOrderSeries = puoRow.SeriesSBO;
        myPurchaseOrderDocNumEditText.SeriesComboBox.Select(myPurchaseOrderSeries.ToString(), SAPbouiCOM.BoSearchKey.psk_ByValue);

        // goToOkMode true leaves the freshly opened form in Ok mode rather than in a modified
        // state.
        OnPurchaseOrderChanged(true, puoRow);
      }
      finally
      {
        UnFreeze();
      }
    }

    #endregion

    #region Private fields

    /// <summary>
    /// NULL_Int sentinels until AfterLoadCompleted reads the series combos; the choose-from-list
    /// handlers refresh them after each pick.
    /// </summary>
    private int myPurchaseOrderSeries = BxCoreUtility.NULL_Int;
    private int myProductionOrderSeries = BxCoreUtility.NULL_Int;
    /// <summary>
    /// Serial/batch selections shared between SetSelectedSerialBatches and OnUpdateData; each
    /// posting clears it in a finally block, and an empty table is part of the condition for
    /// opening the selector.
    /// </summary>
    protected IssueReceiptLineSerialBatchRequestDataTable mySerialBatchRequestDataTable = BxPPSDataSet.Me.NewIssueReceiptLineSerialBatchRequestDataTable();

    #endregion

    #region Public constructor

    /// <summary>
    /// Base constructor: fixed border, form type code, localized title and an 800 by 600 size.
    /// </summary>
    public Frm_InventoryManagementForOutsourcing(BxLib.BxApplication app)
      : base(app, BxFormBorderStyle.Fixed, FORM_TYPE_CODE, BxPPSLocalization.L.InventoryManagementForOutsourcing, 800, 600, 2)
    {
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Builds the layout box by box: supplier, warehouse and purchase order on the left; read-only
    /// production order fields beside them; posting header fields; transfer and deliver options
    /// with the materials grid; then operation quantity, receipt options, read-only quantities and
    /// the products grid. The series combo gets an empty entry only when the form is not loaded
    /// from an SRF, and that empty entry is then selected. OK and Cancel are added before
    /// base.InitializeComponent, which runs last.
    /// </summary>
    public override void InitializeComponent()
    {
      //-----------------------------------------------------------------------------------------
      BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

      BxFormUI.CFLCondition supplierCFLCondition = new BxFormUI.CFLCondition(BxPPSDataSet.Me.BusinessPartners.CardTypeSBOColumn.ColumnName, SAPbouiCOM.BoConditionOperation.co_EQUAL, "S");

      mySupplierFKFieldSet = AddBusinessPartnerFKFieldSet(itemBox,
                                                          BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineExtension.SupplierColumn),
                                                          BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineExtension.SupplierNameTransColumn),
                                                          BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PurchaseOrderLineExtension.SupplierColumn),
                                                          true,
                                                          true,
                                                          true,
                                                          BxPPSDataSet.VVCardTypesEnum.cSupplier);

      mySupplierWarehouseComboBox = itemBox.AddLabeledComboBox(BxPPSLocalization.L.SupplierWarehouse,
                                                               UID_SUPPLIERWAREHOUSE,
                                                               2,
                                                               BxLinkedObject.cWarehouses,
                                                               UID_SUPPLIERWAREHOUSE,
                                                               uidForExpandMatrixRow: null,
                                                               dataType: BxDataType.Alpha,
                                                               editSize: BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Warehouses.WhsCodeColumn));

      myPurchaseOrderDocNumEditText = AddPurchaseOrderFKFieldSet(itemBox,
                                                         BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineExtension.PurchaseOrderDocNumColumn),
                                                         BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PurchaseOrderLineExtension.PurchaseOrderDocNumColumn),
                                                         true,
                                                         false,
                                                         true,
                                                         false);

      if (!LoadedFromSRF)
        myPurchaseOrderDocNumEditText.SeriesComboBox.ValidValues.Add("", "");
      myPurchaseOrderDocNumEditText.SeriesComboBox.Select("", SAPbouiCOM.BoSearchKey.psk_ByValue);


      // Due date -------------------------------------------
      myPurchaseOrderDueDateEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.PurchaseOrderDueDateTransColumn, 0);
      myPurchaseOrderDueDateEditText.Enable = false;

      //-----------------------------------------------------------------------------------------
      itemBox = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(1, false, 5, true));
      myProdOrderFKFieldSet = AddProdOrderFKFieldSet(itemBox,
                                                     BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.DocNumberTransColumn),
                                                     BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.DocNumberTransColumn),
                                                     true,
                                                     false,
                                                     false,
                                                     true);
      myProdOrderFKFieldSet.Enable = false;
      // DocLine -------------------------------------------
      myProdOrderDocLineEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrders_Lines.LineNumberSBOColumn, 0);
      myProdOrderDocLineEditText.Enable = false;
      // ID
      myProdOrderOperationIDEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn, 2, BxLinkedObject.cNoMainFormObject, BxPPSLocalization.L.PrOrdOperationID);
      myProdOrderOperationIDEditText.Enable = false;
      // Operation code and designation -------------------------------------------
      myOperationCodeEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrders_Lines.ItemNoSBOColumn, 2, BxLinkedObject.cItems);
      myOperationCodeEditText.Enable = false;
      myOperationNameEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrders_Lines.ItemNameTransColumn, 0);
      myOperationNameEditText.Enable = false;

      //-----------------------------------------------------------------------------------------
      itemBox = new BxItemBox(App, this, true, false, 0.4, new BxLayoutConditions(1, true, 15, false));

      myDocDateEditText = (BxLabeledItem)itemBox.AddLabeledEditText(BxPPSLocalization.L.DocumentDate,
                                                                UID_DOCUMENTDATE,
                                                                64,
                                                                BxLinkedObject.cNoMainFormObject,
                                                                UID_DOCUMENTDATE,
                                                                uidForExpandMatrixRow: null,
                                                                dataType: BxDataType.Date,
                                                                editSize: 10);
      myRef2EditText = (BxLabeledItem)itemBox.AddLabeledEditText(BxPPSLocalization.L.Ref2,
                                                                      UID_REFERENCE2,
                                                                      uKeyLabel: 0,
                                                                      BxLinkedObject.cNoMainFormObject,
                                                                      UID_REFERENCE2,
                                                                      uidForExpandMatrixRow: null,
                                                                      dataType: BxDataType.Alpha,
                                                                      editSize: 11);
      myJournalMemoEditText = (BxLabeledItem)itemBox.AddLabeledEditText(BxPPSLocalization.L.JournalRemark,
                                                                      UID_JOURNALMEMO,
                                                                      uKeyLabel: 0,
                                                                      BxLinkedObject.cNoMainFormObject,
                                                                      UID_JOURNALMEMO,
                                                                      uidForExpandMatrixRow: null,
                                                                      dataType: BxDataType.Alpha,
                                                                      editSize: 50);
      myVendorRefNoEditText = (BxLabeledItem)itemBox.AddLabeledEditText(BxPPSLocalization.L.VendorRefNo,
                                                                        UID_VENDORREFNO,
                                                                        uKeyLabel: 0,
                                                                        BxLinkedObject.cNoMainFormObject,
                                                                        UID_VENDORREFNO,
                                                                        uidForExpandMatrixRow: null,
                                                                        dataType: BxDataType.Alpha,
                                                                        editSize: 100);

      itemBox = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(1, false, 5, true));

      myCommentsEditText = (BxLabeledItem)itemBox.AddLabeledExtEdit(BxPPSLocalization.L.Remarks,
                                                                    UID_COMMENTS,
                                                                    uKeyLabel: 0,
                                                                    4,
                                                                    BxLinkedObject.cNoMainFormObject,
                                                                    UID_COMMENTS,
                                                                    uidForExpandMatrixRow: null,
                                                                    dataType: BxDataType.Text,
                                                                    editSize: 254);


      //-----------------------------------------------------------------------------------------
      itemBox = new BxItemBox(App, this, true, false, 0.4, new BxLayoutConditions(1, true, 35, false));
      myTransferMaterialCheckBox = itemBox.AddLabeledCheckbox(BxPPSLocalization.L.TransferMaterial, UID_TRANSFERMATERIAL, UID_TRANSFERMATERIAL);
      myDeliverMaterialCheckBox = itemBox.AddLabeledCheckbox(BxPPSLocalization.L.DeliverMaterial, UID_DELIVERMATERIAL, UID_DELIVERMATERIAL);

      itemBox = new BxItemBox(App, this, true, false, 0.4, new BxLayoutConditions(1, false, 5, true));
      myPrintDeliveryNoteCheckBox = itemBox.AddLabeledCheckbox(BxPPSLocalization.L.PrintDeliveryNote, UID_PRINTDELIVERYNOTE, UID_PRINTDELIVERYNOTE);

      myGridMaterialsToDeliver = new Grd_MaterialsToDeliver(App, this, new BxLayoutConditions(2, true, 5, false), 7);



      //-----------------------------------------------------------------------------------------
      itemBox = new BxItemBox(App, this, true, false, 0.4, new BxLayoutConditions(1, true, 35, false));
      myOperationQuantityCompletedEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.OperationQuantityTransColumn, 0);

      myProductsReceivedCheckBox = itemBox.AddLabeledCheckbox(BxPPSLocalization.L.ProductsReceived, UID_PRODUCTSRECEIVED, UID_PRODUCTSRECEIVED);
      myGoodsReceiptPOCheckBox = itemBox.AddLabeledCheckbox(BxPPSLocalization.L.GoodsReceiptPO, UID_GOODSRECEIPTPO, UID_GOODSRECEIPTPO);

      itemBox = new BxItemBox(App, this, true, false, 0.4, new BxLayoutConditions(1, false, 5, true));

      myQuantityOnOrderEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.QuantityOnOrderColumn, 0);
      myQuantityOnOrderEditText.Enable = false;
      myQuantityReceivedEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.QuantityReceivedColumn, 0);
      myQuantityReceivedEditText.Enable = false;
      myOutsourcingUoMEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.OutsourcingUoMColumn, 0);
      myOutsourcingUoMEditText.Enable = false;
      myItemsPerOutsourcingUoMEditText = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.ItemsPerOutsourcingUoMColumn, 0);
      myItemsPerOutsourcingUoMEditText.Enable = false;

      myGridProductsReceived = new Grd_ProductsReceived(App, this, new BxLayoutConditions(2, true, 5, false), 6);


      AddOKButton();
      AddCancelButton();

      base.InitializeComponent();
    }

    /// <summary>
    /// Turns off the Add and Find mode menus, because the form works on existing purchase orders
    /// only.
    /// </summary>
    protected override void OnLoadCompleted()
    {
      base.OnLoadCompleted();

      EnableAddModeMenu = false;
      EnableFindModeMenu = false;
    }

    /// <summary>
    /// Once loading has finished, the form is put into Ok mode and the current series selections
    /// are cached from the combos.
    /// </summary>
    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();

      FormMode = BxFormMode.Ok;

      myPurchaseOrderSeries = GetCurrentSeriesPurchaseOrderFromUI();
      myProductionOrderSeries = GetCurrentSeriesProductionOrderFromUI();
    }

    /// <summary>
    /// Parses the selected value of the purchase order series combo into an int.
    /// </summary>
    private int GetCurrentSeriesPurchaseOrderFromUI()
    {
      return BxCoreUtility.ToInt(myPurchaseOrderDocNumEditText.SeriesComboBox.Selected.Value);
    }

    /// <summary>
    /// Same as above for the production order series combo.
    /// </summary>
    private int GetCurrentSeriesProductionOrderFromUI()
    {
      return BxCoreUtility.ToInt(myProdOrderFKFieldSet.SeriesComboBox.Selected.Value);
    }

    
    /// <summary>
    /// Before the purchase order choose-from-list opens, its conditions are rebuilt as an explicit
    /// list of allowed DocEntries. That list comes from the orders linked to planned or released
    /// production orders, further filtered by the current supplier and series.
    /// </summary>
    public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

      if (eventData.BeforeAction)
      {
        if (eventData.ItemUID == myPurchaseOrderDocNumEditText.DataEntryItemUniqueID)
        {
          // The list object is looked up by the normalized doc-number column name.
          SAPbouiCOM.ChooseFromList cfl = myPurchaseOrderDocNumEditText.SBOFormChooseFromLists.Item(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineExtension.PurchaseOrderDocNumColumn));
          SAPbouiCOM.Conditions cnds = cfl.GetConditions();

          // IN filter over purchase orders tied to production orders; it becomes " 1 = 0 " when
          // there are none.
          string whereClause = GetPurchaseOrderDocEntriesClauseINFilter();

          // Narrows the candidates to non-canceled orders of the current supplier and the series
          // shown in the combo.
          PurchaseOrdersDataTable foundPurchaseOrderHeaders = App.BLLModulesManager.GetBLLModule().PurchaseOrdersQueryNonCanceled(App.DBConnectionParams, whereClause, orderBySeriesDescending: false, byDocEntryDescending: false, cardCode: mySupplierCode, series: GetCurrentSeriesPurchaseOrderFromUI());

          List<int> docEntries = new List<int>();
          foreach (PurchaseOrdersRow purchOrderHeaderRow in foundPurchaseOrderHeaders)
            docEntries.Add(purchOrderHeaderRow.DocEntrySBO);


          // Loading an empty conditions document clears conditions left over from earlier
          // openings, so they do not accumulate.
          cnds.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");
          // Single Brackets query
          foreach (int docEntry in docEntries)
          {
            // Each allowed DocEntry becomes an equality condition joined to the next with OR.
            SAPbouiCOM.Condition cnd = cnds.Add();
            cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn);
            cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            cnd.CondVal = docEntry.ToString();
            cnd.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
          }

          // A last condition with relationship cr_NONE ends the OR chain, so every cr_OR above has
          // a following condition; with no allowed entries it is the only condition.
          SAPbouiCOM.Condition lastCnd = cnds.Add();
          lastCnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn);
          lastCnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
          lastCnd.CondVal = "-2";
          lastCnd.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;

          // The rebuilt conditions are applied to the list object before it opens.
          cfl.SetConditions(cnds);
          string xmlstring = cfl.GetConditions().GetAsXML();
        }
      }
    }

    /// <summary>
    /// After a pick, the cached series is refreshed for whichever chooser was used, because the
    /// pick can change the series combo.
    /// </summary>
    public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
    {
      base.OnCFLElementsPicked(result, context);

      if (context.ItemUID == myPurchaseOrderDocNumEditText.DataEntryItemUniqueID)
      {
        myPurchaseOrderSeries = GetCurrentSeriesPurchaseOrderFromUI();
      }
      else if (context.ItemUID == myProdOrderFKFieldSet.DataEntryItemUniqueID)
      {
        myProductionOrderSeries = GetCurrentSeriesProductionOrderFromUI();
      }
    }

    /// <summary>
    /// Character code 13 is Enter; the flag is consumed by the next OK button click.
    /// </summary>
    public override void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_KeyDown(eventData, bubbleEvent);

      if (eventData.BeforeAction && eventData.CharPressed == 13)
        myIsEnterKeyPressed = true;

    }

    /// <summary>
    /// Handles the OK button and the two linked-object arrows. An OK click that follows an Enter
    /// press turns the Enter flag into myMustPreventFormClose, and the after-action phase cancels
    /// the event while that flag is set.
    /// </summary>
    public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_Click(eventData, bubbleEvent);

      if (eventData.ItemUID == OKButtonID)
      {
        if (eventData.BeforeAction)
        {
          if (myIsEnterKeyPressed)
          {
            myMustPreventFormClose = true;
            myIsEnterKeyPressed = false;
          }
        }
        else
        {
          if (myMustPreventFormClose)
            bubbleEvent.Value = false;
        }
      }
      else
      {
        if (eventData.BeforeAction)
        {
          // The purchase order arrow opens the standard purchase order form for the loaded order;
          // setting bubbleEvent false stops the default link handling.
          if (eventData.ItemUID == myPurchaseOrderDocNumEditText.LinkedButtonUniqueID)
          {
            bubbleEvent.Value = false;
            App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseOrder, null, myPurchaseOrder.DocEntrySBO.ToString());
          }
          else if (eventData.ItemUID == myProdOrderFKFieldSet.LinkedButtonUniqueID)
          {
            // The production order arrow opens the standard production order form for
            // myProdOrderDocEntry in the same way.
            bubbleEvent.Value = false;
            App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, null, myProdOrderDocEntry.ToString());
          }
        }
      }
    }

    /// <summary>
    /// If the form was in Ok mode before a selection in the supplier warehouse combo, it is put
    /// back into Ok mode afterwards, whatever the base handler did to the mode.
    /// </summary>
    public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.BeforeAction)
        myWasOkModeBeforeComboSelect = FormMode == BxFormMode.Ok;

      base.ItemEvent_ComboSelect(eventData, bubbleEvent);

      if (!eventData.BeforeAction && eventData.ItemUID == mySupplierWarehouseComboBox.DataEntryItemUniqueID)
      {
        if (myWasOkModeBeforeComboSelect)
          FormMode = BxFormMode.Ok;
      }

    }

    /// <summary>
    /// A purchase order picked in the doc-number field set loads the whole operation context and
    /// ends in Ok mode.
    /// </summary>
    public override void OnPurchOrderDocNumChanged(string uid, PurchaseOrdersRow puo)
    {
      base.OnPurchOrderDocNumChanged(uid, puo);
      OnPurchaseOrderChanged(true, puo);
    }

    /// <summary>
    /// Clearing the purchase order number resets every order-dependent field and both grids.
    /// </summary>
    public override void OnPurchOrderDocNumErased(string uid)
    {
      base.OnPurchOrderDocNumErased(uid);
      OnPurchaseOrderErased(true);
    }

    /// <summary>
    /// After the operation quantity is validated, the products grid recomputes each row's completed
    /// quantity from the new value.
    /// </summary>
    public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_Validate(eventData, bubbleEvent);

      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == myOperationQuantityCompletedEditText.DataEntryItemUniqueID)
        {
          decimal operationQty = myOperationQuantityCompletedEditText.ValueAsDecimal;
          OnOperationQuantityCompletedChanged(operationQty);
        }
      }
    }

    /// <summary>
    /// Reacts only to the supplier field set and only when the code really changes; a new supplier
    /// drops the loaded purchase order.
    /// </summary>
    public override void OnBusinessPartnerFKFieldSetValueChanged(BxPPSBusinessPartnerFKFieldSet fkFieldSet, BusinessPartnersRow bp)
    {
      base.OnBusinessPartnerFKFieldSetValueChanged(fkFieldSet, bp);

      if (fkFieldSet == mySupplierFKFieldSet)
      {
        if (mySupplierCode != bp.CardCodeSBO)
        {
          // Old supplier code was different from newly added
          SetBusinessPartner(bp, emptyPurchaseOrder: true);
        }
      }
    }

    /// <summary>
    /// Stores the supplier, hands its code to both grids and reloads the warehouse combo. With
    /// emptyPurchaseOrder the order is cleared and the form passes through Add mode before
    /// OnPurchaseOrderErased sets it back to Ok.
    /// </summary>
    protected virtual void SetBusinessPartner(BusinessPartnersRow bp, bool emptyPurchaseOrder)
    {
      mySupplierFKFieldSet.ValueAsString = bp.CardCodeSBO;
      mySupplierFKFieldSet.RightValueAsString = bp.CardNameSBO;
      mySupplierCode = bp.CardCodeSBO;
      mySupplierName = bp.CardNameSBO;

      myGridMaterialsToDeliver.SupplierCode = mySupplierCode;
      myGridProductsReceived.SupplierCode = mySupplierCode;

      // Also resets the transfer checkbox and enables or disables it, depending on whether the
      // supplier owns any warehouse.
      FillWarehousesComboBox();

      if (emptyPurchaseOrder)
      {
        myPurchaseOrder = null;
        FormMode = BxFormMode.Add;
        OnPurchaseOrderErased(goToOkMode: true);
      }
    }

    /// <summary>
    /// Clearing the supplier only acts if one was set; it then empties the supplier fields, the
    /// warehouse combo and the purchase order context.
    /// </summary>
    public override void OnBusinessPartnerFKFieldSetValueErased(BxPPSBusinessPartnerFKFieldSet fkFieldSet)
    {
      base.OnBusinessPartnerFKFieldSetValueErased(fkFieldSet);

      if (fkFieldSet == mySupplierFKFieldSet)
      {
        if (mySupplierCode != null)
        {
          mySupplierCode = null;
          mySupplierName = null;

          myGridMaterialsToDeliver.SupplierCode = mySupplierCode;
          myGridProductsReceived.SupplierCode = mySupplierCode;

          // Clear supplier fields and warehouse combo box
          mySupplierFKFieldSet.SetValues("", "");
          // Removes every warehouse entry so nothing from the old supplier can be chosen.
          EmptyWarehousesComboBox();

          myPurchaseOrder = null;
          FormMode = BxFormMode.Add;
          OnPurchaseOrderErased(goToOkMode: true);
        }
      }
    }

    /// <summary>
    /// Supplier choose-from-list filter: card type equal to supplier, whichever field asks.
    /// </summary>
    public override string BusinessPartnerGetWhereClauseForCFL(string editTextUID)
    {
      return BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.BusinessPartners.CardTypeSBOColumn, BxPPSDataSet.VVCardTypes.ToString(BxPPSDataSet.VVCardTypesEnum.cSupplier));
    }

    /// <summary>
    /// Runs after the transfer checkbox has taken its new value.
    /// </summary>
    protected void OnTransferMaterialCheckboxPressed()
    {
      try
      {
        Freeze();

        // If deliver now has the same value as transfer, it is cleared; when both were unchecked
        // this assignment changes nothing.
        if (myDeliverMaterialCheckBox.ValueAsBool == myTransferMaterialCheckBox.ValueAsBool)
          myDeliverMaterialCheckBox.ValueAsBool = false;

        // Refills with backflush lines included and with transferOrDeliverEvent false, so each row
        // defaults to planned minus transferred; for example planned 10 and transferred 4 give 6.
        myGridMaterialsToDeliver.FillGrid(myPurchaseOrderLineExtensionCode, includeBackflush: true, transferOrDeliverEvent: false);
        if (myTransferMaterialCheckBox.ValueAsBool)
        {
          // Material lines linked to a warehouse set as outsourcing partner (e.g. cutting-blades) should transfer materials
          // to the supplier warehouse instead of the original warehouse.
          for (int i = 0; i < myGridMaterialsToDeliver.RowCount; i++)
          {
            // Each row's warehouse is reset to the warehouse of its production order material
            // line.
            string prodOrderMaterialLineID = myGridMaterialsToDeliver.GetProdOrderMaterialLineIDForRow(i);
            ProductionOrders_LinesRow materialLineRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, prodOrderMaterialLineID);

            myGridMaterialsToDeliver.SetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, i, materialLineRow.WarehouseSBO);
          }

          // UpdateWarehouses(false) then replaces any row warehouse equal to the supplier
          // warehouse and refreshes the available quantities.
          myGridMaterialsToDeliver.UpdateWarehouses(false);
        }
        // Printing a delivery note simply follows the transfer checkbox here.
        myPrintDeliveryNoteCheckBox.ValueAsBool = myTransferMaterialCheckBox.ValueAsBool;
        // With neither option checked, the warehouse and available quantity cells are blanked.
        if (!myTransferMaterialCheckBox.ValueAsBool && !myDeliverMaterialCheckBox.ValueAsBool)
        {
          myGridMaterialsToDeliver.EmptyWarehouses();
        }
      }
      finally
      {
        UnFreeze();
      }
    }

    /// <summary>
    /// Runs after the deliver checkbox has taken its new value.
    /// </summary>
    protected void OnDeliverMaterialCheckboxPressed()
    {
      try
      {
        Freeze();

        // Mirror of the transfer handler: transfer is cleared if it ended up equal to deliver.
        if (myTransferMaterialCheckBox.ValueAsBool == myDeliverMaterialCheckBox.ValueAsBool)
          myTransferMaterialCheckBox.ValueAsBool = false;

        // Backflush lines are left out while deliver is checked and shown again when it is
        // unchecked; rows default to planned minus delivered.
        myGridMaterialsToDeliver.FillGrid(myPurchaseOrderLineExtensionCode, includeBackflush: !myDeliverMaterialCheckBox.ValueAsBool, transferOrDeliverEvent: true);
        if (myDeliverMaterialCheckBox.ValueAsBool)
        {
          // Every row first gets the supplier warehouse; UpdateWarehouses(true) then keeps it, or
          // puts back each line's own warehouse when no supplier warehouse is selected.
          string warehouse = mySupplierWarehouseComboBox.ValueAsString;
          for (int i = 0; i < myGridMaterialsToDeliver.RowCount; i++)
          {
            myGridMaterialsToDeliver.SetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, i, warehouse);
          }
          myGridMaterialsToDeliver.UpdateWarehouses(true);
        }

        // The delivery note default follows deliver only when no supplier warehouse is selected;
        // otherwise it is turned off.
        if (BxCoreUtility.IsEmpty(SupplierWarehouse))
          myPrintDeliveryNoteCheckBox.ValueAsBool = myDeliverMaterialCheckBox.ValueAsBool;
        else
          myPrintDeliveryNoteCheckBox.ValueAsBool = false;

        // With neither option checked, the warehouse and available quantity cells are blanked.
        if (!myTransferMaterialCheckBox.ValueAsBool && !myDeliverMaterialCheckBox.ValueAsBool)
        {
          myGridMaterialsToDeliver.EmptyWarehouses();
        }
      }
      finally
      {
        UnFreeze();
      }
    }

    /// <summary>
    /// Checking products received also checks goods receipt PO; unchecking products received also
    /// unchecks goods receipt PO.
    /// </summary>
    protected void OnProductsReceivedCheckboxPressed()
    {
      if (myProductsReceivedCheckBox.ValueAsBool && !myGoodsReceiptPOCheckBox.ValueAsBool)
        myGoodsReceiptPOCheckBox.ValueAsBool = true;

      if (!myProductsReceivedCheckBox.ValueAsBool && myGoodsReceiptPOCheckBox.ValueAsBool)
        myGoodsReceiptPOCheckBox.ValueAsBool = false;
    }

    /// <summary>
    /// Checking goods receipt PO forces products received on; unchecking goods receipt PO leaves
    /// products received as it is.
    /// </summary>
    protected void OnGoodsReceiptPOCheckboxPressed()
    {
      if (myGoodsReceiptPOCheckBox.ValueAsBool && !myProductsReceivedCheckBox.ValueAsBool)
        myProductsReceivedCheckBox.ValueAsBool = true;
    }

    /// <summary>
    /// Before action, invalid data or a failed or declined posting cancels the update; after
    /// action, the form returns to Ok mode.
    /// </summary>
    public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.OnUpdateButtonPressed(eventData, bubbleEvent);

      if (eventData.BeforeAction)
      {
        if (!IsFormDataValid())
          bubbleEvent.Value = false;
        else
        {
          if (!OnUpdateData(isCallback: false))
            bubbleEvent.Value = false;
        }
      }
      else
      {
        FormMode = BxFormMode.Ok;
      }
    }

    /// <summary>
    /// An OK press flagged by the Enter logic is swallowed once and the flag is reset. Otherwise
    /// the base handles the press and, if it did not cancel, the after-action phase dispatches to
    /// the checkbox handlers, the operation details link or the grid preferences.
    /// </summary>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.ItemUID == OKButtonID && myMustPreventFormClose)
      {
        myMustPreventFormClose = false;
        bubbleEvent.Value = false;
      }
      else
      {
        base.ItemEvent_ItemPressed(eventData, bubbleEvent);

        if (bubbleEvent.Value) // IF EVENT PROCESS FAILED, EXIT!!
        {
          if (!eventData.BeforeAction) // the check boxes hold their new value after the press
          {
            if (eventData.ItemUID == myTransferMaterialCheckBox.DataEntryItemUniqueID)
              OnTransferMaterialCheckboxPressed();
            else if (eventData.ItemUID == myDeliverMaterialCheckBox.DataEntryItemUniqueID)
              OnDeliverMaterialCheckboxPressed();
            else if (eventData.ItemUID == myProductsReceivedCheckBox.DataEntryItemUniqueID)
              OnProductsReceivedCheckboxPressed();
            else if (eventData.ItemUID == myGoodsReceiptPOCheckBox.DataEntryItemUniqueID)
              OnGoodsReceiptPOCheckboxPressed();
            else if (eventData.ItemUID == myProdOrderOperationIDEditText.LinkedButtonUniqueID)
              App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(myProdOrderOperationIDEditText.ValueAsString);
            else if (eventData.ItemUID == "GRDMATTDEL"
             || eventData.ItemUID == "GRDPRORCVD")
            {
              // The two literals are the GRIDUID values of the nested grids; clicking either grid
              // enables form preferences for that matrix.
              try
              {
                Freeze();
                EnableFormPreferencesForMatrixID(eventData.ItemUID);
              }
              finally { UnFreeze(); }
            }
          }
        }
      }
    }

    /// <summary>
    /// Loads everything that hangs off a purchase order: header fields, line extension, production
    /// order operation, PMX settings, quantities, supplier and both grids, all while the UI is
    /// frozen.
    /// </summary>
    protected virtual void OnPurchaseOrderChanged(bool goToOkMode, PurchaseOrdersRow puOrder)
    {
      

      try
      {
        Freeze();

        // Re-selecting an order with the same DocNum returns at once; the finally block still
        // unfreezes the form.
        if (myPurchaseOrder != null && puOrder.DocNumSBO == myPurchaseOrder.DocNumSBO)
          return;
        myPurchaseOrder = puOrder;

        // Order number and due date
        myPurchaseOrderDocNumEditText.ValueAsInt = puOrder.DocNumSBO;
        myPurchaseOrderDueDateEditText.ValueAsDateTime = puOrder.DocDueDateSBO;

        // The line extension links the purchase order to its production order and to the operation
        // line, and its Code keys everything that follows.
        PurchaseOrderLineExtensionRow purOrderLineExt = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(App.DBConnectionParams, puOrder.DocEntrySBO);
        myPurchaseOrderLineExtensionCode = purOrderLineExt.Code;

        myProdOrderDocEntry = purOrderLineExt.ProductionOrderDocEntry;
        // The operation line's values are copied into an object row and the fetched DataRow is
        // then deleted, so the rest of the method reads only the copy.
        ProductionOrders_LinesRow prodOrderLineRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, purOrderLineExt.ProductionOrderOperationLineID);
        ProductionOrders_LinesObjectRow productionOrdersLineObjectRow = null;
        if (prodOrderLineRow != null)
        {
          productionOrdersLineObjectRow = new ProductionOrders_LinesObjectRow();
          productionOrdersLineObjectRow.LoadFromDataRowWithAllProperties(prodOrderLineRow);
          prodOrderLineRow.Delete();
          prodOrderLineRow = null;
        }

        // The production order is fetched through the operation line's document entry and shown in
        // the read-only field set.
        ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, productionOrdersLineObjectRow.DocumentAbsoluteEntrySBO);
        myProdOrderFKFieldSet.SetValuesForProdOrder(prodOrder);

        // Cleared on every load; it is filled only when PMX is enabled and the production order
        // warehouse is PMX managed.
        myProdOrderPmxWarehouse = null;
        if (BxPPSBOFactoryImpl.Me.BoConfiguration.PMXInterfaceEnabled)
        {
          myIsProdOrderWarehousePmxManaged = App.BLLModulesManager.GetBLLModule().PMX_GetProductionOrderWarehouseIsPMXManagedWarehouse(App.DBConnectionParams, productionOrdersLineObjectRow.DocumentAbsoluteEntrySBO);
          if (myIsProdOrderWarehousePmxManaged)
            myProdOrderPmxWarehouse = prodOrder.WarehouseSBO;
        }

        myProdOrderDocLineEditText.ValueAsInt = productionOrdersLineObjectRow.VisualOrderSBO + 1;
        myProdOrderOperationIDEditText.ValueAsString = productionOrdersLineObjectRow.BxID;
        myOperationCodeEditText.ValueAsString = productionOrdersLineObjectRow.ItemNoSBO;
        myOperationNameEditText.ValueAsString = productionOrdersLineObjectRow.ItemNameTrans;


        // All action checkboxes start cleared for a newly loaded order.
        myTransferMaterialCheckBox.ValueAsBool = false;
        myDeliverMaterialCheckBox.ValueAsBool = false;
        myPrintDeliveryNoteCheckBox.ValueAsBool = false;
        myProductsReceivedCheckBox.ValueAsBool = false;
        myGoodsReceiptPOCheckBox.ValueAsBool = false;

        // Fills the operation quantity and the read-only quantities from the line extension.
        UpdateOperationQuantities(purOrderLineExt);
        myOutsourcingUoMEditText.ValueAsString = purOrderLineExt.OutsourcingUoM;
        myItemsPerOutsourcingUoMEditText.ValueAsDecimal = purOrderLineExt.ItemsPerOutsourcingUoM;


        // The supplier is taken from the order itself, with emptyPurchaseOrder false so the order
        // just stored is kept.
        BusinessPartnersRow bpRow = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, puOrder.CardCodeSBO);
        SetBusinessPartner(bpRow, emptyPurchaseOrder: false);


        // Resets the posting header defaults and fills both grids for this order.
        InitGrid();

        if (goToOkMode)
          FormMode = BxFormMode.Ok;
      }
      finally
      {
        UnFreeze();
      }
    }

    /// <summary>
    /// The default operation quantity is what is still outstanding; for example 100 on order with
    /// 30 received gives 70.
    /// </summary>
    protected virtual void UpdateOperationQuantities(PurchaseOrderLineExtensionRow puOrderLineExt)
    {
      myOperationQuantityCompletedEditText.ValueAsDecimal = puOrderLineExt.QuantityOnOrder - puOrderLineExt.QuantityReceived;
      myQuantityOnOrderEditText.ValueAsDecimal = puOrderLineExt.QuantityOnOrder;
      myQuantityReceivedEditText.ValueAsDecimal = puOrderLineExt.QuantityReceived;
    }

    /// <summary>
    /// Re-reads the line extension by DocEntry; OnUpdateData uses it after posting so the displayed
    /// quantities include the new receipt.
    /// </summary>
    protected virtual void UpdateOperationQuantities(PurchaseOrdersRow puOrder)
    {
      PurchaseOrderLineExtensionRow puOrderLineExt = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(App.DBConnectionParams, puOrder.DocEntrySBO);
      UpdateOperationQuantities(puOrderLineExt);
    }

    /// <summary>
    /// Sets the header defaults: today's date, Ref2 equal to the purchase order number, generated
    /// remarks built from the order, production order and supplier, and an empty journal memo. It
    /// then refills both grids and clears every action checkbox.
    /// </summary>
    protected virtual void InitGrid()
    {
      PurchaseOrderLineExtensionRow puOrderLineExt = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(App.DBConnectionParams, myPurchaseOrder.DocEntrySBO);
      ProductionOrders_LinesRow prodOrderLineRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, puOrderLineExt.ProductionOrderOperationLineID);

      myDocDateEditText.ValueAsDateTime = App.GetDateTimeNow();
      myRef2EditText.ValueAsString = BxCoreUtility.IntToString(myPurchaseOrder.DocNumSBO);
      string defaultRemarks = BxPPSLocalization.L.OutsourcingOrderForProductionOrderFromOutsourcingSupplierFormat(BxCoreUtility.IntToString(myPurchaseOrder.DocNumSBO), BxCoreUtility.IntToString(prodOrderLineRow.DocNumberTrans), puOrderLineExt.Supplier);
      myCommentsEditText.ValueAsString = defaultRemarks;
      myJournalMemoEditText.ValueAsString = "";

      FillMaterialsToDeliverGrid();
      FillReceivedProductsGrid();

      myDeliverMaterialCheckBox.ValueAsBool = false;
      myTransferMaterialCheckBox.ValueAsBool = false;
      myProductsReceivedCheckBox.ValueAsBool = false;
      myPrintDeliveryNoteCheckBox.ValueAsBool = false;
      myGoodsReceiptPOCheckBox.ValueAsBool = false;
    }

    /// <summary>
    /// The three callbacks below feed the base choose-from-list queries with the current supplier
    /// and the series chosen in the UI.
    /// </summary>
    public override string SupplierForQueryWhenPurchOrderDocNumChooseFromListFormRequested(string editTextUID)
    {
      return mySupplierCode;
    }

    public override int SeriesForQueryWhenPurchOrderDocNumChooseFromListFormRequested(string editTextUID)
    {
      return GetCurrentSeriesPurchaseOrderFromUI();
    }

    public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
    {
      return GetCurrentSeriesProductionOrderFromUI();  
    }


    /// <summary>
    /// Combines the allowed-DocEntry IN filter with a series equality when a series is chosen; for
    /// series 12 the result is the series clause, then AND, then the IN clause.
    /// </summary>
    public override string PurchaseOrderGetWhereClauseForCFL(string editTextUID)
    {
      string sqlWhereClause = GetPurchaseOrderDocEntriesClauseINFilter();

      int series = SeriesForQueryWhenPurchOrderDocNumChooseFromListFormRequested(editTextUID);
      if (!BxCoreUtility.IsEmpty(series))
        sqlWhereClause = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.PurchaseOrders.SeriesSBOColumn, series) + " AND " + sqlWhereClause;

      return sqlWhereClause;
    }

    /// <summary>
    /// Collects production orders flagged planned or released, maps their AbsoluteEntry values to
    /// purchase order line extensions and returns an IN clause over those extensions' purchase
    /// order DocEntries.
    /// </summary>
    private string GetPurchaseOrderDocEntriesClauseINFilter()
    {
      // The ProdOrderParams object will only search production orders created in an specific stage. It does not check
      // whether it is possible to create purchase orders from those order. Some operations will be unusable but it
      // should not matter.
      BxPPSBLLModules.QueryParamClasses.ProdOrderParams prodOrderParams = new BxPPSBLLModules.QueryParamClasses.ProdOrderParams();
      prodOrderParams.IsPlanned = true;
      prodOrderParams.IsReleased = true;
      ProductionOrdersObjectList productionOrders = App.BLLModulesManager.GetBLLModule().ProdOrdersQueryFilterWithLines(App.DBConnectionParams, prodOrderParams);

      List<int> absoluteEntriesList = new List<int>();
      foreach (ProductionOrdersObjectRow prodOrderRow in productionOrders)
      {
        absoluteEntriesList.Add(prodOrderRow.AbsoluteEntrySBO);
      }

      PurchaseOrderLineExtensionDataTable purchOrderLineExts = App.BLLModulesManager.GetBLLModule().PurchaseOrderLineExtensionsGetByProductionOrderDocEntries(App.DBConnectionParams, absoluteEntriesList);
      // The list is reused: it now holds purchase order DocEntries instead of production order
      // entries.
      absoluteEntriesList = new List<int>();
      foreach (PurchaseOrderLineExtensionRow puoExtRow in purchOrderLineExts)
      {
        absoluteEntriesList.Add(puoExtRow.PurchaseOrderDocEntry);
      }
      // With no matches, " 1 = 0 " is returned, which no row satisfies, so the chooser shows an
      // empty list instead of every order.
      string whereClause = absoluteEntriesList.Count > 0 ? BxCoreUtility.ClauseIN<int>(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn, absoluteEntriesList) : " 1 = 0 ";

      return whereClause;
    }

    /// <summary>
    /// Clears the order, the line extension code, the production order fields, the checkboxes, the
    /// quantities, the header fields and both grids; with goToOkMode the form ends in Ok mode.
    /// </summary>
    protected virtual void OnPurchaseOrderErased(bool goToOkMode)
    {
      try
      {
        Freeze();

        myPurchaseOrder = null;
        myPurchaseOrderDocNumEditText.ValueAsString = "";
        myPurchaseOrderDueDateEditText.ValueAsString = "";
        myPurchaseOrderLineExtensionCode = null;
        myProdOrderDocEntry = 0;

        // The production order field set is reset to "0" with an empty description.
        myProdOrderFKFieldSet.SetValues("0", "");
        myProdOrderDocLineEditText.ValueAsInt = 0;
        myProdOrderOperationIDEditText.ValueAsString = "";
        myOperationCodeEditText.ValueAsString = "";
        myOperationNameEditText.ValueAsString = "";

        myTransferMaterialCheckBox.ValueAsBool = false;
        myDeliverMaterialCheckBox.ValueAsBool = false;
        myProductsReceivedCheckBox.ValueAsBool = false;
        myGoodsReceiptPOCheckBox.ValueAsBool = false;
        myOperationQuantityCompletedEditText.ValueAsDecimal = 0.0M;
        myQuantityOnOrderEditText.ValueAsDecimal = 0.0M;
        myQuantityReceivedEditText.ValueAsDecimal = 0.0M;

        myDocDateEditText.ValueAsString = "";
        myRef2EditText.ValueAsString = "";
        myCommentsEditText.ValueAsString = "";
        myJournalMemoEditText.ValueAsString = "";

        myGridMaterialsToDeliver.Empty();
        myGridProductsReceived.Empty();


        if (goToOkMode)
          FormMode = BxFormMode.Ok;
      }
      finally
      {
        UnFreeze();
      }
    }

    /// <summary>
    /// Removes the entry at index 0 repeatedly until the combo has no entries left.
    /// </summary>
    protected virtual void EmptyWarehousesComboBox()
    {
      while (mySupplierWarehouseComboBox.ComboBox.ValidValues.Count > 0)
        mySupplierWarehouseComboBox.ComboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
    }

    /// <summary>
    /// Loads the warehouses whose outsourcing partner is the current supplier. With none, the combo
    /// and the transfer option are disabled and a message names the supplier. Otherwise each
    /// warehouse is listed as "code - name", the first one is selected and transfer is enabled but
    /// unchecked.
    /// </summary>
    protected virtual void FillWarehousesComboBox()
    {
      WarehousesDataTable warehouses = App.BLLModulesManager.GetMasterDataBLLModule().WarehousesQueryByOutsourcingPartnerCode(App.DBConnectionParams, mySupplierCode);
      EmptyWarehousesComboBox();

      if (warehouses == null || warehouses.Count == 0)
      {
        mySupplierWarehouseComboBox.Enable = false;
        myTransferMaterialCheckBox.ValueAsBool = false;
        myTransferMaterialCheckBox.Enable = false;

        App.ShowBlueText(BxPPSLocalization.L.NoWarehouseForSupplierFormat(mySupplierCode));
      }
      else
      {
        mySupplierWarehouseComboBox.Enable = true;
        foreach (WarehousesRow warehouse in warehouses)
        {
          mySupplierWarehouseComboBox.ComboBox.ValidValues.Add(warehouse.WarehouseCodeSBO, warehouse.WarehouseCodeSBO + " - " + warehouse.WarehouseNameSBO);
        }
        WarehousesRow firstRow = warehouses[0];
        mySupplierWarehouseComboBox.ValueAsString = firstRow.WarehouseCodeSBO;

        myTransferMaterialCheckBox.ValueAsBool = false;
        myTransferMaterialCheckBox.Enable = true;
      }
    }

    /// <summary>
    /// Empties the materials grid and refills it with backflush lines included, in delivered mode.
    /// </summary>
    protected virtual void FillMaterialsToDeliverGrid()
    {
      Freeze();

      myGridMaterialsToDeliver.Empty();
      myGridMaterialsToDeliver.FillGrid(myPurchaseOrderLineExtensionCode, includeBackflush: true, transferOrDeliverEvent: true);

      UnFreeze();
    }

    /// <summary>
    /// Empties the products grid and refills it from the line extension.
    /// </summary>
    protected virtual void FillReceivedProductsGrid()
    {
      Freeze();

      myGridProductsReceived.Empty();
      myGridProductsReceived.FillGrid(myPurchaseOrderLineExtensionCode, myOperationQuantityCompletedEditText.ValueAsDecimal);

      UnFreeze();
    }

    /// <summary>
    /// Writes the given warehouse value into every row of both grids, then resizes their columns.
    /// </summary>
    protected virtual void OnWarehouseChanged(SAPbouiCOM.ValidValue newValue)
    {
      Freeze();

      SBODataTableDA table = myGridMaterialsToDeliver.GetDataTableData();
      for (int i = 0; i < table.Rows.Length; i++)
      {
        table.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, newValue.Value);
      }
      myGridMaterialsToDeliver.SetDataTableData(table);
      myGridMaterialsToDeliver.AutoResizeColumnsAndSetRowHeadersWidth();

      table = myGridProductsReceived.GetDataTableData();
      for (int i = 0; i < table.Rows.Length; i++)
      {
        table.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.WarehouseTransColumn, newValue.Value);
      }
      myGridProductsReceived.SetDataTableData(table);
      myGridProductsReceived.AutoResizeColumnsAndSetRowHeadersWidth();

      UnFreeze();

    }

    /// <summary>
    /// Hands the new operation quantity to the products grid, which prorates it over its rows.
    /// </summary>
    protected virtual void OnOperationQuantityCompletedChanged(decimal newOperationQuantity)
    {
      Freeze();
      myGridProductsReceived.UpdateQuantities(newOperationQuantity);
      UnFreeze();


    }

    protected virtual bool IsFormDataValid()
    {
      string supplier = mySupplierFKFieldSet.ValueAsString;
      string purchOrderDocNum = myPurchaseOrderDocNumEditText.ValueAsString;

      if (IsEmpty(supplier) || IsEmpty(purchOrderDocNum))
        return false;

      //-----------------------------------------------------------------------------------------

      if (myTransferMaterialCheckBox.ValueAsBool || myDeliverMaterialCheckBox.ValueAsBool)
      {
        SBODataTableDA matDataTable = myGridMaterialsToDeliver.GetDataTableData();
        for (int i = 0; i < matDataTable.Rows.Length; i++)
        {
          string warehouse = matDataTable.GetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn);
          if (IsEmpty(warehouse))
          {
            App.ShowErrorText(BxPPSLocalization.L.WarehouseCellIsEmptyInTheMaterialGridLineFormat(i + 1));
            return false;
          }
        }
      }

      //-----------------------------------------------------------------------------------------
      if (myProductsReceivedCheckBox.ValueAsBool)
      {
        SBODataTableDA prodDataTable = myGridProductsReceived.GetDataTableData();
        for (int i = 0; i < prodDataTable.Rows.Length; i++)
        {
          string warehouse = prodDataTable.GetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.WarehouseTransColumn);
          if (IsEmpty(warehouse))
          {
            App.ShowErrorText(BxPPSLocalization.L.WarehouseIsEmptyInProductsGridLineFormat(i + 1));
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Variant that first presses Tab so the value being edited is validated and stored, then
    /// validates and posts like OnUpdateButtonPressed.
    /// </summary>
    protected virtual void OnUpdateButtonPressed(BxBubbleEvent bubbleEvent)
    {
      PressTab(); // Make last value validation


      if (!IsFormDataValid())
        bubbleEvent.Value = false;
      else
      {
        if (!OnUpdateData(isCallback: false))
          bubbleEvent.Value = false;
      }
    }

    /// <summary>
    /// Prints one delivery note for a single document; isTransfer tells the report whether the
    /// entry is a stock transfer or an issue for production.
    /// </summary>
    protected virtual void PrintDeliveryNote(int docEntry, bool isTransfer, string cardCode)
    {
      System.Collections.Generic.List<KeyValuePair<int, bool>> deliveryNotes = new List<KeyValuePair<int, bool>>();
      deliveryNotes.Add(new KeyValuePair<int, bool>(docEntry, isTransfer));
      App.ServiceManager.ReportFactory.NewRpt_OutsourcingDeliveryNote(deliveryNotes, cardCode).ShowDialogAndPrint();
    }

    /// <summary>
    /// Posts at most one of the two material movements (deliver takes priority over transfer), then
    /// the product receipt and optionally a goods receipt PO, and finally reloads the grids. It
    /// returns false when the user cancels, when validation stops the run, or when the serial/batch
    /// selector is opened and the posting will resume later.
    /// </summary>
    protected virtual bool OnUpdateData(bool isCallback)
    {

      #region Check if the user really wants to proceed if there are already some lines entered.
      // Asks for confirmation whenever a material movement is chosen or the products grid has
      // rows; any answer other than button 1 (Ok) abandons the run.
      if ((myDeliverMaterialCheckBox.ValueAsBool || myTransferMaterialCheckBox.ValueAsBool) || myGridProductsReceived.RowCount > 0)
      {
        int messageBoxAnswer = App.MessageBox(BxPPSLocalization.L.TransactionsCannotBeModifiedLaterWantToProceed, 1, BxPPSLocalization.L.Ok, BxPPSLocalization.L.Cancel);
        if (messageBoxAnswer != 1) return false;
      }
      #endregion


      // An empty document date means now; any date later than the current moment is rejected.
      DateTime docDate;
      if (IsEmpty(myDocDateEditText.ValueAsString))
        docDate = App.GetDateTimeNow();
      else
        docDate = myDocDateEditText.ValueAsDateTime;
      if (docDate > App.GetDateTimeNow())
      {
        App.ShowErrorText(BxPPSLocalization.L.PostingDateLaterThanSystemDate);
        return false;
      }

      // Empty header texts are passed to the postings as null.
      string reference2 = myRef2EditText.ValueAsString;
      if (IsEmpty(reference2)) reference2 = null;

      string journalMemo = myJournalMemoEditText.ValueAsString;
      if (IsEmpty(journalMemo)) journalMemo = null;

      string vendorRefNum = myVendorRefNoEditText.ValueAsString;
      if (IsEmpty(vendorRefNum)) vendorRefNum = null;

      string remarks = myCommentsEditText.ValueAsString;
      if (IsEmpty(remarks)) remarks = null;

      // Both collections are rebuilt on every run, including the callback run;
      // TransferLineMaterials is keyed by grid row index, and those keys become the tags returned
      // by the selector.
      myGridMaterialsToDeliver.TransferLineMaterials = new BxDictionary<int, SerialBatchNumberTransferData>();
      myTransferedSerialBatchItems = new BxDictionary<string, ItemsRow>();

      // Delivery path: groups issue-for-production request lines by source warehouse so that one
      // issue document is posted per warehouse.
      if (myDeliverMaterialCheckBox.ValueAsBool)
      {
        // lineNo runs across all warehouses and advances only for rows that produce a request
        // line.
        int lineNo = 1;

        BxDictionary<string, IssueForProductionLineRequestDataTable> warehouseIssueForProductionLineRequestDataTable = new BxDictionary<string, IssueForProductionLineRequestDataTable>();
        for (int i = 0; i < myGridMaterialsToDeliver.RowCount; i++)
        {
          string itemCode = myGridMaterialsToDeliver.GetMaterialCodeForRow(i);
          string matID = myGridMaterialsToDeliver.GetProdOrderMaterialLineIDForRow(i);
          decimal quantityAvail = myGridMaterialsToDeliver.GetQuantityAvailableForRow(i);
          decimal quantityToTransferOrDeliver = myGridMaterialsToDeliver.GetQuantityToTransferOrDeliverForRow(i);
          decimal quantityDelivered = myGridMaterialsToDeliver.GetQuantityDeliveredForRow(i);
          decimal quantityPlanned = myGridMaterialsToDeliver.GetQuantityPlannedForRow(i);
          string warehouse = myGridMaterialsToDeliver.GetWarehouseCodeForRow(i);
          // The request table for a warehouse is created the first time a row uses that warehouse.
          if (!warehouseIssueForProductionLineRequestDataTable.ContainsKey(warehouse))
            warehouseIssueForProductionLineRequestDataTable.Add(warehouse, BxPPSDataSet.Me.NewIssueForProductionLineRequestDataTable());
          IssueForProductionLineRequestDataTable issForProdLineReqDataTableForWarehouse = warehouseIssueForProductionLineRequestDataTable[warehouse];

          bool finalValidation = true;

          // Confirms going over plan; for example planned 10, already delivered 8 and 5 to deliver
          // gives 13, which is more than 10, so the user is asked.
          if (quantityToTransferOrDeliver > 0.0M && quantityToTransferOrDeliver + quantityDelivered > quantityPlanned)
          {
            if (App.MessageBox(BxPPSLocalization.L.MaterialDeliveredQuantityWillExceedPlannedQuantityWantToProceedFormat(itemCode), 1, BxPPSLocalization.L.Ok, BxPPSLocalization.L.Cancel) != 1)
              finalValidation = false;
          }

          ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
          // Items managed by warehouse are checked against the grid's available quantity for that
          // warehouse; other items against their total stock quantity.
          if (item.ManageStockByWarehouseSBO)
          {
            if (quantityToTransferOrDeliver > quantityAvail)
            {
              App.MessageBox(BxPPSLocalization.L.MaterialNotEnoughMaterialInWarehouseInventoryTransactionWillNotBePerformedFormat(itemCode, warehouse));
              finalValidation = false;
            }
          }
          else
          {
            if (quantityToTransferOrDeliver > item.QuantityOnStockSBO)
            {
              App.MessageBox(BxPPSLocalization.L.MaterialNotEnoughMaterialInStockInventoryTransactionWillNotBePerformedFormat(itemCode));
              finalValidation = false;
            }
          }


          // With a PMX-managed production order warehouse, any row from another warehouse ends the
          // whole run before anything is posted.
          if (myIsProdOrderWarehousePmxManaged && myProdOrderPmxWarehouse != warehouse)
          {
            App.MessageBox(BxPPSLocalization.L.MaterialsCanBeDeliveredFromProductionOrderWarehouseFormat(itemCode));
            return false;
          }

          // Rows that pass validation and carry serial or batch numbers are recorded for the
          // selector, keyed by grid row index.
          if (finalValidation && quantityToTransferOrDeliver > 0.0M && (item.ManageBatchNumbersSBO || item.ManageSerialNumbersSBO))
          {
            myTransferedSerialBatchItems.Add(item.ItemCodeSBO, item);
            myGridMaterialsToDeliver.TransferLineMaterials.Add(i, new SerialBatchNumberTransferData(warehouse, itemCode, quantityToTransferOrDeliver));
          }

          // Only rows with a positive quantity that passed every check become request lines.
          if (quantityToTransferOrDeliver > 0.0M && finalValidation)
          {
            ProductionOrders_LinesRow prodLine = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, matID);
            IssueForProductionLineRequestRow issForProdLineReqRow = issForProdLineReqDataTableForWarehouse.NewIssueForProductionLineRequestRow();
            issForProdLineReqRow.ProductionOrderDocLineTrans = prodLine.LineNumberSBO;
            issForProdLineReqRow.ProductionOrderMaterialLineIDTrans = matID;
            issForProdLineReqRow.QuantityTrans = quantityToTransferOrDeliver;
            issForProdLineReqRow.WarehouseCodeTrans = warehouse;
            issForProdLineReqRow.IsPmxTransactionTrans = myIsProdOrderWarehousePmxManaged;
            issForProdLineReqRow.ItemCodeTrans = itemCode;
            // Name and Code both carry the running line number.
            issForProdLineReqRow.Name = issForProdLineReqRow.Code = lineNo.ToString();
            lineNo++;

            issForProdLineReqDataTableForWarehouse.AddIssueForProductionLineRequestRow(issForProdLineReqRow);
          }
        }
        // The selector opens only when serial or batch rows exist, no selection has been made yet,
        // this is not the callback run, the warehouse is not PMX managed and the configuration
        // forces entry; returning false postpones the posting until SetSelectedSerialBatches.
        if (myTransferedSerialBatchItems.Count > 0 && mySerialBatchRequestDataTable.Count == 0 && !isCallback && !myIsProdOrderWarehousePmxManaged && App.ServiceManager.ConfigService.PDCForceEnterMaterialSerialBatchQuantities)
        {
          App.ServiceManager.UIFactory.NewFrm_SerBatNumberSelection(myTransferedSerialBatchItems, myGridMaterialsToDeliver.TransferLineMaterials, this, myProdOrderDocEntry, 202, myGridMaterialsToDeliver.RowCount);
          return false;
        }
        string issueErrorMessage = null;
        // One issue for production is posted per warehouse that has lines, each optionally
        // followed by a printed delivery note.
        foreach (string warehouse in warehouseIssueForProductionLineRequestDataTable.Keys)
        {
          IssueForProductionLineRequestDataTable issForProdLineReqDataTableForWarehouse = warehouseIssueForProductionLineRequestDataTable[warehouse];
          if (issForProdLineReqDataTableForWarehouse.Count > 0)
          {
            try
            {
              // The remarks get a module prefix; when remarks is null, C# string concatenation
              // yields just the prefix.
              int issueForProductionEntry = App.BLLModulesManager.GetBLLModule().IssueForProduction(App.DBConnectionParams, issForProdLineReqDataTableForWarehouse, mySerialBatchRequestDataTable, null, myProdOrderDocEntry, docDate, myPurchaseOrderLineExtensionCode, reference2, App.BLLModulesManager.GetBLLModule().BXPREFIX_InventoryManagementMaterialsIssue + remarks, journalMemo, canPreValidateCorrespondents: true, ref issueErrorMessage, warehouse);
              if (myPrintDeliveryNoteCheckBox.ValueAsBool)
                PrintDeliveryNote(issueForProductionEntry, isTransfer: false, cardCode: mySupplierCode);
            }
            finally { mySerialBatchRequestDataTable.Clear(); }
          }
        }
      }
      else if (myTransferMaterialCheckBox.ValueAsBool)
      {
        // Transfer path: needs a customer linked to the vendor; without one a message is shown and
        // no material moves, but the product receipt below still runs.
        string linkedCustomer = App.BLLModulesManager.GetMasterDataBLLModule().SupplierGetLinkedCustomerForVendor(App.DBConnectionParams, mySupplierCode);
        BusinessPartnersRow linkedBP = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, linkedCustomer);
        if (IsEmpty(linkedCustomer) || linkedBP == null)
          App.MessageBox(BxPPSLocalization.L.VendorHasNoLinkedCustomerNoMaterialHasBeenTransferedFormat(mySupplierCode));
        else
        {
          int lineNo = 1;

          // Every transfer line goes to the supplier warehouse selected in the combo.
          string toWarehouse = mySupplierWarehouseComboBox.ComboBox.Selected.Value;
          BxDictionary<string, StockTransferLineRequestDataTable> warehouseStockTransfterLineRequestDataTable = new BxDictionary<string, StockTransferLineRequestDataTable>();
          for (int i = 0; i < myGridMaterialsToDeliver.RowCount; i++)
          {
            // Lines are grouped by source warehouse, so one stock transfer is posted per source.
            string fromWarehouse = myGridMaterialsToDeliver.GetWarehouseCodeForRow(i);
            if (!warehouseStockTransfterLineRequestDataTable.ContainsKey(fromWarehouse))
              warehouseStockTransfterLineRequestDataTable.Add(fromWarehouse, BxPPSDataSet.Me.NewStockTransferLineRequestDataTable());
            StockTransferLineRequestDataTable stkTrfLineReqDataTableForWarehouse = warehouseStockTransfterLineRequestDataTable[fromWarehouse];

            string itemCode = myGridMaterialsToDeliver.GetMaterialCodeForRow(i);
            string matID = myGridMaterialsToDeliver.GetProdOrderMaterialLineIDForRow(i);
            decimal quantityAvail = myGridMaterialsToDeliver.GetQuantityAvailableForRow(i);
            decimal quantityToTransferOrDeliver = myGridMaterialsToDeliver.GetQuantityToTransferOrDeliverForRow(i);
            decimal quantityTransfered = myGridMaterialsToDeliver.GetQuantityTransferedForRow(i);
            decimal quantityPlanned = myGridMaterialsToDeliver.GetQuantityPlannedForRow(i);

            bool finalValidation = true;

            // Unlike the delivery branch, this check also runs for zero quantities; for example
            // planned 10, transferred 7 and 4 to transfer gives 11, so the user is asked.
            if (quantityToTransferOrDeliver + quantityTransfered > quantityPlanned)
            {
              if (App.MessageBox(BxPPSLocalization.L.MaterialTransferedQuantityWillExceedPlannedQuantityWantToProceedFormat(itemCode), 1, BxPPSLocalization.L.Ok, BxPPSLocalization.L.Cancel) != 1)
                finalValidation = false;
            }

            ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
            if (item.ManageStockByWarehouseSBO)
            {
              if (quantityToTransferOrDeliver > quantityAvail)
              {
                App.MessageBox(BxPPSLocalization.L.MaterialNotEnoughMaterialInWarehouseInventoryTransactionWillNotBePerformedFormat(itemCode, fromWarehouse));
                finalValidation = false;
              }
            }
            else
            {
              if (quantityToTransferOrDeliver > item.QuantityOnStockSBO)
              {
                App.MessageBox(BxPPSLocalization.L.MaterialNotEnoughMaterialInStockInventoryTransactionWillNotBePerformedFormat(itemCode));
                finalValidation = false;
              }
            }


            // Here a PMX warehouse mismatch only skips the row instead of ending the run.
            if (myIsProdOrderWarehousePmxManaged && myProdOrderPmxWarehouse != fromWarehouse)
            {
              App.MessageBox(BxPPSLocalization.L.MaterialsCanBeDeliveredFromProductionOrderWarehouseFormat(itemCode));
              finalValidation = false;
            }

            if (finalValidation && quantityToTransferOrDeliver > 0.0M && (item.ManageBatchNumbersSBO || item.ManageSerialNumbersSBO))
            {
              myTransferedSerialBatchItems.Add(item.ItemCodeSBO, item);
              myGridMaterialsToDeliver.TransferLineMaterials.Add(i, new SerialBatchNumberTransferData(fromWarehouse, itemCode, quantityToTransferOrDeliver));
            }

            if (quantityToTransferOrDeliver > 0.0M && finalValidation)
            {
              StockTransferLineRequestRow stkTrfLineReqRow = stkTrfLineReqDataTableForWarehouse.NewStockTransferLineRequestRow();
              ProductionOrders_LinesRow prodLine = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, matID);
              stkTrfLineReqRow.ProductionOrderDocEntryTrans = myProdOrderDocEntry;
              stkTrfLineReqRow.ProductionOrderDocLineTrans = prodLine.LineNumberSBO;
              stkTrfLineReqRow.ItemCodeTrans = itemCode;
              stkTrfLineReqRow.QuantityTrans = quantityToTransferOrDeliver;
              stkTrfLineReqRow.ToWarehouseTrans = toWarehouse;
              stkTrfLineReqRow.IsPmxTransactionTrans = myIsProdOrderWarehousePmxManaged;
              stkTrfLineReqRow.Name = stkTrfLineReqRow.Code = lineNo.ToString();
              lineNo++;

              stkTrfLineReqDataTableForWarehouse.AddStockTransferLineRequestRow(stkTrfLineReqRow);
            }

          }

          // Same selector gate as in the delivery path.
          if (myTransferedSerialBatchItems.Count > 0 && mySerialBatchRequestDataTable.Count == 0 && !isCallback && !myIsProdOrderWarehousePmxManaged && App.ServiceManager.ConfigService.PDCForceEnterMaterialSerialBatchQuantities)
          {
            App.ServiceManager.UIFactory.NewFrm_SerBatNumberSelection(myTransferedSerialBatchItems, myGridMaterialsToDeliver.TransferLineMaterials, this, myProdOrderDocEntry, 202, myGridMaterialsToDeliver.RowCount);
            return false;
          }
          string transferErrorMessage = null;
          // One stock transfer per source warehouse with lines; the serial/batch table is cleared
          // after each attempt, even if the posting throws.
          foreach (string fromWarehouse in warehouseStockTransfterLineRequestDataTable.Keys)
          {
            StockTransferLineRequestDataTable stkTrfLineReqDataTableForWarehouse = warehouseStockTransfterLineRequestDataTable[fromWarehouse];
            if (stkTrfLineReqDataTableForWarehouse.Count > 0)
            {
              try
              {
                int stockTransferEntry = App.BLLModulesManager.GetBLLModule().StockTransfer(App.DBConnectionParams, stkTrfLineReqDataTableForWarehouse, mySerialBatchRequestDataTable, fromWarehouse, linkedCustomer, myPurchaseOrderLineExtensionCode, docDate, reference2, App.BLLModulesManager.GetBLLModule().BXPREFIX_StockTransfer + remarks, journalMemo, canPreValidateCorrespondents: true, ref transferErrorMessage, myIsProdOrderWarehousePmxManaged, myProdOrderDocEntry);
                if (myPrintDeliveryNoteCheckBox.ValueAsBool)
                  PrintDeliveryNote(stockTransferEntry, isTransfer: true, cardCode: mySupplierCode);
              }
              finally { mySerialBatchRequestDataTable.Clear(); }
            }
          }
        }
      }

      // Product receipt runs only when operation quantity is positive; main products and by- or
      // unfinished products are collected into separate request tables.
      if (myProductsReceivedCheckBox.ValueAsBool)
      {
        bool goodsReceiptPO = myGoodsReceiptPOCheckBox.ValueAsBool;
        decimal operationQuantity = myOperationQuantityCompletedEditText.ValueAsDecimal;
        if (operationQuantity > 0.0M)
        {
          ReceiptFromProductionLineRequestDataTable recFromProdLineReqDataTableForMainProduct = BxPPSDataSet.Me.NewReceiptFromProductionLineRequestDataTable();
          int lineNoForMainProduct = 1;
          ReceiptFromProductionLineRequestDataTable recFromProdLineReqDataTableForByOrUfProduct = BxPPSDataSet.Me.NewReceiptFromProductionLineRequestDataTable();
          int lineNoForByOrUfProduct = 1;

          bool success = true;

          // The line extension's received quantity is increased before any receipt document is
          // posted.
          App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionUpdateQuantityReceived(App.DBConnectionParams, myPurchaseOrderLineExtensionCode, operationQuantity);

          for (int i = 0; i < myGridProductsReceived.RowCount; i++)
          {
            VVProductTypeEnum prodType = myGridProductsReceived.GetProductTypeForRow(i);
            decimal quantityCompleted = myGridProductsReceived.GetCompletedQuantityForRow(i);
            
            // Rows whose completed quantity is zero or negative are skipped.
            if (quantityCompleted > 0.0M)
            {

              string matID = myGridProductsReceived.GetProductID(i);
              string productCode = myGridProductsReceived.GetProductCode(i);
              string warehouse = myGridProductsReceived.GetWarehouseCode(i);

              ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, productCode);

              {
                // Per-row lookups: the purchase order line product (whose Code goes into the
                // request) and the production order.
                var prodOrderProdProperties = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineProductsGetByPurchaseOrderLineExtensionCodeAndProductBxID(App.DBConnectionParams, myPurchaseOrderLineExtensionCode, matID);
                ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, myProdOrderDocEntry);

                var pmxPOExts = new PMXProductionOrderExtensionDataTable();
                string qualityStatusCode = string.Empty;
                {
                  // For a PMX-managed warehouse, the production order's PMX data is loaded; if its
                  // first row has no production line code, an exception stops the run at this
                  // point.
                  if (myIsProdOrderWarehousePmxManaged)
                  {
                    pmxPOExts = App.BLLModulesManager.GetBLLModule().PMX_GetProductionOrderPmxDatas(App.DBConnectionParams, myProdOrderDocEntry);

                    // This check guaranties that the production lines is selected in the LUM.
                    if(pmxPOExts.Count > 0)
                    {                      
                      if(BxCoreUtility.IsEmpty(pmxPOExts[0].ProductionLineCodeTrans))
                      {
                        throw new Exception($"Production line is not selected. Production order DocEntry {myProdOrderDocEntry}.");
                      }                    
                    }

                    // qualityStatusCode is still empty here, so the default production quality
                    // status is always fetched for PMX orders.
                    if (BxCoreUtility.IsEmpty(qualityStatusCode))
                      qualityStatusCode = App.BLLModulesManager.GetBLLModule().PMX_GetDefaultQualityStatusForProduction(App.DBConnectionParams);
                  }
                }

                // Main product lines are keyed by the production order's AbsoluteEntry; the other
                // type is keyed by the product line ID and also carries the product code.
                if (prodType == VVProductTypeEnum.MainProduct)
                {


                  ReceiptFromProductionLineRequestRow recFromProdLineReqRow = recFromProdLineReqDataTableForMainProduct.NewReceiptFromProductionLineRequestRow();
                  recFromProdLineReqRow.ProductionOrderDocEntryTrans = prodOrder.AbsoluteEntrySBO;
                  recFromProdLineReqRow.WarehouseCodeTrans = warehouse;
                  recFromProdLineReqRow.QuantityTrans = quantityCompleted;
                  recFromProdLineReqRow.RejectedTrans = false;
                  recFromProdLineReqRow.PurchaseOrderLineProductCodeTrans = prodOrderProdProperties.Code;
                  recFromProdLineReqRow.IsPmxTransactionTrans = myIsProdOrderWarehousePmxManaged;
                  if(pmxPOExts.Count > 0)
                  {
                    recFromProdLineReqRow.PmxQualityStatusCodeTrans = qualityStatusCode;
                    recFromProdLineReqRow.PmxStorageLocationCodeTrans = pmxPOExts[0].OutputLocationCodeTrans;
                    recFromProdLineReqRow.PmxBatchTrans = pmxPOExts[0].BatchTrans;
                    recFromProdLineReqRow.PmxBatch2Trans = pmxPOExts[0].Batch2Trans;
                    // A best-before date is sent only when it is later than the NULL_Date
                    // sentinel; otherwise an empty string is sent.
                    recFromProdLineReqRow.PmxBestBeforeDateTrans = pmxPOExts[0].BestBeforeDateTrans > BxCoreUtility.NULL_Date ? BxCoreUtility.DateToString(pmxPOExts[0].BestBeforeDateTrans) : string.Empty;
                    recFromProdLineReqRow.PmxLUIDTrans = "-1";
                    recFromProdLineReqRow.PmxSSCCTrans = string.Empty;
                    recFromProdLineReqRow.PmxQuantityTrans = BxCoreUtility.DecimalToString(quantityCompleted);
                  }
                  recFromProdLineReqRow.Name = recFromProdLineReqRow.Code = lineNoForMainProduct.ToString();
                  lineNoForMainProduct++;

                  recFromProdLineReqDataTableForMainProduct.AddReceiptFromProductionLineRequestRow(recFromProdLineReqRow);
                }
                else
                {
                  ReceiptFromProductionLineRequestRow recFromProdLineReqRow = recFromProdLineReqDataTableForByOrUfProduct.NewReceiptFromProductionLineRequestRow();
                  recFromProdLineReqRow.ProductionOrderProductLineIDTrans = matID;
                  recFromProdLineReqRow.ProductCodeTrans = productCode;
                  recFromProdLineReqRow.WarehouseCodeTrans = warehouse;
                  recFromProdLineReqRow.QuantityTrans = quantityCompleted;
                  recFromProdLineReqRow.RejectedTrans = false;
                  recFromProdLineReqRow.PurchaseOrderLineProductCodeTrans = prodOrderProdProperties.Code;
                  recFromProdLineReqRow.IsPmxTransactionTrans = myIsProdOrderWarehousePmxManaged;
                  if (pmxPOExts.Count > 0)
                  {
                    recFromProdLineReqRow.PmxQualityStatusCodeTrans = qualityStatusCode;
                    // Unfinished products go to the production line location with an empty LUID;
                    // others go to the output location.
                    recFromProdLineReqRow.PmxStorageLocationCodeTrans = item.IsUnfinishedProduct ? pmxPOExts[0].ProductionLineCodeTrans : pmxPOExts[0].OutputLocationCodeTrans;
                    recFromProdLineReqRow.PmxBatchTrans = pmxPOExts[0].BatchTrans;
                    recFromProdLineReqRow.PmxBatch2Trans = pmxPOExts[0].Batch2Trans;
                    recFromProdLineReqRow.PmxBestBeforeDateTrans = pmxPOExts[0].BestBeforeDateTrans > BxCoreUtility.NULL_Date ? BxCoreUtility.DateToString(pmxPOExts[0].BestBeforeDateTrans) : string.Empty;
                    if (item.IsUnfinishedProduct)
                      recFromProdLineReqRow.PmxLUIDTrans = string.Empty;
                    else
                      recFromProdLineReqRow.PmxLUIDTrans = "-1";
                    recFromProdLineReqRow.PmxSSCCTrans = string.Empty;
                    recFromProdLineReqRow.PmxQuantityTrans = BxCoreUtility.DecimalToString(quantityCompleted);
                  }
                  recFromProdLineReqRow.Name = recFromProdLineReqRow.Code = lineNoForByOrUfProduct.ToString();
                  lineNoForByOrUfProduct++;

                  recFromProdLineReqDataTableForByOrUfProduct.AddReceiptFromProductionLineRequestRow(recFromProdLineReqRow);
                }
              }
            }
            
          }

          // Each receipt reports failure through its error message, and a non-empty message turns
          // success false.
          if (recFromProdLineReqDataTableForMainProduct.Count > 0)
          {
            string mainProductErrorMessage = null;
            App.BLLModulesManager.GetBLLModule().ReceiptFromProductionMainProductOutsourced(App.DBConnectionParams, recFromProdLineReqDataTableForMainProduct, null, null, myPurchaseOrderLineExtensionCode, docDate, reference2, App.BLLModulesManager.GetBLLModule().BXPREFIX_InventoryManagementMainProductReceipt + remarks, journalMemo, canPreValidateCorrespondents: true, ref mainProductErrorMessage);
            success = IsEmpty(mainProductErrorMessage) && success;
          }

          if (recFromProdLineReqDataTableForByOrUfProduct.Count > 0)
          {
            string byOrUfProductErrorMessage = null;
            App.BLLModulesManager.GetBLLModule().ReceiptFromProductionByOrUfProductOutsourced(App.DBConnectionParams, recFromProdLineReqDataTableForByOrUfProduct, null, null, myPurchaseOrderLineExtensionCode, docDate, reference2, App.BLLModulesManager.GetBLLModule().BXPREFIX_InventoryManagementByUfProductReceipt + remarks, journalMemo, canPreValidateCorrespondents: true, ref byOrUfProductErrorMessage);
            success = IsEmpty(byOrUfProductErrorMessage) && success;
          }
          
          // When no product rows were posted, the operation's completed quantity and the
          // production line's completed quantities are raised directly; for example 20 completed
          // plus 5 gives 25, and the outsourced counter also grows when the operation is
          // outsourced.
          if (recFromProdLineReqDataTableForMainProduct.Count == 0 && recFromProdLineReqDataTableForByOrUfProduct.Count == 0)
          {
            ProductionOrderOperationObjectRow prodOrderOperRow = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, myProdOrderOperationIDEditText.ValueAsString);
            prodOrderOperRow.CompletedQuantity += operationQuantity;
            App.BLLModulesManager.GetBLLModule().ProductionOrderOperationUpdateOnlyOper(App.DBConnectionParams, prodOrderOperRow);

            ProductionOrders_LinesRow prodLine = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, prodOrderOperRow.Code);
            if(prodLine != null)
            {
              if(prodOrderOperRow.IsOutsourced)
                prodLine.CompletedOutsourcedQuantity += operationQuantity;
              prodLine.CompletedQuantity += operationQuantity;
              App.BLLModulesManager.GetBLLModule().ProdOrderLineUpdateCompletedAndRejectedQuantities(App.DBConnectionParams, prodLine);
            }
          }

          // A goods receipt PO is created only if every receipt succeeded; its quantity is
          // operation quantity times items per outsourcing UoM, for example 5 times 12 gives 60,
          // converted to double.
          if (success && goodsReceiptPO)
          {
            string goodsReceiptErrorMessage = null;
            App.BLLModulesManager.GetBLLModule().GoodsReceiptPOCreate(App.DBConnectionParams, mySupplierCode, myPurchaseOrder.DocEntrySBO,
                                                                      myOperationCodeEditText.ValueAsString,
                                                                      Convert.ToDouble(operationQuantity * myItemsPerOutsourcingUoMEditText.ValueAsDecimal),
                                                                      docDate, reference2, App.BLLModulesManager.GetBLLModule().BXPREFIX_InventoryManagementGoodsReceiptPO + remarks, journalMemo, vendorRefNum,
                                                                      true, ref goodsReceiptErrorMessage);
          }
        }
      }

      // Reloads defaults and grids and shows the updated received quantity; the method returns
      // true even if a posting reported an error message.
      InitGrid();
      UpdateOperationQuantities(myPurchaseOrder);

      return true;
    }

    /// <summary>
    /// Called by the selector. The selection is rebuilt into a fresh request table, one row per
    /// serial or batch per grid row tag, and then the whole posting is rerun with isCallback true,
    /// which skips the selector gate.
    /// </summary>
    public void SetSelectedSerialBatches(BxSortedDictionary<int, List<KeyValuePair<string, decimal>>> selectedSerialBatches)
    {
      mySerialBatchRequestDataTable = BxPPSDataSet.Me.NewIssueReceiptLineSerialBatchRequestDataTable();
      foreach (int tag in selectedSerialBatches.Keys)
      {
        var list = selectedSerialBatches[tag];

        int subCode = 0;
        foreach (KeyValuePair<string, decimal> pair in list)
        {
          IssueReceiptLineSerialBatchRequestRow issRecLineSerBatReqRow = mySerialBatchRequestDataTable.NewIssueReceiptLineSerialBatchRequestRow();
          // The sub-code restarts at 0 for each tag; the post-increment gives 0 to the first pair
          // and 1 to the second.
          issRecLineSerBatReqRow.Name = issRecLineSerBatReqRow.Code = subCode++.ToString();
          issRecLineSerBatReqRow.ItemCodeTrans = myGridMaterialsToDeliver.TransferLineMaterials[tag].ItemCode;
          issRecLineSerBatReqRow.SerialBatchNoTrans = pair.Key;
          issRecLineSerBatReqRow.QuantityTrans = pair.Value;
          // Lines point to request line codes tag + 1; for example grid row 0 refers to code "1".
          issRecLineSerBatReqRow.StockTransferLineReqCodeTrans = (tag + 1).ToString();
          issRecLineSerBatReqRow.IssueForProductionLineReqCodeTrans = (tag + 1).ToString();
          // The serial flag comes from the item captured during the run that opened the selector.
          issRecLineSerBatReqRow.IsSerialNumberTrans = myTransferedSerialBatchItems[issRecLineSerBatReqRow.ItemCodeTrans].ManageSerialNumbersSBO;

          mySerialBatchRequestDataTable.AddIssueReceiptLineSerialBatchRequestRow(issRecLineSerBatReqRow);
        }
      }
      // Restart transfer
      OnUpdateData(isCallback: true);
    }

    #endregion

    /// <summary>
    /// Materials grid: one row per purchase order line material, with the source warehouse and
    /// quantity cells edited by the user; warehouse changes refresh the available stock column.
    /// </summary>
    public class Grd_MaterialsToDeliver : BxGridDA
    {
      /// <summary>
      /// Same literal that the form's ItemEvent_ItemPressed compares against to enable grid
      /// preferences.
      /// </summary>
      public const string GRIDUID = "GRDMATTDEL";

      /// <summary>
      /// Set by the form's SetBusinessPartner and cleared when the supplier is erased.
      /// </summary>
      public string SupplierCode;

      /// <summary>
      /// UIDs of the unbound columns that are not tied to a data column: available quantity and the
      /// backflush marker.
      /// </summary>
      public const string UID_AVAILQTY = "COLAVAQTY";
      public const string UID_BACKFLUSH = "COLBCKFL";

      protected BxGridColumn myWarehouseColumn;
      protected BxGridColumn myQuantityColumn;

      /// <summary>
      /// Row index to material line warehouse, rebuilt by FillGrid.
      /// </summary>
      protected BxDictionary<int, string> myInternalDefaultWarehouses;

      /// <summary>
      /// Rebuilt by FillGrid and replaced again by OnUpdateData on each posting run.
      /// </summary>
      protected BxDictionary<int, SerialBatchNumberTransferData> myTransferLineMaterials;

      protected new ValmeTor App
      {
        get { return (ValmeTor)base.App; }
      }

      /// <summary>
      /// Typed access to the form's supplier, warehouse and checkbox state.
      /// </summary>
      protected new Frm_InventoryManagementForOutsourcing ContainerForm
      {
        get { return (Frm_InventoryManagementForOutsourcing)base.ContainerForm; }
      }

      public Grd_MaterialsToDeliver(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
        : base(app, parent, layoutConditions, GRIDUID, rows)
      {
      }


      /// <summary>
      /// Only the warehouse and quantity-to-move columns are not marked read-only; the row-type
      /// combo shows descriptions.
      /// </summary>
      public override void InitializeComponent()
      {


        BxGridColumn roTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.RowTypeColumn);
        roTypeColumn.ComboDisplayDescription = true;
        roTypeColumn.Editable = false;

        AddColumn(BxPPSLocalization.L.BackflushShort, UID_BACKFLUSH, SAPbouiCOM.BoGridColumnType.gct_CheckBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 1, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialNameTransColumn).Editable = false;

        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.ProductionOrderMaterialLineIDColumn).Editable = false;
        myWarehouseColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn,
                                                   SAPbouiCOM.BoLinkedObject.lf_Warehouses,
                                                   BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.WarehouseCodeSBOColumn),
                                                   null);

        AddColumn(BxPPSLocalization.L.AvailableQty, UID_AVAILQTY, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
        myQuantityColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityToTransferTransColumn, SAPbouiCOM.BoLinkedObject.lf_None, BxPPSLocalization.L.Qty);
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityPlannedColumn).Editable = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityTransferedColumn).Editable = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityDeliveredColumn).Editable = false;


        base.InitializeComponent();
      }

      /// <summary>
      /// Before the warehouse chooser opens, its filter is chosen from the form state; after a
      /// pick, the row's available quantity is refreshed. Delivering with a supplier warehouse
      /// allows non drop-ship warehouses of this supplier. Transferring with one, or delivering
      /// without one, allows non drop-ship warehouses with no outsourcing partner. Any other state
      /// allows only warehouses whose code is null.
      /// </summary>
      public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
        if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn))
        {
          if (eventData.BeforeAction)
          {
            var cnds = (SAPbouiCOM.Conditions)App.SBOApplication.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);

            if (!IsEmpty(ContainerForm.SupplierWarehouse) && ContainerForm.IsDeliverMaterialChecked)
            {
              var cnd = cnds.Add();
              // Brackets read as ((DropShip = N) AND (partner = supplier)).
              cnd.BracketOpenNum = 2;
              cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.DropShipSBOColumn);
              cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
              cnd.CondVal = "N";
              cnd.BracketCloseNum = 1;
              cnd.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
              cnd = cnds.Add();
              cnd.BracketOpenNum = 1;
              cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.OutsourcingPartnerCodeColumn);
              cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
              cnd.CondVal = ContainerForm.SupplierCode;
              cnd.BracketCloseNum = 2;

            }
            else if ((!IsEmpty(ContainerForm.SupplierWarehouse) && ContainerForm.IsTransferMaterialChecked) || (IsEmpty(ContainerForm.SupplierWarehouse) && ContainerForm.IsDeliverMaterialChecked))
            {
              var cnd = cnds.Add();
              // Brackets read as ((DropShip = N) AND ((partner = '') OR (partner IS NULL))), so an
              // empty and a null partner count the same.
              cnd.BracketOpenNum = 2;
              cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.DropShipSBOColumn);
              cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
              cnd.CondVal = "N";
              cnd.BracketCloseNum = 1;
              cnd.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
              cnd = cnds.Add();
              cnd.BracketOpenNum = 2;
              cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.OutsourcingPartnerCodeColumn);
              cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
              cnd.CondVal = "";
              cnd.BracketCloseNum = 1;
              cnd.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
              cnd = cnds.Add();
              cnd.BracketOpenNum = 1;
              cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.OutsourcingPartnerCodeColumn);
              cnd.Operation = SAPbouiCOM.BoConditionOperation.co_IS_NULL;
              cnd.BracketCloseNum = 3;
            }
            else
            {
              var cnd = cnds.Add();
              cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.WarehouseCodeSBOColumn);
              cnd.Operation = SAPbouiCOM.BoConditionOperation.co_IS_NULL;
            }
            SBOFormChooseFromLists.Item(myWarehouseColumn.CFL.ID).SetConditions(cnds);
          }
          else
          {
            UpdateAvailableQuantityForRow(eventData.Row);
          }
        }

        // The base handler runs after the filter is set, for both phases.
        base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
      }

      /// <summary>
      /// After a typed warehouse is validated, the available quantity for that row is recomputed.
      /// </summary>
      public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
        base.ItemEvent_Validate(eventData, bubbleEvent);

        if (!eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn))
        {
          UpdateAvailableQuantityForRow(eventData.Row);
        }
      }

      /// <summary>
      /// Available quantity is the item's in-stock quantity in the row's current warehouse.
      /// </summary>
      public void UpdateAvailableQuantityForRow(int row)
      {
        string itemCode = GetMaterialCodeForRow(row);
        string whsCode = GetWarehouseCodeForRow(row);
        decimal inStockQuantity = App.BLLModulesManager.GetMasterDataBLLModule().ItemWarehouseInfoGetInStockQuantityByItemCodeAndWarehouseCode(App.DBConnectionParams, itemCode, whsCode);
        SetValueDecimal(UID_AVAILQTY, row, inStockQuantity);
      }

      public BxDictionary<int, SerialBatchNumberTransferData> TransferLineMaterials
      {
        get { return myTransferLineMaterials; }
        set { myTransferLineMaterials = value; }
      }

      /// <summary>
      /// Rebuilds the grid: material lines are loaded and matched to their production order lines,
      /// backflush lines are optionally dropped, and each row is filled with an empty warehouse and
      /// a zero available quantity for the caller to set.
      /// </summary>
      public virtual void FillGrid(string purchaseOrderLineExtensionCode, bool includeBackflush, bool transferOrDeliverEvent)
      {
        EmptyFast();

        myInternalDefaultWarehouses = new BxDictionary<int, string>();

        myTransferLineMaterials = new BxDictionary<int, SerialBatchNumberTransferData>();


        PurchaseOrderLineMaterialsDataTable poLineMaterials = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(App.DBConnectionParams, purchaseOrderLineExtensionCode, false);

        var backFlushedLines = new List<PurchaseOrderLineMaterialsRow>();
        // Production order lines are cached by material code so the second pass does not query
        // again.
        var prodOrderLines = new BxDictionary<string, ProductionOrders_LinesRow>(); // Key = code of the purchase order line material
        foreach (PurchaseOrderLineMaterialsRow puoLineMat in poLineMaterials)
        {
          // Every material must have its production order line; otherwise an exception names the
          // missing ID.
          var prodOrderLine = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, puoLineMat.ProductionOrderMaterialLineID);
          if(prodOrderLine == null)
            throw new Exception(BxPPSLocalization.L.NoProductionOrderLineFoundForPOMatLineIDFormat(puoLineMat.ProductionOrderMaterialLineID));

          prodOrderLines.Add(puoLineMat.Code, prodOrderLine);

          // Lines with the backflush issue method are remembered both for filtering and for the
          // backflush column.
          if (prodOrderLine.ProductionOrderIssueTypeSBO == VVIssueMethodEnum.im_Backflush)
            backFlushedLines.Add(puoLineMat);
        }

        // Filter materials in different lists, with or without backflush
        if (!includeBackflush)
        {
          // Removing from the data table before AppendRows keeps the row count equal to the rows
          // actually shown.
          foreach(PurchaseOrderLineMaterialsRow poLineMat in backFlushedLines)
            poLineMaterials.RemovePurchaseOrderLineMaterialsRow(poLineMat);

        }

        // This calls add new rows!
        AppendRows(poLineMaterials.Count);

        SBODataTableDA dataTable = GetDataTableData();

        int i = 0;
        foreach (PurchaseOrderLineMaterialsRow poLineMaterial in poLineMaterials)
        {
          var prodOrderLine = prodOrderLines[poLineMaterial.Code];

          dataTable.SetValueInt(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.RowTypeColumn, BxPPSDataSet.VVBOMRowType.ToInt(poLineMaterial.RowType));
          // The backflush column is true when the material is in the collected backflush list.
          dataTable.SetValueBool(i, UID_BACKFLUSH, backFlushedLines.Contains(poLineMaterial));
          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialCodeColumn, poLineMaterial.MaterialCode);
          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialNameTransColumn, poLineMaterial.MaterialNameTrans);
          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.ProductionOrderMaterialLineIDColumn, poLineMaterial.ProductionOrderMaterialLineID);

          myInternalDefaultWarehouses.Add(i, prodOrderLine.WarehouseSBO);

          // The warehouse starts empty; the checkbox handlers or UpdateWarehouses assign it.
          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, "");
          dataTable.SetValueDecimal(i, UID_AVAILQTY, 0.0M);

          // Delivered mode subtracts the delivered quantity, transfer mode the transferred one;
          // for example planned 10 and delivered 12 gives -2.
          decimal quantityToMove = poLineMaterial.QuantityPlanned - (transferOrDeliverEvent ? poLineMaterial.QuantityDelivered : poLineMaterial.QuantityTransfered);
          // Negative remainders are clamped, so the -2 above is shown as 0.
          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityToTransferTransColumn, Math.Max(quantityToMove, 0.0M));

          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityPlannedColumn, poLineMaterial.QuantityPlanned);
          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityTransferedColumn, poLineMaterial.QuantityTransfered);
          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityDeliveredColumn, poLineMaterial.QuantityDelivered);
          i++;
        }

        // The row-type combo gets its valid values before the data is written back.
        Column(BxPPSDataSet.Me.PurchaseOrderLineMaterials.RowTypeColumn).ValidValues = BxPPSDataSet.VVBOMRowType.Me;

        SetDataTableData(dataTable);
        AutoResizeColumnsAndSetRowHeadersWidth();
      }

      /// <summary>
      /// Assigns source warehouses. For delivery: the supplier warehouse, or each line's own
      /// warehouse when none is selected. Otherwise: each line's own warehouse, except when that
      /// equals the supplier warehouse. In every case the available quantities are then refreshed.
      /// </summary>
      public virtual void UpdateWarehouses(bool isForDelivery)
      {
        string supplierWarehouse = ContainerForm.SupplierWarehouse;
        if (isForDelivery)
        {
          // In case of outsourcing warehouse
          if (!IsEmpty(supplierWarehouse))
          {
            for (int i = 0; i < RowCount; i++)
            {
              SetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, i, supplierWarehouse);
            }
          }
          else
          {
            for (int i = 0; i < RowCount; i++)
            {
              string prodOrderMaterialLineID = GetProdOrderMaterialLineIDForRow(i);
              ProductionOrders_LinesRow materialLineRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, prodOrderMaterialLineID);
              SetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, i, materialLineRow.WarehouseSBO);
            }
          }
        }
        else
        {
          // In case of normal stock movement (transfer or receipt)

          ProductionOrders_LinesObjectList prodOrderLines = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLinesQueryByDocEntry(App.DBConnectionParams, ContainerForm.ProductionOrderDocEntry);

          for (int i = 0; i < RowCount; i++)
          {
            string prodOrderMaterialLineID = GetValueString(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineMaterials.ProductionOrderMaterialLineIDColumn), i);
            string itemCode = GetValueString(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialCodeColumn), i);
            // The material line is found in the production order's line list by its ID.
            ProductionOrders_LinesObjectRow materialLineRow = prodOrderLines.FindRowByBxID(prodOrderMaterialLineID);

            string newWarehouse;

            // Case-insensitive invariant comparison, so "w01" matches "W01".
            if (String.Compare(materialLineRow.WarehouseSBO, supplierWarehouse, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
              // Material line warehouse si linked to an outsourcing warehouse => set a different warehouse
              Dictionary<string, decimal> itemWarehouseInfosByWhsCode = App.BLLModulesManager.GetMasterDataBLLModule().ItemWarehouseInfoGetInStockQuantitiesByItemCode(App.DBConnectionParams, itemCode);
              WarehousesDataTable warehouses = App.BLLModulesManager.GetMasterDataBLLModule().WarehousesQuery(App.DBConnectionParams);
              string replacementWarehouse = null;
              foreach (WarehousesRow warehouseRow in warehouses)
              {
                // A candidate must have no outsourcing partner and positive stock of the item; for
                // example stock only in W1 picks W1, stock in W1 and W3 picks none.
                if (IsEmpty(warehouseRow.OutsourcingPartnerCode) && itemWarehouseInfosByWhsCode.ContainsKey(warehouseRow.WarehouseCodeSBO) && itemWarehouseInfosByWhsCode[warehouseRow.WarehouseCodeSBO] > 0.0M)
                {
                  // A second candidate makes the choice ambiguous, so the replacement is dropped
                  // and the search stops.
                  if (!IsEmpty(replacementWarehouse))
                  {
                    replacementWarehouse = null;
                    break;
                  }
                  replacementWarehouse = warehouseRow.WarehouseCodeSBO;
                }
              }
              if (!IsEmpty(replacementWarehouse))
                newWarehouse = replacementWarehouse;
              else
                newWarehouse = ""; // No other warehouse has enough material
            }
            else
            {
              newWarehouse = materialLineRow.WarehouseSBO;
            }

            SetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, i, newWarehouse);
          }
        }

        // Available quantities are refreshed for every row after warehouses change.
        for (int i = 0; i < RowCount; i++)
          UpdateAvailableQuantityForRow(i);
      }

      /// <summary>
      /// Blanks every warehouse and zeroes every available quantity without removing rows.
      /// </summary>
      public virtual void EmptyWarehouses()
      {
        for (int i = 0; i < RowCount; i++)
        {
          SetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, i, "");
          SetValueDecimal(UID_AVAILQTY, i, 0.0M);
        }
          
      }

      /// <summary>
      /// Row accessors read one cell by column; the form's OnUpdateData and the checkbox handlers
      /// use them with zero-based row indexes.
      /// </summary>
      public virtual string GetMaterialCodeForRow(int row)
      {
        return GetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialCodeColumn, row);
      }

      public virtual string GetProdOrderMaterialLineIDForRow(int row)
      {
        return GetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.ProductionOrderMaterialLineIDColumn, row);
      }

      public virtual string GetWarehouseCodeForRow(int row)
      {
        return GetValueString(BxPPSDataSet.Me.PurchaseOrderLineMaterials.WarehouseTransColumn, row);
      }

      /// <summary>
      /// Reads the unbound available-quantity column filled by UpdateAvailableQuantityForRow.
      /// </summary>
      public virtual decimal GetQuantityAvailableForRow(int row)
      {
        return GetValueDecimal(UID_AVAILQTY, row);
      }

      public virtual decimal GetQuantityToTransferOrDeliverForRow(int row)
      {
        return GetValueDecimal(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityToTransferTransColumn, row);
      }

      public virtual decimal GetQuantityPlannedForRow(int row)
      {
        return GetValueDecimal(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityPlannedColumn, row);
      }

      public virtual decimal GetQuantityTransferedForRow(int row)
      {
        return GetValueDecimal(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityTransferedColumn, row);
      }

      public virtual decimal GetQuantityDeliveredForRow(int row)
      {
        return GetValueDecimal(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityDeliveredColumn, row);
      }
    }

    /// <summary>
    /// Products grid: one row per product of the purchase order line, with a receiving warehouse
    /// and a completed quantity that follows the operation quantity.
    /// </summary>
    public class Grd_ProductsReceived : BxGridDA
    {
      /// <summary>
      /// Same literal that the form compares against to enable grid preferences.
      /// </summary>
      public const string GRIDUID = "GRDPRORCVD";

      public string SupplierCode;

      protected BxGridColumn myWarehouseColumn;

      /// <summary>
      /// Line extension code remembered by FillGrid.
      /// </summary>
      protected string myPurchaseLineExtensionCode;


      protected new ValmeTor App
      {
        get { return (ValmeTor)base.App; }
      }

      public Grd_ProductsReceived(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
        : base(app, parent, layoutConditions, GRIDUID, rows)
      {
        
      }


      /// <summary>
      /// The product line ID column is hidden but still read by GetProductID and UpdateQuantities;
      /// only the warehouse column is left without a read-only flag.
      /// </summary>
      public override void InitializeComponent()
      {
        BxGridColumn prodTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductTypeColumn);
        prodTypeColumn.ComboDisplayDescription = true;
        prodTypeColumn.Editable = false;

        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductionOrderProductLineIDColumn).Visible = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductNameTransColumn).Editable = false;

        myWarehouseColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.WarehouseTransColumn,
                                                   SAPbouiCOM.BoLinkedObject.lf_Warehouses,
                                                   BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.WarehouseCodeSBOColumn),
                                                   null);

        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityCompletedTransColumn).Editable = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityToReceiveColumn).Editable = false;
        AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityReceivedColumn).Editable = false;
        

        base.InitializeComponent();
      }

      /// <summary>
      /// Before the warehouse chooser opens, it is limited to non drop-ship warehouses with an
      /// empty or null outsourcing partner, using the same bracket layout as the materials grid.
      /// </summary>
      public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
        if (eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineProducts.WarehouseTransColumn))
        {
          var cnds = (SAPbouiCOM.Conditions)App.SBOApplication.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);

          var cnd = cnds.Add();
          cnd.BracketOpenNum = 2;
          cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.DropShipSBOColumn);
          cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
          cnd.CondVal = "N";
          cnd.BracketCloseNum = 1;
          cnd.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
          cnd = cnds.Add();

          cnd.BracketOpenNum = 2;
          cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.OutsourcingPartnerCodeColumn);
          cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
          cnd.CondVal = "";
          cnd.BracketCloseNum = 1;
          cnd.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
          cnd = cnds.Add();
          cnd.BracketOpenNum = 1;
          cnd.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Warehouses.OutsourcingPartnerCodeColumn);
          cnd.Operation = SAPbouiCOM.BoConditionOperation.co_IS_NULL;
          cnd.BracketCloseNum = 3;

          SBOFormChooseFromLists.Item(myWarehouseColumn.CFL.ID).SetConditions(cnds);
        }

        base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
      }

      /// <summary>
      /// Appends one row per line product; callers empty the grid first. The warehouse comes from
      /// the product line, or, when the ID is not a line, from the production order with that ID.
      /// </summary>
      public virtual void FillGrid(string purchaseOrderLineExtensionCode, decimal initialOperationQuantity)
      {
        PurchaseOrderLineProductsDataTable poLineMaterials = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineProductsQueryByPurchaseOrderLineExtensionCode(App.DBConnectionParams, purchaseOrderLineExtensionCode);
        AppendRows(poLineMaterials.Rows.Count);

        SBODataTableDA dataTable = GetDataTableData();
        int i = 0;
        foreach (PurchaseOrderLineProductsRow poLineProd in poLineMaterials)
        {
          string prodWarehouse = null;
          ProductionOrders_LinesRow prodOrderLine = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, poLineProd.ProductionOrderProductLineID);
          if (prodOrderLine != null)
          {
            // Production order product line or main product line
            prodWarehouse = prodOrderLine.WarehouseSBO;
          }
          else
          {
            // Production order line
            ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByObjEntry(App.DBConnectionParams, poLineProd.ProductionOrderProductLineID);
            prodWarehouse = prodOrder.WarehouseSBO;
          }

          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductionOrderProductLineIDColumn, poLineProd.ProductionOrderProductLineID);
          dataTable.SetValueInt(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductTypeColumn, BxPPSDataSet.VVProductType.ToInt(poLineProd.ProductType));
          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductCodeColumn, poLineProd.ProductCode);
          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductNameTransColumn, poLineProd.ProductNameTrans);
          dataTable.SetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.WarehouseTransColumn, prodWarehouse);

          // Default completed quantity is to receive minus received, without clamping; for example
          // 50 and 20 give 30.
          decimal quantityToMove =  poLineProd.QuantityToReceive - poLineProd.QuantityReceived;
          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityCompletedTransColumn, quantityToMove);
          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityToReceiveColumn, poLineProd.QuantityToReceive);
          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityReceivedColumn, poLineProd.QuantityReceived);

          ++i;
        }
        myPurchaseLineExtensionCode = purchaseOrderLineExtensionCode;
        Column(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductTypeColumn).ValidValues = BxPPSDataSet.VVProductType.Me;
        SetDataTableData(dataTable);
        AutoResizeColumnsAndSetRowHeadersWidth();
      }

      /// <summary>
      /// Prorates the operation quantity: each row gets operation quantity times its planned share
      /// of the production order. For example, an order planned at 100 and a by-product line
      /// planned at -10 give a share of 0.1, so 40 becomes 4; the main product share is 1.
      /// </summary>
      public virtual void UpdateQuantities(decimal operationQuantity)
      {
        SBODataTableDA dataTable = GetDataTableData();
        for (int i = 0; i < dataTable.Rows.Length; i++)
        {
          string prodOrderLineID = dataTable.GetValueString(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductionOrderProductLineIDColumn);

          int prodOrderDocEntry;
          decimal plannedQuantity;
          ProductionOrdersObjectRow prodOrder;

          //---------------------------------------------------------
          // Removes the DB version if it is a database request
          ProductionOrders_LinesRow prodLine = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, prodOrderLineID);
          ProductionOrders_LinesObjectRow prodLineObj = null;

          if (prodLine != null)
          {
            prodLineObj = new ProductionOrders_LinesObjectRow();
            prodLineObj.LoadFromDataRowWithAllProperties(prodLine);

            // As in OnPurchaseOrderChanged, the fetched DataRow is deleted once its values are
            // copied.
            prodLine.Delete();
            prodLine = null;
          }
          //---------------------------------------------------------

          // Is ProdOrderLine product
          if (prodLineObj != null)
          {
            prodOrderDocEntry = prodLineObj.DocumentAbsoluteEntrySBO;
            // Product line planned quantities are negated before dividing, so -10 becomes 10.
            plannedQuantity = -prodLineObj.PlannedQuantitySBO;
            prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, prodOrderDocEntry);
          }
          else // Is ProdOrder product
          {
            prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByObjEntry(App.DBConnectionParams, prodOrderLineID);
            // An ID that is neither a product line nor a production order stops the update with an
            // exception.
            if (prodOrder == null) throw new Exception(BxPPSLocalization.L.NoProductLineNorProductionOrderFoundForIDFormat(prodOrderLineID));
            prodOrderDocEntry = prodOrder.AbsoluteEntrySBO;
            plannedQuantity = prodOrder.PlannedQuantitySBO;
          }


          // Quantity prorata
          decimal quantityToMove = plannedQuantity / prodOrder.PlannedQuantitySBO;


          // The share is planned quantity divided by the order's planned quantity; a zero order
          // quantity makes the decimal division throw.
          dataTable.SetValueDecimal(i, BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityCompletedTransColumn, operationQuantity * quantityToMove);

        }
        SetDataTableData(dataTable);
        AutoResizeColumnsAndSetRowHeadersWidth();
      }

      /// <summary>
      /// Accessors used by OnUpdateData to build the receipt request lines.
      /// </summary>
      public virtual string GetProductCode(int row)
      {
        return GetValueString(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductCodeColumn, row);
      }

      public virtual string GetWarehouseCode(int row)
      {
        return GetValueString(BxPPSDataSet.Me.PurchaseOrderLineProducts.WarehouseTransColumn, row);
      }

      public virtual string GetProductID(int row)
      {
        return GetValueString(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductionOrderProductLineIDColumn, row);
      }

      public virtual decimal GetCompletedQuantityForRow(int row)
      {
        return GetValueDecimal(BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityCompletedTransColumn, row);
      }

      /// <summary>
      /// The product type is stored as an int in the grid and converted back to the enum.
      /// </summary>
      public virtual VVProductTypeEnum GetProductTypeForRow(int row)
      {
        return BxPPSDataSet.VVProductType.ToEnum(GetValueInt(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductTypeColumn, row));
      }

    }
  }
}
