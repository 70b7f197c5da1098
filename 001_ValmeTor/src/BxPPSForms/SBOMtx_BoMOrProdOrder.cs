/*
 * Wraps a bill-of-materials or production-order matrix whose column IDs come from derived classes.
 * The constructor resolves every column and its Cells collection once, so the typed getters and
 * setters can address cells by one-based row number. Setters raise the shared mySetValueInProgress
 * flag around each UI write; most then re-read the cell and throw if the value did not stick.
 * Reads and writes take one of two paths depending on App.Is_SBO2007_PL11_OR_SBO88_PL13:
 * matrix-level cell access, or the column's combo box and edit controls. ValidateBoMRowTypes
 * checks a cached snapshot of all lines against structural rules for operations, unfinished
 * products and materials, by-products and cost rows.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using BxLib;
using SAPbouiCOM;
using static BxPPSDataSets.BxPPSDataSet;
using System.Data;
using SAPbobsCOM;
using BxPPSBOImplementations.BxBOUIWrappers;
using BxPPSBOImplementations.BxBOUIs;
using BxPPSBOImplementations.BxBOUDs;
using BxPPSBOImplementations.BxBOUOs;
using BxPPSBOImplementations.BxBOResourceRelated;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Abstract because each concrete matrix supplies its own column IDs and its own way of filling
	/// the operation dictionary used during validation.
	/// </summary>
	public abstract class SBOMtx_BoMOrProdOrder : BxMatrix
	{
		/// <summary>
		/// Each Column is paired with its Cells collection. Both are assigned only in FindColumns,
		/// so they are usable only once the constructor has run.
		/// </summary>
		protected Column myItemCodeColumn;
		protected Cells myItemCodeColumnCells;
		protected Column myIssueMethodColumn;
		protected Cells myIssueMethodColumnCells;
		protected Column myBaseQuantityColumn;
		protected Cells myBaseQuantityColumnCells;
		protected Column myWarehouseColumn;
		protected Cells myWarehouseColumnCells;
		protected Column myUoMColumn;
		protected Cells myUoMColumnCells;
		protected Column myRowImageColumn;
		protected Cells myRowImageColumnCells;
		protected Column myMilestoneTypeColumn;
		protected Cells myMilestoneTypeColumnCells;
		protected Column myRowTypeColumn;
		protected Cells myRowTypeColumnCells;
		protected Column myBxIDColumn;
		protected Cells myBxIDColumnCells;
		protected Column myProfitCenterColumn;
		protected Cells myProfitCenterColumnCells;
		protected Column myRejectedWarehouseColumn;
		protected Cells myRejectedWarehouseColumnCells;
		protected Column myCommentsColumn;
		protected Cells myCommentsColumnCells;
		protected Column myDrawingPositionNumberColumn;
		protected Cells myDrawingPositionNumberColumnCells;
		protected Column myItemTypeColumn;
		protected Cells myItemTypeColumnCells;

		/// <summary>
		/// True while a setter is writing a cell. SetBaseQuantity and SetBxID do nothing when it is
		/// already set, which stops a nested write while another setter runs. Every setter resets
		/// it in a finally block, so an exception cannot leave it raised.
		/// </summary>
		protected bool mySetValueInProgress = false;

		/// <summary>
		/// Unique IDs of the matching columns in the concrete form's matrix. FindColumns resolves
		/// all of them, so each must exist in that matrix.
		/// </summary>
		public abstract string COLID_ItemCode { get; }
		public abstract string COLID_IssueMethod { get; }
		public abstract string COLID_BaseQuantity { get; }
		public abstract string COLID_Warehouse { get; }
		public abstract string COLID_UoM { get; }
		public abstract string COLID_RowImage { get; }
		public abstract string COLID_MilestoneType { get; }
		public abstract string COLID_RowType { get; }
		public abstract string COLID_BxID { get; }
		public abstract string COLID_ProfitCenter { get; }
		public abstract string COLID_RejectedWarehouse { get; }
		public abstract string COLID_Comment { get; }
		public abstract string COLID_DrawingPositionNumber { get; }
		public abstract string COLID_ItemType { get; }

		/// <summary>
		/// Typed views of the base properties, obtained by casting. An invalid cast exception
		/// follows if the host app, form or service manager is of another type.
		/// </summary>
		public new ValmeTor App { get { return (ValmeTor)base.App; } }
		public new SBOFrm_BoMOrProdOrder ContainerForm { get { return (SBOFrm_BoMOrProdOrder)base.ContainerForm; } }
		public new global::ValmeTor.BusinessServiceFramework.BxPPSServiceManager ServiceManager { get { return (global::ValmeTor.BusinessServiceFramework.BxPPSServiceManager)base.ServiceManager; } }

		/// <summary>
		/// When true, GetRowType and SetRowType keep each row's type in myRowTypes, keyed by row
		/// number, instead of reading the combo box every time. This class only adds or overwrites
		/// entries and never removes them.
		/// </summary>
		protected bool myRowTypeCached = false;
		protected BxDictionary<int, VVBOMRowTypeEnum> myRowTypes = null;

		/// <summary>
		/// Keyed by the line's ObjEntry and filled by FillBoMOrProdOrderOperDict.
		/// ValidateBoMRowTypes looks up operation rows in it.
		/// </summary>
		protected BxDictionary<string, BoMOrProdOrderOperationRow> myBoMOrProdOrderOperDict = null;

		public SBOMtx_BoMOrProdOrder(BxLib.BxApplication app, BxUIComponent parent, Item sboMatrix)
			: base(app, parent, sboMatrix)
		{
			// Runs before the derived constructor body. Overrides of FindColumns and of the
			// abstract COLID_ properties therefore must not depend on fields that the derived
			// constructor sets.
			FindColumns();
		}
		/// <summary>
		/// Virtual so derived matrices can resolve extra columns. An override should call this base
		/// version, or the protected column fields stay null.
		/// </summary>
		protected virtual void FindColumns()
		{
			myItemCodeColumn = FindColumn(COLID_ItemCode);
			myItemCodeColumnCells = myItemCodeColumn.Cells;
			myIssueMethodColumn = FindColumn(COLID_IssueMethod);
			myIssueMethodColumnCells = myIssueMethodColumn.Cells;
			myBaseQuantityColumn = FindColumn(COLID_BaseQuantity);
			myBaseQuantityColumnCells = myBaseQuantityColumn.Cells;
			myWarehouseColumn = FindColumn(COLID_Warehouse);
			myWarehouseColumnCells = myWarehouseColumn.Cells;
			myUoMColumn = FindColumn(COLID_UoM);
			myUoMColumnCells = myUoMColumn.Cells;
			myRowImageColumn = FindColumn(COLID_RowImage);
			myRowImageColumnCells = myRowImageColumn.Cells;
			myRowTypeColumn = FindColumn(COLID_RowType);
			myRowTypeColumnCells = myRowTypeColumn.Cells;
			myMilestoneTypeColumn = FindColumn(COLID_MilestoneType);
			myMilestoneTypeColumnCells = myMilestoneTypeColumn.Cells;
			myBxIDColumn = FindColumn(COLID_BxID);
			myBxIDColumnCells = myBxIDColumn.Cells;
			// Replaces the header caption of the ID column with fixed text each time the matrix
			// wrapper is built.
			myBxIDColumn.TitleObject.Caption = "PmxID";
			myProfitCenterColumn = FindColumn(COLID_ProfitCenter);
			myProfitCenterColumnCells = myProfitCenterColumn.Cells;
			myRejectedWarehouseColumn = FindColumn(COLID_RejectedWarehouse);
			myRejectedWarehouseColumnCells = myRejectedWarehouseColumn.Cells;
			myCommentsColumn = FindColumn(COLID_Comment);
			myCommentsColumnCells = myCommentsColumn.Cells;
			myDrawingPositionNumberColumn = FindColumn(COLID_DrawingPositionNumber);
			myDrawingPositionNumberColumnCells = myDrawingPositionNumberColumn.Cells;
			myItemTypeColumn = FindColumn(COLID_ItemType);
			myItemTypeColumnCells = myItemTypeColumn.Cells;
		}
		/// <summary>
		/// Hook for derived classes to add the titles of columns that must be visible or editable
		/// but are not. The default adds none, so CheckColumnsVisibleAndEditable passes.
		/// </summary>
		protected virtual void GetListOfNeededHiddenOrReadOnlyColumns(List<string> hiddenColumns, List<string> readOnlyColumns)
		{
		}

		/// <summary>
		/// Builds one message with a heading per non-empty list, then one column per line. For
		/// example, one hidden column A and no read-only ones yields the visible heading, CRLF, A,
		/// CRLF. It shows the message, optionally flags the form to close, and returns false; it
		/// returns true only when both lists are empty.
		/// </summary>
		public virtual bool CheckColumnsVisibleAndEditable(bool closeFormOnError)
		{
			List<string> hiddenColumns = new List<string>();
			List<string> readonlyColumns = new List<string>();
			GetListOfNeededHiddenOrReadOnlyColumns(hiddenColumns, readonlyColumns);
			if (hiddenColumns.Count > 0 || readonlyColumns.Count > 0)
			{
				string issue1 = L.FollowingColumnsMustBeVisible;
				string issue2 = L.FollowingColumnsMustBeEditable;
				string hiddenList = "";
				string readonlyList = "";
				foreach (string sCurrent in hiddenColumns) hiddenList += sCurrent + "\r\n";
				foreach (string sCurrent in readonlyColumns) readonlyList += sCurrent + "\r\n";
				string finalIssue = "";
				if (hiddenColumns.Count > 0) finalIssue += issue1 + "\r\n" + hiddenList;
				if (readonlyColumns.Count > 0) finalIssue += issue2 + "\r\n" + readonlyList;
				if (closeFormOnError) ContainerForm.ShouldBeClosed = true;
				App.MessageBox(finalIssue);
				return false;
			}
			else return true;
		}

		/// <summary>
		/// Shorthand that skips the write when the combo box already holds the value.
		/// </summary>
		protected void SetMilestoneType(int row, VVMilestoneTypeEnum val)
		{
			SetMilestoneType(row, val, false);
		}
		/// <summary>
		/// Rows are one-based; row 0 or less is silently ignored.
		/// </summary>
		protected void SetMilestoneType(int row, VVMilestoneTypeEnum val, bool forceSet)
		{
			if (row > 0)
			{
				int v;
				try
				{
					mySetValueInProgress = true;
					// This path writes the enum's integer as text without cell validation. It also
					// switches a form in OK mode to update mode, so the write counts as a change.
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						Matrix.SetCellWithoutValidation(row, COLID_MilestoneType, BxCoreUtility.IntToString(VVMilestoneType.ToInt(val)));
						var sboMode = ContainerForm.SBOForm.Mode;
						if (sboMode == BoFormMode.fm_OK_MODE) ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
					}
					else
					{
						// Unless forced, an unchanged value returns early. The finally block still
						// clears the flag, and the verification below is skipped.
						if (!forceSet)
						{
							int currentVV = BxCoreUtility.IntParse(((ComboBox)((Cell)myMilestoneTypeColumn.Cells.Item(row)).Specific).Selected.Value);
							if (currentVV == VVMilestoneType.ToInt(val)) return;
						}
						((ComboBox)myMilestoneTypeColumnCells.Item(row).Specific).Select(BxCoreUtility.IntToString(VVMilestoneType.ToInt(val)), BoSearchKey.psk_Index);
					}
				}
				finally
				{
					mySetValueInProgress = false;
				}
				// Re-reads the selection through the same path used for the write. A mismatch
				// throws with both the expected and the found integer.
				v = -1;
				if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
				{
					v = BxCoreUtility.IntParse(((ComboBox)Matrix.GetCellSpecific(COLID_MilestoneType, row)).Selected.Value);
				}
				else
				{
					v = BxCoreUtility.IntParse(((ComboBox)myMilestoneTypeColumnCells.Item(row).Specific).Selected.Value);
				}
				if (v != VVMilestoneType.ToInt(val)) throw new Exception(L.CellValueForMilestoneTypeIsDifferentNewValueIsButFoundFormat(BxCoreUtility.IntToString(VVMilestoneType.ToInt(val)), BxCoreUtility.IntToString(v)));
			}
		}
		/// <summary>
		/// Selects by value text rather than by index, unlike the milestone and row-type setters.
		/// There is no force option, so an unchanged value always returns before the write and the
		/// verification.
		/// </summary>
		protected void SetIssueMethod(int row, VVIssueMethodEnum val)
		{
			if (row > 0)
			{
				try
				{
					mySetValueInProgress = true;
					string currentVV = ((ComboBox)((Cell)myIssueMethodColumn.Cells.Item(row)).Specific).Selected.Value;
					if (currentVV == VVIssueMethod.ToString(val)) return;
					((ComboBox)myIssueMethodColumnCells.Item(row).Specific).Select(VVIssueMethod.ToString(val), BoSearchKey.psk_ByValue);
				}
				finally
				{
					mySetValueInProgress = false;
				}
				string v = ((ComboBox)myIssueMethodColumnCells.Item(row).Specific).Selected.Value;
				if (v != VVIssueMethod.ToString(val)) throw new Exception(L.CellValueForIssueMethodIsDifferentNewValueIsButFoundFormat(val, v));
			}
		}
		protected void SetRowType(int row, VVBOMRowTypeEnum rt, ItemsRow item, bool isAllOutsourcedOperation)
		{
			SetRowType(row, rt, item, isAllOutsourcedOperation, false);
		}
		/// <summary>
		/// Writes the row type and then refreshes the row's icon and, when caching is on, the
		/// cached type. Both also happen when the combo box already held the value.
		/// </summary>
		protected void SetRowType(int row, VVBOMRowTypeEnum rt, ItemsRow item, bool isAllOutsourcedOperation, bool forceSet)
		{
			if (row > 0)
			{
				try
				{
					mySetValueInProgress = true;
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						Matrix.SetCellWithoutValidation(row, COLID_RowType, VVBOMRowType.ToInt(rt).ToString());
						var sboMode = ContainerForm.SBOForm.Mode;
						if (sboMode == BoFormMode.fm_OK_MODE) ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
					}
					else
					{
						ComboBox icb = (ComboBox)myRowTypeColumnCells.Item(row).Specific;
						// In the combo-box path, the selection is changed only when forced or when
						// the current integer differs from the requested type.
						if (forceSet || BxCoreUtility.IntParse(icb.Selected.Value) != VVBOMRowType.ToInt(rt))
						{
							icb.Select(VVBOMRowType.ToInt(rt).ToString(), BoSearchKey.psk_Index);
						}
					}
					string image;
					// Chooses the row icon from the type. For example, mtOperation with
					// isAllOutsourcedOperation true gets the outsourced operation icon, and any
					// type not listed falls back to the material icon.
					switch (rt)
					{
						case VVBOMRowTypeEnum.mtOperation: /* operation */
							image = OperationIconPath;
							if (isAllOutsourcedOperation) image = OperationOutsourcedIconPath;
							break;
						case VVBOMRowTypeEnum.mtTransport:
							image = SupplierMaterialIconPath;
							break;
						case VVBOMRowTypeEnum.mtUnfinishedMaterial:
							image = UnfinishedMaterialIconPath;
							break;
						case VVBOMRowTypeEnum.mtUnfinishedProduct:
							image = UnfinishedProductIconPath;
							break;
						case VVBOMRowTypeEnum.mtByProduct:
							image = ByProductIconPath;
							break;
						case VVBOMRowTypeEnum.mtCost:
							image = CostIconPath;
							break;
						case VVBOMRowTypeEnum.mtParent:
							image = PhantomIconPath;
							break;
						default: /* material */
							image = MaterialIconPath;
							break;
					}
					// Only the plain material icon is swapped for the make icon, for items
					// produced in house. A transport row for such an item keeps the supplier icon.
					if (item != null && item.ProcurementMethodSBO == VVProcurementMethodEnum.Item_is_produced_in_house && image == MaterialIconPath)
					{
						image = MaterialMakeIconPath;
					}
					SetPictureInCell(COLID_RowImage, row, image);
					// Keeps the cache in step with what was just written, so GetRowType does not
					// return a stale type for this row.
					if (myRowTypeCached)
					{
						if (myRowTypes == null)
							myRowTypes = new BxDictionary<int, VVBOMRowTypeEnum>();
						if (!myRowTypes.ContainsKey(row))
							myRowTypes.Add(row, rt);
						else
							myRowTypes[row] = rt;
					}
				}
				finally
				{
					mySetValueInProgress = false;
				}
			}
		}
		/// <summary>
		/// Empty input falls back to the material icon. Unlike the setters above, this writes
		/// directly without touching mySetValueInProgress.
		/// </summary>
		protected void SetRowImage(int row, string rowImage)
		{
			if (BxCoreUtility.IsEmpty(rowImage))
				rowImage = MaterialIconPath;
			SetPictureInCell(myRowImageColumn, row, rowImage);
		}

		/// <summary>
		/// Each icon path is fetched from the BLL module on every access rather than stored in this
		/// class.
		/// </summary>
		protected string OperationIconPath { get { return App.BLLModulesManager.GetBLLModule().OperationIconPath; } }
		protected string OperationOutsourcedIconPath { get { return App.BLLModulesManager.GetBLLModule().OperationOutsourcedIconPath; } }
		protected string MaterialIconPath { get { return App.BLLModulesManager.GetBLLModule().MaterialIconPath; } }
		protected string MaterialMakeIconPath { get { return App.BLLModulesManager.GetBLLModule().MaterialMakeIconPath; } }
		protected string SupplierMaterialIconPath { get { return App.BLLModulesManager.GetBLLModule().SupplierMaterialIconPath; } }
		protected string UnfinishedMaterialIconPath { get { return App.BLLModulesManager.GetBLLModule().UnfinishedMaterialIconPath; } }
		protected string UnfinishedProductIconPath { get { return App.BLLModulesManager.GetBLLModule().UnfinishedProductIconPath; } }
		protected string ByProductIconPath { get { return App.BLLModulesManager.GetBLLModule().ByProductIconPath; } }
		protected string CostIconPath { get { return App.BLLModulesManager.GetBLLModule().CostIconPath; } }
		protected string PhantomIconPath { get { return App.BLLModulesManager.GetBLLModule().PhantomIconPath; } }
		/// <summary>
		/// Rounds to the configured quantity accuracy only to detect values that would become zero.
		/// For example, with accuracy 2, 0.004 rounds to 0.00: the form's pending job time and its
		/// row are reset to 0 and NULL_Int, a message is shown, and nothing is written. Otherwise
		/// the unrounded val is written, provided no other setter is in progress.
		/// </summary>
		public void SetBaseQuantity(int row, decimal val)
		{
			if (row > 0)
			{
				int accuracy = App.BLLModulesManager.GetBLLModule().GetAccuracyOfQuantities(App.DBConnectionParams);

				decimal v = BxCoreUtility.Round(val, accuracy);
				if (v == 0.0M)
				{
					ContainerForm.NewJobTimeToWriteToMatrix = 0.0M;
					ContainerForm.NewJobTimeToWriteToMatrixRow = BxCoreUtility.NULL_Int;
					App.MessageBox(L.CannotWriteQuantityBecauseSBOWouldRoundItToFormat(row, val, v));
				}
				else if (!mySetValueInProgress)
				{
					#region SetValue Without Settings MSG_DATE
					try
					{
						mySetValueInProgress = true;
						// The write happens only when the cell's current number, converted from
						// double to decimal, differs from val.
						double cv = BxCoreUtility.DoubleParse(myBaseQuantityColumn.GetEditTextValue(row));
						if (BxCoreUtility.DoubleToDecimal(cv) != val)
						{
							string formatedNumber = App.ServiceManager.OpenBxSBOValueFormater().DecimalToStringInternalFormat(val, BxNumberType.None);
							try
							{
								((EditText)myBaseQuantityColumnCells.Item(row).Specific).Value = formatedNumber;
							}
							catch (Exception e)
							{
								// Ignored only for PMR.
								if (!(this is SBOMtx_ProductionOrder)) throw new Exception(e.Message, e);
							}
						}
					}
					finally
					{
						mySetValueInProgress = false;
					}
					#endregion
					// Both sides go through the same internal-format formatter, so the check
					// compares formatted text rather than raw doubles. Production-order matrices
					// skip this check, just as they ignore a failed write above.
					double rv = BxCoreUtility.DoubleParse(myBaseQuantityColumn.GetEditTextValue(row));
					string vstr = App.ServiceManager.OpenBxSBOValueFormater().DecimalToStringInternalFormat(val, BxNumberType.None);
					string rvstr = App.ServiceManager.OpenBxSBOValueFormater().DecimalToStringInternalFormat(BxCoreUtility.DoubleToDecimal(rv), BxNumberType.None);
					if (!(this is SBOMtx_ProductionOrder))
					if (vstr != rvstr)
						throw new Exception(L.CellValueForUnitPriceIsDifferentNewValueIsButFoundFormat(val, BxCoreUtility.DoubleToString(rv)));
				}
			}
		}
		/// <summary>
		/// Shorthand that skips the write when the cell already holds the value.
		/// </summary>
		public void SetBxID(int row, string val)
		{
			SetBxID(row, val, false);
		}
		/// <summary>
		/// The whole call, including verification, is skipped while another setter has
		/// mySetValueInProgress raised. Otherwise it follows the same two paths as SetMilestoneType
		/// and throws if the re-read text differs from val.
		/// </summary>
		public void SetBxID(int row, string val, bool forceSet)
		{
			if (row > 0)
			{
				if (!mySetValueInProgress)
				{
					try
					{
						mySetValueInProgress = true;
						if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
						{
							Matrix.SetCellWithoutValidation(row, COLID_BxID, val);
							var sboMode = ContainerForm.SBOForm.Mode;
							if (sboMode == BoFormMode.fm_OK_MODE) ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
						}
						else
						{
							if (!forceSet && ((EditText)myBxIDColumnCells.Item(row).Specific).Value == val) return;
							((EditText)myBxIDColumnCells.Item(row).Specific).Value = val;
						}
					}
					finally
					{
						mySetValueInProgress = false;
					}
					string currentVV = null;
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						currentVV = ((EditText)Matrix.GetCellSpecific(COLID_BxID, row)).Value;
					}
					else
					{
						currentVV = ((EditText)myBxIDColumnCells.Item(row).Specific).Value;
					}
					if (currentVV != val) throw new Exception(L.CellValueForObjEntryIsDifferentNewValueIsButFoundFormat(val, currentVV));
				}
			}
		}

		/// <summary>
		/// Returns null for row 0 or less and for any exception while reading the cell.
		/// </summary>
		public string GetItemCode(int row)
		{
			try
			{
				return row > 0 ? myItemCodeColumn.GetEditTextValue(row) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Returns 0 both for a real zero and for an unreadable cell or an invalid row, so callers
		/// cannot tell these cases apart.
		/// </summary>
		protected decimal GetBaseQuantity(int row)
		{
			try
			{
				return row > 0 ? BxCoreUtility.DecimalParse(myBaseQuantityColumn.GetEditTextValue(row)) : 0.0M;
			}
			catch (Exception)
			{
				return 0.0M;
			}
		}
		/// <summary>
		/// Reads through the same path SetBxID writes through. Returns null on row 0 or less or on
		/// any exception.
		/// </summary>
		public string GetBxID(int row)
		{
			try
			{
				if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
				{
					return row > 0 ? ((EditText)Matrix.GetCellSpecific(COLID_BxID, row)).Value : null;
				}
				else
				{
					return row > 0 ? myBxIDColumn.GetEditTextValue(row) : null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Returns null on row 0 or less or on failure; the value is whatever SetRowImage or
		/// SetRowType stored.
		/// </summary>
		protected string GetRowImage(int row)
		{
			try
			{
				return row > 0 ? GetPictureInCell(myRowImageColumn, row) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// With caching on, a hit returns at once. If the dictionary was null, it is created and
		/// the value is read from the matrix, then added. A combo box with no selection yields the
		/// enum's default value.
		/// </summary>
		public VVBOMRowTypeEnum GetRowType(int row)
		{
			if (myRowTypeCached)
			{
				if (myRowTypes == null) myRowTypes = new BxDictionary<int,VVBOMRowTypeEnum>();
				else if (myRowTypes.ContainsKey(row)) return myRowTypes[row];
			}
			VVBOMRowTypeEnum result = default(VVBOMRowTypeEnum);
			if (row > 0)
			{
				ComboBox myRowTypeCombo = null;
				if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
				{
					myRowTypeCombo = (ComboBox)Matrix.GetCellSpecific(COLID_RowType, row);
				}
				else
				{
					myRowTypeCombo = (ComboBox)myRowTypeColumn.Cells.Item(row).Specific;
				}
				result = myRowTypeCombo.Selected != null ? VVBOMRowType.ToEnum(BxCoreUtility.IntParse(myRowTypeCombo.Selected.Value)) : default(VVBOMRowTypeEnum);
				if (myRowTypeCached) myRowTypes.Add(row, result);
			}
			return result;
		}
		/// <summary>
		/// A combo box with no selection counts as FixedItem. There is no row guard, so an invalid
		/// row surfaces as an exception from the matrix.
		/// </summary>
		public VVBOMItemTypeEnum GetItemType(int row)
		{
			ComboBox myItemTypeCombo = null;
			if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
			{
				myItemTypeCombo = (ComboBox)Matrix.GetCellSpecific(COLID_ItemType, row);
			}
			else
			{
				myItemTypeCombo = (ComboBox)myItemTypeColumn.Cells.Item(row).Specific;
			}
			if (myItemTypeCombo.Selected != null)
				return VVBOMItemType.ToEnum(BxCoreUtility.IntParse(myItemTypeCombo.Selected.Value));
			else
				return VVBOMItemTypeEnum.FixedItem;
		}

		/// <summary>
		/// A combo box with no selection counts as None. Like GetItemType, an invalid row is not
		/// guarded.
		/// </summary>
		protected VVMilestoneTypeEnum GetMilestoneType(int row)
		{
			ComboBox myMilestoneTypeCombo = null;
			if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
			{
				myMilestoneTypeCombo = (ComboBox)Matrix.GetCellSpecific(COLID_MilestoneType, row);
			}
			else
			{
				myMilestoneTypeCombo = (ComboBox)myMilestoneTypeColumn.Cells.Item(row).Specific;
			}
			if (myMilestoneTypeCombo.Selected != null)
				return VVMilestoneType.ToEnum(BxCoreUtility.IntParse(myMilestoneTypeCombo.Selected.Value));
			else
				return VVMilestoneTypeEnum.None;
		}
		/// <summary>
		/// Unlike the other combo getters there is no fallback: a missing selection throws, naming
		/// the row.
		/// </summary>
		protected VVIssueMethodEnum GetIssueMethod(int row)
		{
			ComboBox icm = (ComboBox)myIssueMethodColumn.Cells.Item(row).Specific;
			if (icm.Selected != null)
				return VVIssueMethod.ToEnum(icm.Selected.Value);
			else
                throw new Exception(L.IssueMethodIsUndefinedForRowFormat(row));
		}
		protected string GetWarehouse(int row)
		{
			try
			{
				return row > 0 ? myWarehouseColumn.GetEditTextValue(row) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		public string GetUoM(int row)
		{
			try
			{
				return row > 0 ? myUoMColumn.GetEditTextValue(row) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Requires a fixed item type as well as the operation row type.
		/// </summary>
		protected bool IsOperationRow(int row)
		{
			return GetItemType(row) == VVBOMItemTypeEnum.FixedItem && GetRowType(row) == VVBOMRowTypeEnum.mtOperation;
		}
		/// <summary>
		/// Checks every row from 1 to RowCount by row type only, ignoring the item type that
		/// IsOperationRow also checks.
		/// </summary>
		public bool HasAnyOperationRows()
		{
			for (int n = RowCount, i = 1; i <= n; i++) if (GetRowType(i) == VVBOMRowTypeEnum.mtOperation) return true;
			return false;
		}
		/// <summary>
		/// Reads base.RowCount directly, bypassing any RowCount override in this class hierarchy.
		/// </summary>
		public int _RawRowCountFromSBO
		{
			get
			{
				return base.RowCount;
			}
		}
		/// <summary>
		/// Must fill myBoMOrProdOrderOperDict before validation. ValidateBoMRowTypes calls it first
		/// and then indexes the dictionary by ObjEntry.
		/// </summary>
		protected abstract void FillBoMOrProdOrderOperDict();
		/// <summary>
		/// Checks the cached lines in list order and stops at the first broken rule. Rule breaks
		/// throw BxValidationException; an operation line missing from the dictionary throws a
		/// plain Exception. The item list must contain every line's item code.
		/// </summary>
		protected virtual void ValidateBoMRowTypes(List<BoMOrProdOrderMatrixLineCache> matrixCached, ItemsDataTable items)
		{
			bool simplifiedOutsourcing = App.ServiceManager.ConfigService.ProdOrder_SimlifiedOutsourcing;
			FillBoMOrProdOrderOperDict();

			bool isFirstOperationValidation = true;
			foreach (BoMOrProdOrderMatrixLineCache boMPrRow in matrixCached)
			{
				ItemsRow currentItem = items.FindByItemCodeSBO(boMPrRow.ItemCode);
				// When the module setting is off, batch- or serial-managed items must keep
				// milestone type None.
				if (!ValmeTor.ModuleSettings.PDCSerialBatchEnabled && boMPrRow.MilestoneType != VVMilestoneTypeEnum.None)
				{
					if (currentItem.ManageBatchNumbersSBO) throw new BxValidationException(App, null, null, L.TheItemIsBatchNumberedSoItsMilestoneTypeCanOnlyBeNoneFormat(boMPrRow.Row, boMPrRow.ItemCode));
					else if (currentItem.ManageSerialNumbersSBO) throw new BxValidationException(App, null, null, L.TheItemIsSerialNumberedSoItsMilestoneTypeCanOnlyBeNoneFormat(boMPrRow.Row, boMPrRow.ItemCode));
				}
				// By-products must have a negative base quantity and cannot be milestones.
				if (boMPrRow.RowType == VVBOMRowTypeEnum.mtByProduct)
				{
					if (boMPrRow.BaseQuantity >= 0M) throw new BxValidationException(App, null, null, L.QuantityMustBeNegativeForTheByProductFormat(boMPrRow.Row, boMPrRow.ItemCode));
					if (boMPrRow.MilestoneType == VVMilestoneTypeEnum.Milestone) throw new BxValidationException(App, null, null, L.MilestoneTypeCannotBeMilestoneForTheByProductFormat(boMPrRow.Row, boMPrRow.ItemCode));
				}
				else if (boMPrRow.RowType == VVBOMRowTypeEnum.mtUnfinishedProduct)
				{
					// An unfinished product's quantity must be the negated main quantity; with a
					// main quantity of 10, the row needs -10.
					if (boMPrRow.BaseQuantity >= 0M) throw new BxValidationException(App, null, null, L.QuantityMustBeNegativeForTheUnfinishedProductFormat(boMPrRow.Row, boMPrRow.ItemCode));
					if (boMPrRow.BaseQuantity != -ContainerForm.GetMainQuantity()) throw new BxValidationException(App, null, null, L.QuantityMustMatchMainQuantityForTheUnfinishedProductFormat(boMPrRow.Row, boMPrRow.ItemCode));
					if (boMPrRow.MilestoneType == VVMilestoneTypeEnum.Milestone) throw new BxValidationException(App, null, null, L.MilestoneTypeCannotBeMilestoneForTheUnfinishedProductFormat(boMPrRow.Row, boMPrRow.ItemCode));
					// An operation line must exist both before and after the unfinished product,
					// anywhere in the list.
					bool opsBefore = false;
					bool opsAfter = false;
					foreach (BoMOrProdOrderMatrixLineCache r2 in matrixCached)
					{
						if (r2.RowType == VVBOMRowTypeEnum.mtOperation)
						{
							if (r2.Row < boMPrRow.Row) opsBefore = true;
							if (r2.Row > boMPrRow.Row) opsAfter = true;
						}
					}
					if (!opsBefore || !opsAfter) throw new BxValidationException(App, null, null, L.UnfinishedProductMustBeSituatedBetweenTwoOperationLinesFormat(boMPrRow.Row, boMPrRow.ItemCode));
					// Counts unfinished materials between this row and the next operation. With an
					// operation at 3, the unfinished product at 4, an unfinished material at 5 and
					// an operation at 6, the next operation is row 6 and the count is 1, which
					// passes.
					int nextOpsFirstRow = -1;
					foreach (BoMOrProdOrderMatrixLineCache r2 in matrixCached)
						if (r2.RowType == VVBOMRowTypeEnum.mtOperation && r2.Row > boMPrRow.Row && (r2.Row < nextOpsFirstRow || nextOpsFirstRow == -1))
							nextOpsFirstRow = r2.Row;
					int care1 = 0;
					foreach (BoMOrProdOrderMatrixLineCache r2 in matrixCached)
					{
						if (r2.RowType == VVBOMRowTypeEnum.mtUnfinishedMaterial && r2.Row > boMPrRow.Row && (nextOpsFirstRow == -1 || r2.Row < nextOpsFirstRow)) care1++;
					}
					if (care1 != 1)
					{
						throw new BxValidationException(App, null, null, L.UnfinishedProductMustBeFollowedByExactlyOneUnfinishedMaterialFormat(boMPrRow.Row, boMPrRow.ItemCode));
					}
				}
				else if (boMPrRow.RowType == VVBOMRowTypeEnum.mtUnfinishedMaterial)
				{
					// Finds the last operation before this row (0 if none) and counts the
					// unfinished products between it and this row. Exactly one is required, and
					// its absolute quantity must equal this row's. For example, -10 at row 4
					// matches 10 at row 5.
					int care3 = 0;
					BxDictionary<int, decimal> bomdic = new BxDictionary<int, decimal>();
					int lastOpsFirstRow = 0;
					foreach (BoMOrProdOrderMatrixLineCache r2 in matrixCached) if (r2.RowType == VVBOMRowTypeEnum.mtOperation && r2.Row < boMPrRow.Row && r2.Row > lastOpsFirstRow) lastOpsFirstRow = r2.Row;
					foreach (BoMOrProdOrderMatrixLineCache r2 in matrixCached)
					{
						if (r2.RowType == VVBOMRowTypeEnum.mtUnfinishedProduct && r2.Row < boMPrRow.Row && r2.Row > lastOpsFirstRow)
						{
							care3++;
							bomdic.Add(r2.Row, r2.BaseQuantity);
						}
					}
					if (care3 != 1)
					{
						throw new BxValidationException(App, null, null, L.RowUnfinishedMaterialMustBePrecededByExactlyOneCorrespondingUnfinishedProductFormat(boMPrRow.Row, boMPrRow.ItemCode));
					}
					foreach(int sKey in bomdic.Keys)
					{
						if (Math.Abs(bomdic[sKey]) != Math.Abs(boMPrRow.BaseQuantity))
							throw new BxValidationException(App, null, null, L.RowUnfinishedMaterialMustHaveSameQuantityAsCorrespondingUnfinishedProductFormat(boMPrRow.Row, boMPrRow.ItemCode));
					}
				}
				else if (boMPrRow.RowType == VVBOMRowTypeEnum.mtCost)
				{
					// Cost rows cannot have a milestone type and must use backflush issue.
					if (boMPrRow.MilestoneType != VVMilestoneTypeEnum.None) throw new BxValidationException(App, null, null, L.RowCostCannotHaveMilestoneTypeFormat(boMPrRow.Row));
					if (boMPrRow.IssueMethod != VVIssueMethodEnum.Backflush) throw new BxValidationException(App, null, null, L.RowCostIssueMethodMustBeBackflushFormat(boMPrRow.Row));
				}
				else if (boMPrRow.RowType == VVBOMRowTypeEnum.mtOperation)
				{
					// Every operation line must be in the operation dictionary filled above.
					if (!myBoMOrProdOrderOperDict.ContainsKey(boMPrRow.ObjEntry)) throw new Exception(L.CannotFindBoMOperationForLineFormat(boMPrRow.Row));

					BoMOrProdOrderOperationRow currRow = myBoMOrProdOrderOperDict[boMPrRow.ObjEntry];
					// Outsourced operations must carry a milestone type other than None.
					if (currRow.IsOutsourced && boMPrRow.MilestoneType == VVMilestoneTypeEnum.None)
					{
						throw new BxValidationException(App, null, null, L.RowOperationShouldBeMilestonedItsOutsourcedFormat(boMPrRow.Row));
					}


					if (currRow.IsOutsourced)
					{
						// Applies from the second operation line on. It scans the live matrix
						// through GetRowType, not the cached list, stopping at the next operation,
						// material, transport or unfinished material line. Unfinished products
						// seen on the way are counted: zero is allowed only with simplified
						// outsourcing, and more than one is always rejected.
						if (!isFirstOperationValidation)
						{
							int care4 = 0;

							for (int n = boMPrRow.Row + 1; n < RowCount; n++)
							{
								VVBOMRowTypeEnum rowType = GetRowType(n);
								if (rowType == VVBOMRowTypeEnum.mtOperation || rowType == VVBOMRowTypeEnum.mtMaterial || rowType == VVBOMRowTypeEnum.mtTransport || rowType == VVBOMRowTypeEnum.mtUnfinishedMaterial)
									break;
								if (rowType == VVBOMRowTypeEnum.mtUnfinishedProduct)
									care4++;
							}

							if (care4 == 0 && !simplifiedOutsourcing) throw new BxValidationException(App, null, null, L.RowMustBeFollowedByUnfinishedProductBecauseOutsourcedFormat(boMPrRow.Row));
							if (care4 > 1) throw new BxValidationException(App, null, null, L.RowCannotBeFollowedByMoreThanOneUnfinishedProductFormat(boMPrRow.Row));
						}
					}
					// Cleared after the first operation line in list order, whether or not that
					// line was outsourced.
					isFirstOperationValidation = false;
				}
			}
		}
	}
}
