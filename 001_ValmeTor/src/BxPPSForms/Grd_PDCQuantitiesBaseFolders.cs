/*
 * Serves as an abstract base for the quantity grids of a shop-floor wizard. Subclasses supply the
 * columns that hold the object entry, the item code and the item name. Every lookup scans all rows
 * in order and compares cell strings exactly, with no index. Callers use these lookups to find,
 * select, read and update rows by entry or item code. PreInitialize stores the instance parameter
 * as the wizard.
 */
using System;
using BxLib;

namespace ValmeTor.BxPPSForms
{
	public abstract class Grd_PDCQuantitiesBaseFolders : BxGridDA
	{
		protected Wiz_PDCSimpleShopFloorFoldersTerminalInterface myWizard;

		protected abstract BxGridColumn ObjEntryColumn { get; }
		protected abstract BxGridColumn ItemCode { get; }
		protected abstract BxGridColumn ItemName { get; }

		protected new ValmeTor App
		{
			get { return (ValmeTor)base.App; }
		}

		public Grd_PDCQuantitiesBaseFolders(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows, string uid, Wiz_PDCSimpleShopFloorFoldersTerminalInterface wizard)
			: base(app, parent, layoutConditions, uid, rows, false, wizard)
		{
		}
		
		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);
			// Throws InvalidCastException if the instance parameter is not this wizard interface
			// type.
			myWizard = (Wiz_PDCSimpleShopFloorFoldersTerminalInterface)instanceParam;
		}

		public string GetSelectedObjEntry()
		{
			// Returns an empty string when nothing is selected or the row collections are
			// unavailable.
			if (AsGridRows == null || AsGridRows.SelectedRows == null || AsGridRows.SelectedRows.Count == 0) return "";

			// Takes the first row in selection order.
			int index = AsGridRows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

			return GetValueString(ObjEntryColumn.UniqueID, index);
		}
		/// <summary>
		/// Adds every row whose entry matches, not only the first. Returns true if at least one row
		/// matched.
		/// </summary>
		public bool SelectRowByObjEntry(string objEntry)
		{
			bool ret = false;

			for (int i = 0; i < RowCount; i++)
				if (GetValueString(ObjEntryColumn.UniqueID, i) == objEntry)
				{
					AsGridRows.SelectedRows.Add(i);
					ret = true;
				}

			return ret;
		}
		public bool SelectRowByItemCode(string itemCode)
		{
			bool ret = false;

			for (int i = 0; i < RowCount; i++)
				if (GetValueString(ItemCode.UniqueID, i) == itemCode)
				{
					AsGridRows.SelectedRows.Add(i);
					ret = true;
				}

			return ret;
		}
		
		/// <summary>
		/// Returns the index of the first matching row, or -1 when no row matches.
		/// </summary>
		public int GetRowIndexByObjEntry(string objEntry)
		{
			int ret = -1;

			for (int i = 0; i < RowCount; i++)
				if (GetValueString(ObjEntryColumn.UniqueID, i) == objEntry)
				{
					ret = i; break;
				}

			return ret;
		}
		
		protected Decimal GetQuantityForObjEntry(string objEntry, string colUid)
		{
			// Starts at zero with scale 1, written 0.0, and this value is returned when no row
			// matches.
			decimal ret = new decimal(0, 0, 0, false, 1);

			for (int i = 0; i < RowCount; i++)
				if (GetValueString(ObjEntryColumn.UniqueID, i) == objEntry)
				{
					ret = GetValueDecimal(colUid, i);
					break;
				}

			return ret;
		}

		/// <summary>
		/// Adds the quantity from every row with the item code. For example, rows holding 2.5 and
		/// 1.0 give 3.5, and no matches give 0.0.
		/// </summary>
		protected Decimal GetAllQuantityForItemCode(string itemCode, string colUid)
		{
			decimal ret = new decimal(0, 0, 0, false, 1);

			for (int i = 0; i < RowCount; i++)
				if (GetValueString(ItemCode.UniqueID, i) == itemCode)
				{
					ret += GetValueDecimal(colUid, i);
				}

			return ret;
		}

		/// <summary>
		/// Writes only the first matching row. Does nothing when no row has the entry.
		/// </summary>
		protected void SetQuantityForObjEntry(string objEntry, string colUid, Decimal quantity)
		{
			for (int i = 0; i < RowCount; i++)
				if (GetValueString(ObjEntryColumn.UniqueID, i) == objEntry)
				{
					SetValueDecimal(colUid, i, quantity);
					return;
				}
		}

		/// <summary>
		/// Checks only the first row holding the entry, returning true if that row's index appears
		/// in the selection. Later rows with the same entry are not considered.
		/// </summary>
		public bool IsItemSelected(string objEntry)
		{
			for (int i = 0; i < RowCount; i++)
				if (GetValueString(ObjEntryColumn.UniqueID, i) == objEntry)
				{
					for (int j = 0; j < AsGridRows.SelectedRows.Count; j++)
						if (AsGridRows.SelectedRows.Item(j, SAPbouiCOM.BoOrderType.ot_SelectionOrder) == i)
							return true;

					return false;
				}

			return false;
		}

		public string GetObjEntry(int rowNumber)
		{
			return GetValueString(ObjEntryColumn.UniqueID, rowNumber);
		}

		public string GetItemCode(int rowNumber)
		{
			return GetValueString(ItemCode.UniqueID, rowNumber);
		}

		public string GetItemName(int rowNumber)
		{
			return GetValueString(ItemName.UniqueID, rowNumber);
		}
	}
}
