/*
 * Shows read-only serial and batch number rows in a grid, and offers lookups and edits keyed by
 * the serial/batch number plus the item code. Rows come in through Fill or InsertSBNumberRow, and
 * both append at the end. The key-based methods scan rows from the top and act only on the first
 * row that matches. A products grid gets an extra rejected check-box column, and every rejected
 * read or write is guarded by myIsProductsGrid, so other grids treat all rows as not rejected.
 */
using System;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using SAPbouiCOM;
using BODataSets = BxPPSDataSets.BxPPSDataSet;

namespace ValmeTor.BxPPSForms {
  public class Grd_SerialAndBatchNumbers : BxGridDA {

    /// <summary>
    /// Column UIDs shared by InitializeComponent, which creates the columns, and by every getter
    /// and setter, which address cells through these ids.
    /// </summary>
    public const string UID_COL_ITEMCODE = "BXPPSCOLIO";
    public const string UID_COL_ITEMNAME = "BXPPSCOLIA";
    public const string UID_COL_SBNUMBER = "BXPPSCOLSB";
    public const string UID_COL_QTY = "BXPPSCOLQY";
    public const string UID_COL_UOM = "BXPPSCOLUM";
    public const string UID_COL_TYPE = "BXPPSCOLTY";
    public const string UID_COL_ISREJECT = "BXPPSCOISR";

    protected new ValmeTor App {
      get { return (ValmeTor) base.App; }
    }
    /// <summary>
    /// Decides whether the rejected column exists; it is set in PreInitialize and must be set
    /// before InitializeComponent runs, since that method reads it.
    /// </summary>
    protected bool myIsProductsGrid;

    public Grd_SerialAndBatchNumbers(BxApplication app, BxUIComponent parent, 
        BxLayoutConditions layoutConditions, string uid, int rows, bool isProductsGrid)
      : base(app, parent, layoutConditions, uid, rows, false, isProductsGrid) {
    }

    protected override void PreInitialize(object instanceParam) {
      base.PreInitialize(instanceParam);
      // The cast throws if the instance parameter is not a boxed bool.
      myIsProductsGrid = (bool) instanceParam;
    }

    /// <summary>
    /// Adds the columns in display order, all read-only, so cell values change only through the
    /// setters below. The type column holds 1 or 2 and shows the description from the serial/batch
    /// valid values. The base call comes last so that it sees every added column.
    /// </summary>
    public override void InitializeComponent() {
      BxGridColumn column;
      
      column = AddColumn(BxPPSLocalization.L.Type, UID_COL_TYPE, 
        BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_None);
      column.ComboDisplayDescription = true;
      column.ValidValues = BODataSets.VVSerialBatch.Me;
      column.Editable = false;

      column = AddColumn(BxPPSLocalization.L.ItemCode0, UID_COL_ITEMCODE, 
        BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 20, BoLinkedObject.lf_None);
      column.Editable = false;

      column = AddColumn(BxPPSLocalization.L.ItemName0, UID_COL_ITEMNAME, 
        BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 100, BoLinkedObject.lf_None);
      column.Editable = false;

      column = AddColumn(BxPPSLocalization.L.SerialBatchNumber, UID_COL_SBNUMBER, 
        BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_None);
      column.Editable = false;

      column = AddColumn(BxPPSLocalization.L.Quantity, UID_COL_QTY, 
        BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_None);
      column.Editable = false;

      column = AddColumn(BxPPSLocalization.L.UoM, UID_COL_UOM, 
        BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_None);
      column.Editable = false;
      
      if (myIsProductsGrid) {
        column = AddColumn(BxPPSLocalization.L.IsRejected, UID_COL_ISREJECT,
          BoGridColumnType.gct_CheckBox, BoFieldsType.ft_AlphaNumeric, 1, BoLinkedObject.lf_None);
        column.Editable = false;
      }
      
      base.InitializeComponent();
    }

    public override void OnLoadCompleted(BxFormUI form) {
      base.OnLoadCompleted(form);
      AutoResizeColumnsAndSetRowHeadersWidth();
    }

    /// <summary>
    /// Appends one grid row per table row, in table order, without clearing the rows already there;
    /// a second call therefore duplicates rows.
    /// </summary>
    public void Fill(BODataSets.PDCSerialBatchDataTable pdcSerBatTable) {
      foreach(BODataSets.PDCSerialBatchRow serBatchRow in pdcSerBatTable)
        InsertSBNumberRow(serBatchRow.IsSerialNumber, serBatchRow.ItemCode, serBatchRow.ItemNameTrans, serBatchRow.SerialBatchNo,
          serBatchRow.Quantity, serBatchRow.UoMTrans, serBatchRow.IsRejected);
    }

    public string GetItemCode(int rowNumber) {
      return GetValueString(UID_COL_ITEMCODE, rowNumber);
    }

    public string GetItemName(int rowNumber) {
      return GetValueString(UID_COL_ITEMNAME, rowNumber);
    }

    public string GetSBNumber(int rowNumber) {
      return GetValueString(UID_COL_SBNUMBER, rowNumber);
    }

    public decimal GetQuantity(int rowNumber) {
      return GetValueDecimal(UID_COL_QTY, rowNumber);
    }

    /// <summary>
    /// Returns false on a non-products grid without reading the absent rejected column.
    /// </summary>
    public bool GetIsRejected(int rowNumber) {
      return myIsProductsGrid && GetValueBool(UID_COL_ISREJECT, rowNumber);
    }
    
    /// <summary>
    /// Reads the type code written by InsertSBNumberRow: 1 means serial number, while 2 and any
    /// other value give false.
    /// </summary>
    public bool IsSerialNumber(int rowNumber) {
      int number = GetValueInt(UID_COL_TYPE, rowNumber);
      if (number == 1)
        return true;
      else if (number == 2)
        return false;
      else
        return false;
    }

    /// <summary>
    /// Uses the first selected row in row order; returns an empty string when there is no rows
    /// object, no selection object or nothing selected.
    /// </summary>
    public string GetSelectedSBNumber() {
      if (this.AsGridRows == null || this.AsGridRows.SelectedRows == null || this.AsGridRows.SelectedRows.Count == 0)
        return "";
    
      int rowNumber = this.AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
      return GetValueString(UID_COL_SBNUMBER, rowNumber);
    }

    public decimal GetSelectedQuantity() {
      if (this.AsGridRows == null || this.AsGridRows.SelectedRows == null || this.AsGridRows.SelectedRows.Count == 0)
        return decimal.Zero;
    
      int rowNumber = this.AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
      return GetValueDecimal(UID_COL_QTY, rowNumber);
    }

    public bool ContainsSBNumber(string sbNum, string itemCode) {
      bool result = false;
      
      for (int i = 0; i < RowCount; i++) {
        if (GetValueString(UID_COL_SBNUMBER, i) == sbNum && GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          result = true;
          break;
        }
      }
      
      return result;
    }

    /// <summary>
    /// A null sbNum matches any serial/batch number, so the first row of the item is selected. The
    /// row is added to the existing selection, not put in its place, and the loop stops at the
    /// first match.
    /// </summary>
    public bool SelectRow(string sbNum, string itemCode) {
      bool result = false;

      for (int i = 0; i < RowCount; i++) {
        if ((sbNum == null || GetValueString(UID_COL_SBNUMBER, i) == sbNum) && GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          AsGridRows.SelectedRows.Add(i);
          result = true;
          break;
        }
      }
      
      return result;
    }

    public bool GetIsRejected(string sbNum, string itemCode) {
      bool result = false;
      
      for (int i = 0; i < RowCount; i++) {
        if (GetValueString(UID_COL_SBNUMBER, i) == sbNum && GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          result = myIsProductsGrid && GetValueBool(UID_COL_ISREJECT, i);
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Returns zero both when no row matches and when the matching row holds zero.
    /// </summary>
    public decimal GetQuantity(string sbNum, string itemCode) {
      decimal result = 0.0m;
      
      for (int i = 0; i < RowCount; i++) {
        if (GetValueString(UID_COL_SBNUMBER, i) == sbNum && GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          result = GetValueDecimal(UID_COL_QTY, i);
          break;
        }
      }

      return result;
    }

    public decimal GetTotalQuantityForItemCode(string itemCode) {
      return GetTotalQuantityForItemCode(itemCode, false);
    }
    
    /// <summary>
    /// Sums the quantities of rows with this item code whose rejected state equals isRejected.
    /// Example: row A qty 2 not rejected and row A qty 3 rejected give 2 for false and 3 for true.
    /// On a non-products grid every row counts as not rejected, so true yields 0.
    /// </summary>
    public decimal GetTotalQuantityForItemCode(string itemCode, bool isRejected) {
      decimal result = 0.0m;
      
      for (int i = 0; i < RowCount; i++) {
        bool rejected = false;
        if (myIsProductsGrid && GetValueBool(UID_COL_ISREJECT, i)) rejected = true;
        
        if (GetValueString(UID_COL_ITEMCODE, i) == itemCode && rejected == isRejected) {
          result += GetValueDecimal(UID_COL_QTY, i);
        }
      }
      
      return result;
    }

    public void SetQuantity(string sbNum, string itemCode, decimal quantity) {
      SetQuantity(sbNum, itemCode, quantity, false);
    }
    
    /// <summary>
    /// Updates only the first row matching both keys and does nothing if none matches; the rejected
    /// flag is written only on a products grid.
    /// </summary>
    public void SetQuantity(string sbNum, string itemCode, decimal quantity, bool isRejected) {
      for (int i = 0; i < RowCount; i++) {
        if (GetValueString(UID_COL_SBNUMBER, i) == sbNum && GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          SetValueDecimal(UID_COL_QTY, i, quantity);
          if (myIsProductsGrid) SetValueBool(UID_COL_ISREJECT, i, isRejected);
          break;
        }
      }
    }

    /// <summary>
    /// Appends one row and writes through index RowCount - 1, so every value lands in the new last
    /// row; a null unit of measure is stored as an empty string.
    /// </summary>
    public void InsertSBNumberRow(bool isSerialNo, string itemCode, string itemName, string sbNum, decimal quantity, string uom, bool isRejected) {
      AppendRows(1);
      SetValueInt(UID_COL_TYPE, RowCount - 1, isSerialNo ? 1 : 2);
      SetValueString(UID_COL_ITEMCODE, RowCount - 1, itemCode);
      SetValueString(UID_COL_ITEMNAME, RowCount - 1, itemName);
      SetValueString(UID_COL_SBNUMBER, RowCount - 1, sbNum);
      SetValueDecimal(UID_COL_QTY, RowCount - 1, quantity);

      if (uom == null) uom = "";
      SetValueString(UID_COL_UOM, RowCount - 1, uom);

      if (myIsProductsGrid) SetValueBool(UID_COL_ISREJECT, RowCount - 1, isRejected);
    }

    public void DeleteRow(string sbNum, string itemCode) {
      for (int i = 0; i < RowCount; i++) {
        if (GetValueString(UID_COL_SBNUMBER, i) == sbNum && GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          // Leaving the loop right after the delete keeps the shifted indexes of later rows from
          // affecting the scan.
          DeleteRow(i);
          break;
        }
      }
    }

    /// <summary>
    /// Checks only the first row matching both keys against every selected row index; returns false
    /// when no row matches.
    /// </summary>
    public bool IsSerialBatchSelected(string sbNum, string itemCode) {
      bool result = false;
      
      for (int i = 0; i < RowCount; i++) {
        if (GetValueString(UID_COL_SBNUMBER, i) == sbNum && GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          for (int j = 0; j < AsGridRows.SelectedRows.Count; j++) {
            if (AsGridRows.SelectedRows.Item(j, BoOrderType.ot_RowOrder) == i)
              result = true;
          }
          break;
        }
      }

      return result;
    }

    public bool IsSerialBatchExists(string sbNum, string itemCode) {
      bool result = false;
      for (int i = 0; i < RowCount; i++) {
        if (GetValueString(UID_COL_SBNUMBER, i) == sbNum &&
            GetValueString(UID_COL_ITEMCODE, i) == itemCode) {
          result = true;
          break;
        }
      }
      return result;
    }

  } // class
} // namespace
