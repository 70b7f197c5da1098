using System;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using BxLib;
using BxLib.UI;
using BxLib.DB;
using BxLibCore;
using BxLibCore.DB.Query;
using BxLibCore.DI;
using ValmeTor.UISupport;
using ValmeTor.UISupport.SBOForm;
using BxPPSLocalization;
using BxPPSBLLModules;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Formularz szczegó&#378;y o zamówieniu do produkcji zewnętrznej
  /// </summary>
  public class Frm_PurchaseOrderForOutsourcedManufacturingDetails : BxPPSFormDA
  {
    #region Wykaz obrazów i zasobów. Sta&#322;e. Listy innych formularzy
    /// <summary>Kod typu formularza w SAP Business One</summary>
    public const String FORM_TYPE_CODE = "BXPPSPOOMD";
    /// <summary>UID pola ilości otwartej</summary>
    public const String UID_QUANTITYOPEN = "BXQTYOPEN";

    #endregion

    #region Zmienne prywatne i chronione

    /// <summary>Etykieta pozycji z kodem dostawcy</summary>
    protected BxLabeledItem mySupplierCodeItem;
    /// <summary>Etykieta pozycji z nazwą dostawcy</summary>
    protected BxLabeledItem mySupplierNameItem;
    /// <summary>Etykieta pozycji z kodem operacji</summary>
    protected BxLabeledItem myOperationCodeItem;
    /// <summary>Etykieta pozycji z nazwą operacji</summary>
    protected BxLabeledItem myOperationNameItem;
    /// <summary>Etykieta pozycji z ilością do zamówienia</summary>
    protected BxLabeledItem myQuantityToOrderItem;
    /// <summary>Etykieta pozycji z ilością zamówioną</summary>
    protected BxLabeledItem myQuantityOnOrderItem;
    /// <summary>Etykieta pozycji z ilością przyjętą</summary>
    protected BxLabeledItem myQuantityReceivedItem;
    /// <summary>Etykieta pozycji z ilością otwartą</summary>
    protected BxLabeledItem myQuantityOpenItem;
    /// <summary>Etykieta pozycji z kluczem zamówienia zakupu</summary>
    protected BxLabeledItem myPurchaseOrderDocEntryItem;
    /// <summary>Etykieta pozycji z numerem zamówienia zakupu</summary>
    protected BxLabeledItem myPurchaseOrderDocNumItem;
    /// <summary>Etykieta pozycji z kluczem zlecenia produkcyjnego</summary>
    protected BxLabeledItem myProdOrderDocEntryItem;
    /// <summary>Etykieta pozycji z numerem zlecenia produkcyjnego</summary>
    protected BxLabeledItem myProdOrderDocNumItem;
    /// <summary>Etykieta pozycji z wierszem zlecenia produkcyjnego</summary>
    protected BxLabeledItem myProdOrderDocLineItem;
    /// <summary>Etykieta pozycji z kodem operacji zlecenia produkcyjnego</summary>
    protected BxLabeledItem myProdOrderOpCodeItem;
    /// <summary>Siatka produktów</summary>
    protected Grd_PurchaseOrderDetailsProducts myGridProducts;
    /// <summary>Siatka materiałów</summary>
    protected Grd_PurchaseOrderDetailsMaterials myGridMaterials;
    /// <summary>Rozszerzenie pozycji zamówienia do załadowania przy uruchomieniu</summary>
    protected BxPPSDataSet.PurchaseOrderLineExtensionRow myPuOExtensionToLoad;

    #endregion

    #region Konstruktor

    /// <summary>Konstruktor</summary>
    /// <param name="app">Program nadrzędny</param>
    /// <param name="puoExt">Rozszerzenie pozycji zamówienia zewnętrznego do zasilenia formularza</param>
    public Frm_PurchaseOrderForOutsourcedManufacturingDetails(BxApplication app, BxPPSDataSet.PurchaseOrderLineExtensionRow puoExt)
      : base(app, FORM_TYPE_CODE, L.PurchaseOrderForOutsourcedManufacturingDetails, 600, 400, 2, null, puoExt)
    {}

    #endregion

    #region Metody

    /// <summary>Przedinicjalizacja formularza</summary>
    /// <param name="instanceParam">Parametr określony podczas tworzenia nowego formularza</param>
    protected override void PreInitialize(Object instanceParam)
    {
      // The row passed to the constructor reaches this method as instanceParam; it is kept so
      // OnLoadCompleted can fill the form once the items exist. Null here means the form opens
      // empty.
      myPuOExtensionToLoad = (BxPPSDataSet.PurchaseOrderLineExtensionRow) instanceParam;
      base.PreInitialize(instanceParam);
    }

    /// <summary> Ładowanie zakończone</summary>
    protected override void OnLoadCompleted()
    {
      base.OnLoadCompleted();

      // Loading waits until after base.OnLoadCompleted, because the labeled items and both grids
      // are created in InitializeComponent and must exist before values are written into them.
      if (myPuOExtensionToLoad != null)
      {
        // Jeśli mamy wskazane rozszerzenie pozycji zamówienia do załadowania to je ładujemy
        var materialsDataTable = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(App.DBConnectionParams, myPuOExtensionToLoad.Code, true);
        // Both tables are read before any item is filled, so a failing query leaves the form
        // untouched rather than half filled.
        BxPPSDataSet.PurchaseOrderLineProductsDataTable productsDataTable = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineProductsQueryByPurchaseOrderLineExtensionCode(App.DBConnectionParams, myPuOExtensionToLoad.Code);
        // FillForm dereferences myPuOExtensionToLoad without a check; it is only called inside
        // this non-null branch.
        FillForm();
        // The materials grid keeps a reference to this table; GetGridContents later writes edited
        // quantities back into the same rows, so the table must not be replaced between filling
        // and saving.
        myGridMaterials.FillGrid(materialsDataTable);
        myGridProducts.FillGrid(productsDataTable);
      }
    }

    /// <summary>Załadowanie formularza według wskazanego dokumentu zewnętrznego</summary>
    protected void FillForm()
    {
      SetUDSStringValue(mySupplierCodeItem, myPuOExtensionToLoad.Supplier);
      SetUDSStringValue(mySupplierNameItem, myPuOExtensionToLoad.SupplierNameTrans);
      SetUDSStringValue(myOperationCodeItem, myPuOExtensionToLoad.OperationCode);
      SetUDSStringValue(myOperationNameItem, myPuOExtensionToLoad.OperationNameTrans);
      SetUDSDecimalValue(myQuantityToOrderItem, myPuOExtensionToLoad.PlannedQuantityTrans);
      SetUDSDecimalValue(myQuantityOnOrderItem, myPuOExtensionToLoad.QuantityOnOrder);
      SetUDSDecimalValue(myQuantityReceivedItem, myPuOExtensionToLoad.QuantityReceived);
      SetUDSDecimalValue(myQuantityOpenItem, myPuOExtensionToLoad.QuantityOnOrder - myPuOExtensionToLoad.QuantityReceived);
      SetUDSIntValue(myPurchaseOrderDocEntryItem, myPuOExtensionToLoad.PurchaseOrderDocEntry);
      SetUDSIntValue(myPurchaseOrderDocNumItem, myPuOExtensionToLoad.PurchaseOrderDocNum);
      SetUDSIntValue(myProdOrderDocEntryItem, myPuOExtensionToLoad.ProductionOrderDocEntry);
      SetUDSIntValue(myProdOrderDocNumItem, myPuOExtensionToLoad.ProductionOrderDocNum);
      SetUDSIntValue(myProdOrderDocLineItem, myPuOExtensionToLoad.ProductionOrderDocLine);
      // This value is later read back as a string and passed to the operation details form when
      // the linked button of this item is pressed.
      SetUDSStringValue(myProdOrderOpCodeItem, myPuOExtensionToLoad.ProductionOrderOperationLineID);
    }

    #endregion


    #region IBxForm Members

    //---------------------------------------------------------------------------------------------
    /// <summary>Inicjalizuje komponenty wyglądu formularza</summary>
    public override void InitializeComponent()
    {
      // Górny boks pozycji
      BxItemBox itemBox = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(1, true, 5, false));
      BxLabeledItem lblItem;

      // Kod dostawcy
      mySupplierCodeItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.SupplierColumn, 1024, BxLinkedObject.lf_BusinessPartner, "CardCode"); lblItem.Enable = false;
      mySupplierNameItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.SupplierNameTransColumn); lblItem.Enable = false;

      // Kod operacji
      myOperationCodeItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.OperationCodeColumn, 1024, BxLinkedObject.lf_Items, "ItemCode"); lblItem.Enable = false;
      myOperationNameItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.OperationNameTransColumn); lblItem.Enable = false;

      // Wyniki
      myQuantityToOrderItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.PlannedQuantityTransColumn);
      myQuantityOnOrderItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.QuantityOnOrderColumn); lblItem.Enable = false;
      myQuantityReceivedItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.QuantityReceivedColumn); lblItem.Enable = false;
      myQuantityOpenItem = lblItem = itemBox.AddLabeledEditText(L.OpenQuantity, UID_QUANTITYOPEN, 0, 0, UID_QUANTITYOPEN, null, BxDataType.Sum, BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.PurchaseOrderLineExtension.QuantityOnOrderColumn)); lblItem.Enable = false;

      // W dolnym boksie pozycji wszystkie pola są wyłączone
      itemBox = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(1, false, 5, true));
      // Kody dokumentów powiązanych
      myPurchaseOrderDocEntryItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.PurchaseOrderDocEntryColumn); lblItem.Enable = false;
      myPurchaseOrderDocNumItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.PurchaseOrderDocNumColumn); lblItem.Enable = false;
      myProdOrderDocEntryItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.ProductionOrderDocEntryColumn, 1024, BxLinkedObject.lf_ProductionOrder, "DocEntry"); lblItem.Enable = false;
      myProdOrderDocNumItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.ProductionOrderDocNumColumn); lblItem.Enable = false;
      myProdOrderDocLineItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.ProductionOrderDocLineColumn); lblItem.Enable = false;
      myProdOrderOpCodeItem = lblItem = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PurchaseOrderLineExtension.ProductionOrderOperationLineIDColumn, 2); lblItem.Enable = false;

      // Siatki produktów i materiałów
      myGridProducts = new Grd_PurchaseOrderDetailsProducts(App, this, new BxLayoutConditions(2, true, 5, false), 5);
      myGridMaterials = new Grd_PurchaseOrderDetailsMaterials(App, this, new BxLayoutConditions(2, true, 5, false), 5);

      // Dodanie przycisków OK i Anuluj do wyglądu formularza
      AddOKButton();
      AddCancelButton();
      // Inne parametry formularza
      base.InitializeComponent();
    } // InitializeComponent #

    #endregion

    #region Zdarzenia

    /// <summary>Kliknięcie pozycji w interfejsach użytkownika komponentu UI</summary>
    /// <param name="eventData">Dane odebranego zdarzenia</param>
    /// <param name="bubbleEvent">Przekazanie zdarzenia do wewnętrznych klas w ramach aplikacji SAP Business One</param>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_ItemPressed(eventData, bubbleEvent);

      // Po wystąpieniu zdarzenia
      if (!eventData.BeforeAction)
      {
        // Only the linked arrow of the operation line item is handled, and only after the action,
        // so the base handling of the click has already run.
        if (eventData.ItemUID == myProdOrderOpCodeItem.LinkedButtonUniqueID)
        {
          // Wyświetlamy formularz operacji zlecenia produkcyjnego
          App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(GetUDSStringValue(myProdOrderOpCodeItem));
        }
      } // if - po wystąpieniu zdarzenia
    } // ItemEvent_ItemPressed - Pozycja kliknięta #

    /// <summary>Wykonywane, gdy nastąpi kliknięcie na przycisk Aktualizuj (tj. OK w trybie Update)</summary>
    /// <param name="eventData">Informacje o zdarzeniu</param>
    /// <param name="bubbleEvent">Przekazanie zdarzenia do wewnętrznych klas w ramach aplikacji SAP Business One</param>
    public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.OnUpdateButtonPressed(eventData, bubbleEvent);
      // PressTab moves focus out of the grid so a value still being typed in a cell is committed
      // to the grid data table before it is read.
      PressTab();

      // GetGridContents throws if the grid row order no longer matches the loaded table, and then
      // nothing is sent to the update.
      BxPPSDataSet.PurchaseOrderLineMaterialsDataTable materialsDataTable = myGridMaterials.GetGridContents();
      App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineMaterialsUpdate(App.DBConnectionParams, materialsDataTable);
    } // OnUpdateButtonPressed #

    #endregion

    #region Podklasy

    //---------------------------------------------------------------------------------------------
    /// <summary>Siatka wykazu zamówienia elementów do produkcji - TAB - Produkty</summary>
    public class Grd_PurchaseOrderDetailsProducts : BxGridDA
    {
      #region Sta&#322;e

      /// <summary>UID siatki WZ - produkty</summary>
      public const String UID_GRIDPUODETAILSPROD = "BXPUODPR";

      #endregion

      #region Zmienne prywatne

      /// <summary>Kolumna typu produktu</summary>
      protected BxGridColumn myProductTypeColumn;
      /// <summary>Kolumna kodu produktu</summary>
      protected BxGridColumn myProductCodeColumn;
      /// <summary>Kolumna nazwy produktu</summary>
      protected BxGridColumn myProductNameColumn;
      /// <summary>Kolumna ilości do przyjęcia</summary>
      protected BxGridColumn myQuantityRequiredColumn;
      /// <summary>Kolumna ilości przyjętej</summary>
      protected BxGridColumn myQuantityReceivedColumn;

      #endregion

      #region Właściwości prywatne

      /// <summary>Program do obsługi Business One</summary>
      protected new ValmeTor App
      {
        // The cast assumes the grid is always created by a ValmeTor application; any other
        // BxApplication throws InvalidCastException on first use.
        get { return (ValmeTor) base.App; }
      } // App

      #endregion

      #region Konstruktor

      /// <summary>Konstruktor</summary>
      /// <param name="app">Program</param>
      /// <param name="parent">Kontrolka nadrzędna</param>
      /// <param name="layoutConditions">Warunki wyglądu z poprzedniej kontrolki</param>
      /// <param name="rows">Docelowa liczba wierszy</param>
      public Grd_PurchaseOrderDetailsProducts(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
        : base(app, parent, layoutConditions, UID_GRIDPUODETAILSPROD, rows)
      {}

      #endregion

      #region Metody

      //-------------------------------------------------------------------------------------------
      /// <summary>Inicjalizacja paramentów siatki</summary>
      public override void InitializeComponent()
      {
        BxGridColumn simpleGridColumn;

        // Kolumny
        myProductTypeColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductTypeColumn);
        simpleGridColumn.Editable = false;
        myProductTypeColumn.ComboDisplayDescription = true;
        myProductCodeColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductCodeColumn, BoLinkedObject.lf_Items, "ItemCode");
        simpleGridColumn.Editable = false;
        myProductNameColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.ProductNameTransColumn);
        simpleGridColumn.Editable = false;
        myQuantityRequiredColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityToReceiveColumn);
        simpleGridColumn.Editable = false;
        myQuantityReceivedColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineProducts.QuantityReceivedColumn);
        simpleGridColumn.Editable = false;
        base.InitializeComponent();
      } // InitializeComponent #

      //-------------------------------------------------------------------------------------------
      /// <summary>Zasilenie siatki</summary>
      /// <param name="puoProd">Wykaz produktów pozycji zamówienia</param>
      public void FillGrid(BxPPSDataSet.PurchaseOrderLineProductsDataTable puoProd)
      {
        // Rows are appended before the data table is read so that the indexes used below, 0 to
        // Count-1, all exist; for an empty table no rows are added and the loop does nothing.
        AppendRows(puoProd.Rows.Count);
        BxLib.SBODataTable dataTable = GetDataTableData();
                
        Int32 rowIdx = 0;
        foreach (BxPPSDataSet.PurchaseOrderLineProductsRow puoProt in puoProd)
        {
          // The product type enum is stored as its integer code; the combo shows the description
          // because ComboDisplayDescription was set and ValidValues is assigned after the data.
          dataTable.SetValueInt(rowIdx, myProductTypeColumn.UniqueID, BxPPSDataSet.VVProductType.ToInt(puoProt.ProductType));
          dataTable.SetValueString(rowIdx, myProductCodeColumn.UniqueID, puoProt.ProductCode);
          dataTable.SetValueString(rowIdx, myProductNameColumn.UniqueID, puoProt.ProductNameTrans);
          dataTable.SetValueDecimal(rowIdx, myQuantityRequiredColumn.UniqueID, puoProt.QuantityToReceive);
          dataTable.SetValueDecimal(rowIdx, myQuantityReceivedColumn.UniqueID, puoProt.QuantityReceived);
          rowIdx++;
        } // foreach - w wykazie produktów
        // All values are written to a local copy and pushed back in one call; until then the grid
        // shows nothing of this fill.
        SetDataTableData(dataTable);
        // ValidValues are assigned after the data is set, so the combo column can show
        // descriptions for the integer codes just written.
        myProductTypeColumn.ValidValues = BxPPSDataSet.VVProductType.Me;
        AutoResizeColumnsAndSetRowHeadersWidth();
      } // FillGrid #

      #endregion
    } // SubClass Grd_PurchaseOrderDetailsProducts #

    //-------------------------------------------------------------------------------------------
    /// <summary>Siatka wykazu zamówienia elementów do produkcji - TAB - Materiały</summary>
    public class Grd_PurchaseOrderDetailsMaterials : BxGridDA
    {
      #region Stałe

      /// <summary>UID siatki WZ - materiały</summary>
      public const String UID_GRIDPUODETAILSMAT = "BXPUODMAT";

      #endregion

      #region Zmienne prywatne

      /// <summary>Kolumna kodu</summary>
      protected BxGridColumn myCodeColumn;
      /// <summary>Kolumna nazwy</summary>
      protected BxGridColumn myNameColumn;
      /// <summary>Kolumna typu pozycji BOM</summary>
      protected BxGridColumn myRowTypeColumn;
      /// <summary>Kolumna kodu składnika</summary>
      protected BxGridColumn myMaterialCodeColumn;
      /// <summary>Kolumna nazwy składnika</summary>
      protected BxGridColumn myMaterialNameColumn;
      /// <summary>Kolumna ilości wymaganej</summary>
      protected BxGridColumn myQuantityRequiredColumn;
      /// <summary>Kolumna ilości do zamówienia</summary>
      protected BxGridColumn myQuantityToOrderColumn;
      /// <summary>Kompletny wykaz materiałów</summary>
      protected BxPPSDataSet.PurchaseOrderLineMaterialsDataTable myMaterialsDataTable;

      #endregion

      #region Właściwości prywatne

      /// <summary>Program do obsługi Business One</summary>
      protected new ValmeTor App
      {
        // Same cast as in the products grid: valid only when the owning application is a
        // ValmeTor.
        get { return (ValmeTor)base.App; }
      } // App

      #endregion

      #region Konstruktor

      /// <summary>Konstruktor</summary>
      /// <param name="app">Program</param>
      /// <param name="parent">Kontrolka nadrzędna</param>
      /// <param name="layoutConditions">Warunki wyglądu z poprzedniej kontrolki</param>
      /// <param name="rows">Docelowa liczba wierszy</param>
      public Grd_PurchaseOrderDetailsMaterials(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
        : base(app, parent, layoutConditions, UID_GRIDPUODETAILSMAT, rows)
      {}

      #endregion

      #region Metody

      //-------------------------------------------------------------------------------------------
      /// <summary>Inicjalizacja paramentów siatki</summary>
      public override void InitializeComponent()
      {
        BxGridColumn simpleGridColumn;

        // Kolumny
        myCodeColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.CodeColumn);
        simpleGridColumn.Visible = false;
        myNameColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.NameColumn);
        simpleGridColumn.Visible = false;
        myRowTypeColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.RowTypeColumn);
        simpleGridColumn.Editable = false;
        myRowTypeColumn.ComboDisplayDescription = true;
        myMaterialCodeColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialCodeColumn, BoLinkedObject.lf_Items, "ItemCode");
        simpleGridColumn.Editable = false;
        myMaterialNameColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.MaterialNameTransColumn);
        simpleGridColumn.Editable = false;
        myQuantityRequiredColumn = simpleGridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityPlannedColumn);
        simpleGridColumn.Editable = false;
        myQuantityToOrderColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PurchaseOrderLineMaterials.QuantityToTransferTransColumn);

        base.InitializeComponent();
      } // InitializeComponent #

      //-------------------------------------------------------------------------------------------
      /// <summary>Zasilenie siatki</summary>
      /// <param name="puoMat">Wykaz materiałów pozycji zamówienia</param>
      public void FillGrid(BxPPSDataSet.PurchaseOrderLineMaterialsDataTable puoMat)
      {
        // The table is remembered so GetGridContents can update these same rows; the Code column,
        // though hidden, is written per row to match grid rows back to table rows.
        myMaterialsDataTable = puoMat;
        AppendRows(puoMat.Rows.Count);
        BxLib.SBODataTable dataTable = GetDataTableData();

        Int32 rowIdx = 0;
        foreach (BxPPSDataSet.PurchaseOrderLineMaterialsRow puom in puoMat)
        {
          dataTable.SetValueString(rowIdx, myCodeColumn.UniqueID, puom.Code);
          dataTable.SetValueString(rowIdx, myNameColumn.UniqueID, puom.Name);
          dataTable.SetValueInt(rowIdx, myRowTypeColumn.UniqueID, BxPPSDataSet.VVBOMRowType.ToInt(puom.RowType));
          dataTable.SetValueString(rowIdx, myMaterialCodeColumn.UniqueID, puom.MaterialCode);
          dataTable.SetValueString(rowIdx, myMaterialNameColumn.UniqueID, puom.MaterialNameTrans);
          dataTable.SetValueDecimal(rowIdx, myQuantityRequiredColumn.UniqueID, puom.QuantityPlanned);
          dataTable.SetValueDecimal(rowIdx, myQuantityToOrderColumn.UniqueID, puom.QuantityToTransferTrans);
          rowIdx++;
        } // foreach - w wykazie materiałów
        SetDataTableData(dataTable);
        myRowTypeColumn.ValidValues = BxPPSDataSet.VVBOMRowType.Me;
        AutoResizeColumnsAndSetRowHeadersWidth();
      } // FillGrid #

      //-------------------------------------------------------------------------------------------
      /// <summary>Pobranie zawartości siatki</summary>
      /// <returns>Wykaz materiałów z ilościami do przekazania wprowadzonymi na siatce</returns>
      public BxPPSDataSet.PurchaseOrderLineMaterialsDataTable GetGridContents()
      {
        // The grid is read back by position: row i of the grid is assumed to belong to row i of
        // the remembered table.
        BxLib.SBODataTable dataTable = GetDataTableData();

        // Prześledzenie siatki
        Int32 rowIdx = 0;
        // If FillGrid was never called the table is null and this loop throws
        // NullReferenceException.
        foreach (BxPPSDataSet.PurchaseOrderLineMaterialsRow puom in myMaterialsDataTable)
        {
          // A mismatch of the hidden Code column means the grid order differs from the table
          // order, for example after sorting, and saving would attach quantities to the wrong
          // materials, so the whole save is stopped.
          if (puom.Code != dataTable.GetValueString(rowIdx, myCodeColumn.UniqueID))
            throw new Exception(L.DataTableOrderIsDifferentThanGridOrder);

          // Only the transfer quantity is copied back; every other column is read-only and keeps
          // the loaded value.
          puom.QuantityToTransferTrans = dataTable.GetValueDecimal(rowIdx, myQuantityToOrderColumn.UniqueID);

          rowIdx++;
        } // foreach - w wykazie materiałów

        // The returned object is the same table held by the grid, now changed in place, not a
        // copy.
        return myMaterialsDataTable;
      }

      #endregion
    } // SubClass Grd_PurchaseOrderDetailsMaterials #

    #endregion
  } // End of Class Frm_PurchaseOrderForOutsourcedManufacturingDetails  #
} // End of Namespace ValmeTor.BxPPSForms #


// End of Source File. End of Line #
