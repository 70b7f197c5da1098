/*
 * Shows and edits the outsourcing settings of one bill-of-materials operation on a tab of the
 * operation details form. LoadFromDataRow copies an operation row's outsourcing flag, in-house
 * quantity, lead time, unit of measure, items per unit and suppliers into the base-class fields
 * and the supplier grid. NormalizeQuantities rescales the grid's planned quantities against a main
 * quantity. The overridden column properties bind the base fields and the nested grid to
 * ProductTreeOperation and ProductTreeOperationSuppliers columns. The grid converts between its
 * rows and supplier object lists.
 */
using System;
using System.Data;
using SAPbouiCOM;
using BxLibCore;
using BxLib;
using BxPPSDataSets;
using BxPPSDataSets.SAPB1.VsaSys;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;



namespace ValmeTor.BxPPSForms
{
	public class Fdr_BoMOpDetailsOutsourcing : Fdr_OperationOutsourcingBase
	{
		#region IDs
		public new const string FOLDER_ID = "BXPPSOutsr";
		public new const string UID_GRID = "BXPPSSGrd";
		#endregion

		#region "Common Functionality"
		public void LoadFromDataRow(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bomOp)
		{
			// A null row leaves the tab untouched. Suppliers are queried by the row's Code only
			// when the row has none yet, and the result is stored on the row, so later loads of
			// the same row reuse it.
			if (bomOp == null) return;

			//     Suppliers
			if (bomOp.Suppliers == null)
				bomOp.Suppliers = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationSuppliersQueryByObjEntry(App.DBConnectionParams, bomOp.Code);

			//     Let's fill the fields
			myIsOutSourced.ValueAsBool = bomOp.IsOutsourced;
			myInHouseQuantity.ValueAsDecimal = bomOp.InHouseQuantity;
			// In-house quantity, lead time and the supplier grid are editable only while the
			// operation is outsourced.
			myInHouseQuantity.Enable = bomOp.IsOutsourced;
			// A null lead time is shown as 0.
			OutsourcingLeadTime.ValueAsInt = (BxCoreUtility.IsNullInt(bomOp.OutsourcingLeadTime)) ? 0 : bomOp.OutsourcingLeadTime;
			OutsourcingLeadTime.Enable = bomOp.IsOutsourced;
			myOutsourcingUoM.ValueAsString = bomOp.OutsourcingUoM;
			// When items per unit is 0 the field is not written and keeps the value it already
			// held.
			if (bomOp.ItemsPerOutsourcingUnit != 0)
				myItemsPerOutsourcingUoM.ValueAsDecimal = bomOp.ItemsPerOutsourcingUnit;
			myGridOutsourcing.SetEditable(bomOp.IsOutsourced);
			// The suppliers are copied into a new list, and FillGrid is called without freezing
			// the form.
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList supplierList = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
			foreach (var supplier in bomOp.Suppliers)
				supplierList.Add(supplier);

			Grid.FillGrid(supplierList, false);
		}

		public void NormalizeQuantities(decimal bomMainQuantity, BxBubbleEvent bubbleEvent)
		{
			decimal plannedQuantityTotal = 0;
			for (int i = 0; i < myGridOutsourcing.RowCount; i++)
			{
				plannedQuantityTotal += myGridOutsourcing.GetValueDecimal(Grid.PlannedQuantityColumn.UniqueID, i);
			}
			// The comparison is exact, so nothing changes when the planned total plus the in-house
			// quantity already equals the main quantity.
			if (plannedQuantityTotal + InHouseQuantity.ValueAsDecimal != bomMainQuantity)
			{
				// Every row is multiplied by the same ratio, (main − in-house) / planned total, so
				// the suppliers keep their proportions. For example, main 100, in-house 20 and
				// rows 30 and 10 give a ratio of 80/40 = 2. The rows become 60 and 20, and 60 + 20
				// + 20 = 100.
				if (plannedQuantityTotal > 0)
				{
					// per row extra quantity
					decimal extraQuantityPerRow = (bomMainQuantity - InHouseQuantity.ValueAsDecimal) / plannedQuantityTotal;
					// applying the extra quantity
					for (int i = 0; i < myGridOutsourcing.RowCount; i++)
					{
						decimal rowPlannedQuantity = myGridOutsourcing.GetValueDecimal(Grid.PlannedQuantityColumn.UniqueID, i);
						myGridOutsourcing.SetValueDecimal(Grid.PlannedQuantityColumn.UniqueID, i, rowPlannedQuantity * extraQuantityPerRow);
					}
				}
				else
				{
					// A total of zero or less cannot be scaled. The error is shown, and
					// bubbleEvent.Value is set to false so the caller can stop the event.
					App.ShowErrorText(L.MustEnterAtLeastOneQuantityInSupplierFolder);
					bubbleEvent.Value = false;
				}
			}
		}
		#endregion

		protected override DataColumn myIsOutsourcedColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.IsOutsourcedColumn; }
		}

		protected override DataColumn myInhouseQuantityColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.InHouseQuantityColumn; }
		}

		protected override DataColumn myOutsourcingUoMColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.OutsourcingUoMColumn; }
		}

		protected override DataColumn myItemsPerOutsourcingUoMColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.ItemsPerOutsourcingUnitColumn; }
		}
		
		protected override DataColumn OutsourcingLeadTimeColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.OutsourcingLeadTimeColumn; }
		}


		/// <summary>
		/// The cast holds because InitializeComponent assigns a BoMOperationSuppliersGrid to
		/// myGridOutsourcing.
		/// </summary>
		public Fdr_BoMOpDetailsOutsourcing.BoMOperationSuppliersGrid Grid
		{
			get
			{
				return (Fdr_BoMOpDetailsOutsourcing.BoMOperationSuppliersGrid)myGridOutsourcing;
			}
		}

		public Fdr_BoMOpDetailsOutsourcing(BxLib.BxApplication app, BxLib.BxTabStrip parent)
			:
			base(app, parent, L.Outsourcing, FOLDER_ID, 4)
		{ }

		#region BxUIComponent Implementation
		/// <summary>
		/// The grid is created only after the base initialization, and Grid, LoadFromDataRow and
		/// NormalizeQuantities rely on it existing.
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();

			myGridOutsourcing = new BoMOperationSuppliersGrid(App, this, new BxLayoutConditions(4, true, 5, false), UID_GRID, 7, false, null);
		}
		#endregion

		#region Internal Grid Class
		public class BoMOperationSuppliersGrid : Grd_OperationSuppliersGridBase
		{
			protected override DataTable SuppliersDataTable
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationSuppliers; }
			}

			protected override DataColumn mySupplierCodeDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationSuppliers.SupplierCodeColumn; }
			}

			protected override DataColumn mySupplierNameDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationSuppliers.SupplierNameTransColumn; }
			}

			protected override DataColumn myPlannedQuantityDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationSuppliers.PlannedQuantityColumn; }
			}


			/// <summary>
			/// Rows with an empty supplier code are skipped. Code and Name both take the grid row
			/// index, so skipped rows leave gaps: filled rows 0 and 2 give codes "0" and "2".
			/// </summary>
			public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList GetDataTable()
			{
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList suppliers = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
				SBODataTableDA table = GetDataTableData();
				for (int i = 0; i < RowCount; i++)
				{
					string supplierCode = table.GetValueString(i, mySupplierCodeDataColumn);
					if ( !BxCoreUtility.IsEmpty(supplierCode))
					{
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow tempRow = new BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow();
						tempRow.SupplierCode = table.GetValueString(i, mySupplierCodeDataColumn);
						tempRow.SupplierNameTrans = table.GetValueString(i, mySupplierNameDataColumn);
						tempRow.PlannedQuantity = table.GetValueDecimal(i, myPlannedQuantityDataColumn);
						tempRow.OperationCode = ContainerForm.OperationCode;
						tempRow.Code = tempRow.Name = i.ToString();
						suppliers.Add( tempRow);
					}
				}

				return suppliers;
			}

			/// <summary>
			/// Clears the grid, appends one row per supplier and writes the values by position.
			/// With doFreeze set, the finally block unfreezes the form even if filling throws.
			/// DisableSomeFields runs afterwards.
			/// </summary>
			public virtual void FillGrid(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList table, bool doFreeze)
			{
				try
				{
					if (doFreeze) this.ContainerForm.Freeze();
					Empty();
					AppendRows(table.Count);
					SBODataTableDA grid = GetDataTableData();

					int i = 0;
					foreach (var row in table)
					{
						grid.SetValueString(i, mySupplierCodeDataColumn, row.SupplierCode);
						// After the loop the caches hold the last supplier's code and row index.
						// An empty list leaves them unchanged.
						mySupplierCodeCache = row.SupplierCode;
						mySupplierRowCache = i;
						grid.SetValueString(i, mySupplierNameDataColumn, row.SupplierNameTrans);
						grid.SetValueDecimal(i, myPlannedQuantityDataColumn, row.PlannedQuantity);
						i++;
					}

					SetDataTableData(grid);
					AutoResizeColumnsAndSetRowHeadersWidth();
				}
				finally
				{
					if (doFreeze)
						this.ContainerForm.UnFreeze();
				}

				// Finish up
				DisableSomeFields();
			}

			#region Dirty Hacks
			/// <summary>
			/// The cast throws InvalidCastException if the grid sits on any other form type.
			/// </summary>
			public Frm_BoMOperationDetails ContainerForm
			{
				get { return (Frm_BoMOperationDetails)base.ContainerForm; }
			}
			#endregion

			public BoMOperationSuppliersGrid(BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
				: base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
			{
			}
		}
		#endregion
	}
}
