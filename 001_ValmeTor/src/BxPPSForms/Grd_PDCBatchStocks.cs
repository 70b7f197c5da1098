using System;
using System.Collections.Generic;
using BxLib;
using SDOSAPbouiCOM;
using SAPbouiCOM;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using ValmeTor.UISupport;
using BxPPSLocalization;
using BxLibCore;
using BxPPSBOImplementations;

namespace ValmeTor.BxPPSForms
{
	public class Grd_PDCBatchStocks : BxPPSGridDA
	{
		///-------------------------------------------------------------------
		/// <summary>	Identificador único Grid. </summary>
		///-------------------------------------------------------------------
		public const string GRIDUID = "GRDPBS";
		public const string ColUID_AllMissingQuantity = "U_BXPAMQ";
		public const string ColUID_TransferQuantity = "U_BXPTQ";
		public const string ColUID_BaseItemWarehouseQuantity = "U_BXPBWQ";
		///-------------------------------------------------------------------
		/// <summary>	Indica si la grid va o no a usar la UDFDataTable. </summary>
		///-------------------------------------------------------------------
		protected override bool UseUDF
		{
			get { return false; }
		}
		///-------------------------------------------------------------------
		/// <summary>	Construye un Grid en un contenedor. </summary>
		///
		/// <exception cref="BxApplicationRuntimeException">    
		///		Indica que se trató de crear dos contenedores dentro de un mismo parent.
		///	</exception>
		///
		/// <param name="app">				La aplicación que crea el contenedor. </param>
		/// <param name="parent">			El parent que contendrá el contenedor. </param>
		/// <param name="layoutConditions">	Las condiciones de layout exigidas por el contenedor. </param>
		/// <param name="rows">				Número de filas (si es asignado a un frame siempre se coloca en cero). </param>
		///-------------------------------------------------------------------
		public Grd_PDCBatchStocks
			(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, GRIDUID, rows, false, null)
		{
		}
		///-------------------------------------------------------------------
		/// <summary>	Hace la inicialización personalizada de la instancia actual. </summary>
		///-------------------------------------------------------------------
		public override void InitializeComponent()
		{
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn,
				BoLinkedObject.lf_Items).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.Items.ItemNameSBOColumn, BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn,
				BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, BoLinkedObject.lf_None).Editable = false;
			AddColumn(L.AllMissingQuantity, ColUID_AllMissingQuantity,
				BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None).Editable = false;
			AddColumn(L.BaseItemWarehouse, ColUID_BaseItemWarehouseQuantity,
				BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None).Editable = false;
			BxGridColumn column = AddColumn(L.TransferQuantity, ColUID_TransferQuantity,
				BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None);
			column.Editable = false;
			base.InitializeComponent();
		}
		///-------------------------------------------------------------------
		/// <summary>	Deshabilita las columnas UDF de la grid. </summary>
		///-------------------------------------------------------------------
		public void DisableUDFColumns()
		{
			foreach (BxGridColumn column in myUDFColumns)
				column.Editable = false;
		}
		///-------------------------------------------------------------------
		/// <summary>	Llena el grid con los datos de la tabla indicada, aplicando los criterios de búsqueda. </summary>
		///-------------------------------------------------------------------
		///
		/// <param name="itemCode">											Código del artículo. </param>
		/// <param name="itemName">											Nombre del artículo. </param>
		/// <param name="quantitiesAllMissingQuantitiesByBatchNumber">		Cantidades y cantidades faltantes por número de lote. </param>
		/// <param name="baseItemWarehouse">								Almacén base del artículo. </param>
		///-------------------------------------------------------------------
		public void FillGrid(string itemCode, string itemName,
			BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllMissingQuantitiesByBatchNumber,
			string baseItemWarehouse)
		{
			try
			{
				ContainerForm.Freeze();
				AsGridDataTable.Rows.Clear();
				// The grid gets exactly one row for each batch in the dictionary, in the
				// dictionary's enumeration order. An empty dictionary leaves the grid empty.
				AppendRows(quantitiesAllMissingQuantitiesByBatchNumber.Count);
				int rowIndex = 0;
				foreach (KeyValuePair<string, KeyValuePair<decimal, decimal>> batchNumberQty in quantitiesAllMissingQuantitiesByBatchNumber)
				{
					SetValueString(rowIndex, BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn, itemCode);
					SetValueString(rowIndex, BxPPSDataSet.Me.Items.ItemNameSBOColumn, itemName);
					SetValueString(rowIndex, BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, batchNumberQty.Key);
					SetValueDecimal(rowIndex, BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, batchNumberQty.Value.Key);
					SetValueDecimal(rowIndex, ColUID_AllMissingQuantity, batchNumberQty.Value.Value);
					decimal quantityBaseItemWarehouse = decimal.Zero;
					// One query is made for each batch row, and all matching rows are added up
					// into the base warehouse quantity. If nothing matches, the quantity is zero.
					BxPPSDataSet.BatchNumbersDataTable ItemInWarehouseDataTable = App.BLLModulesManager.
						GetBLLModule().BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(App.DBConnectionParams,
						itemCode, batchNumberQty.Key, baseItemWarehouse, false, false);
					foreach (BxPPSDataSet.BatchNumbersRow tempRow in ItemInWarehouseDataTable)
					{
						quantityBaseItemWarehouse += tempRow.QuantitySBO;
					}
					SetValueDecimal(rowIndex, ColUID_BaseItemWarehouseQuantity, quantityBaseItemWarehouse);
					// The missing quantity is negative when stock is short. Transfer quantity is
					// the shortfall beyond this batch's stock, or zero if the stock covers it.
					// Example: stock 3 and missing -10 give 10 - 3 = 7.
					decimal transferQuantity = batchNumberQty.Value.Key >= -batchNumberQty.Value.Value ?
						decimal.Zero : -batchNumberQty.Value.Value - batchNumberQty.Value.Key;
					// The transfer is capped at what the base warehouse holds for this batch.
					// Example: a shortfall of 7 with 5 in the base warehouse gives 5.
					if (transferQuantity > quantityBaseItemWarehouse)
						transferQuantity = quantityBaseItemWarehouse;
					SetValueDecimal(rowIndex, ColUID_TransferQuantity, transferQuantity);
					rowIndex++;
				}
				AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally
			{
				// Only the form freeze is undone here. This grid has no progress bar to stop.
				ContainerForm.UnFreeze();
			}
		}
	}
}
