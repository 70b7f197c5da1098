using System;
using System.Collections.Generic;
using ValmeTor.UISupport;
using SAPbouiCOM;
using SDOSAPbouiCOM;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSLocalization;
using BxPPSFlexProdMonitor;

namespace ValmeTor.BxPPSForms
{
	///-------------------------------------------------------------------
	/// <summary>	Grid para la gestión de los lotes de producción rechazados (modo) PDC. </summary>
	///-------------------------------------------------------------------
	public class Grd_PDCManagingRejectedBatchPDCTransactions : BxPPSGridDA
	{
		///-------------------------------------------------------------------
		/// <summary>	Identificador único Grid. </summary>
		///-------------------------------------------------------------------
		public const string GRIDUID = "GRDPDCMRB";
		///-------------------------------------------------------------------
		/// <summary>	Identificador único columna. </summary>
		///-------------------------------------------------------------------
		public const string ColUID_Order = "U_BXPORD";
		///-------------------------------------------------------------------
		/// <summary>	Indica si la grid va o no a usar la UDFDataTable. </summary>
		///-------------------------------------------------------------------
		protected override bool UseUDF
		{
			get { return false; }
		}
		///-------------------------------------------------------------------
		/// <summary>	Retorna la DataTable UDF contenedora. </summary>
		///-------------------------------------------------------------------
		protected override System.Data.DataTable UDFDataTable
		{
			get { return BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions; }
		}
		///-------------------------------------------------------------------
		/// <summary>	Retorna la columna que es la llave primaria de la tabla UDF. </summary>
		///-------------------------------------------------------------------
		protected override System.Data.DataColumn UDFPrimaryKeyDataColumn
		{
			get { return BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.CodeColumn; }
		}
		///-------------------------------------------------------------------
		/// <summary>	
		///		Diccionario de las filas de la tabla PDCManagingRejectedBatchPDCTransactions indexadas por el
		///		código del item de la transacción y que corresponden a transacciones con la
		///		misma fecha, hora e identificador de la transacción.
		///	</summary>
		///-------------------------------------------------------------------
		public BxDictionary<string, List<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow>>
			DataRowsByItemCode = new BxDictionary<string, List<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow>>
				(BxCoreUtility.DictionaryEqualityComparer);
		///-------------------------------------------------------------------
		/// <summary>	Tabla de datos con la que se llena el Grid. </summary>
		///-------------------------------------------------------------------
		public BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsDataTable Table =
			BxPPSDataSet.Me.NewPDCManagingRejectedBatchPDCTransactionsDataTable();
		///-------------------------------------------------------------------
		/// <summary>	Construye un Grid en un contenedor para la gestión de lotes rechazados (modo) PDC. </summary>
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
		public Grd_PDCManagingRejectedBatchPDCTransactions
			(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, GRIDUID, rows, false, null)
		{
		}
		///-------------------------------------------------------------------
		/// <summary>	Hace la inicialización personalizada de la instancia actual del Grid. </summary>
		///-------------------------------------------------------------------
		public override void InitializeComponent()
		{
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemNameTransColumn,
				BoLinkedObject.lf_None).Editable = false;
			BxGridColumn gridColumn;
			gridColumn = AddColumn(L.OrderColumn, ColUID_Order, BoGridColumnType.gct_EditText,
				BoFieldsType.ft_Integer, 11, BoLinkedObject.lf_None);
			gridColumn.Editable = false;
			gridColumn.Width = 1;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemCodeTransColumn,
				BoLinkedObject.lf_Items).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.BatchNumberTransColumn,
				BoLinkedObject.lf_Items).Editable = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.InventoryProcessStateTransColumn, BoLinkedObject.lf_None);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.InventoryProcessSuccessTransColumn, BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.DateTransColumn,
				BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.TimeTransColumn,
				BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.QuantityTransColumn,
				BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.EmployeeIDTransColumn,
				BoLinkedObject.lf_Employee).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.EmployeeNameTransColumn, BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.WorkCenterCodeTransColumn, BoLinkedObject.lf_Items).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.PDCBookingTransColumn,
				BoLinkedObject.lf_None).Editable = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.ProductionOrderDocEntryTransColumn,
				BoLinkedObject.lf_ProductionOrder);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.ProductionOrderDocNumTransColumn,
				BxPPSProdOrderDocNumFilter.tp_AllOpen).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ProductCodeTransColumn,
				BoLinkedObject.lf_Items).Editable = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.InventoryTransactionTypeTransColumn, BoLinkedObject.lf_None);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.InventoryTransactionNumberTransColumn, BoLinkedObject.lf_None);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.WarehouseTransColumn, BoLinkedObject.lf_Warehouses);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.
				PDCManagingRejectedBatchPDCTransactions.StorageLocationCodeTransColumn, BoLinkedObject.lf_None);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.CodeColumn,
				BoLinkedObject.lf_None);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			gridColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.NameColumn,
				BoLinkedObject.lf_None);
			gridColumn.Editable = false;
			gridColumn.Visible = false;
			AsGrid.SelectionMode = BoMatrixSelect.ms_Single;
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
		/// <summary>	Se invoca cuando se presiona un LinkButton. </summary>
		///-------------------------------------------------------------------
		///
		/// <param name="eventData">	Información del evento. </param>
		/// <param name="bubbleEvent">	Determina si el evento debe ser propagado. </param>
		///-------------------------------------------------------------------
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
			// Only the before-action phase is handled. Setting bubbleEvent to false stops the
			// default link navigation for these two columns.
			if (eventData.BeforeAction == true)
			{
				if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName
					(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.WorkCenterCodeTransColumn))
				{
					bubbleEvent.Value = false;
					// A negative row means a header or group row, which has no value to open.
					if (eventData.Row >= 0)
					{
						string workCenterCode = GetValueString
							(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.WorkCenterCodeTransColumn,
							eventData.Row);
						App.ServiceManager.UIFactory.NewFrm_WorkCenter(workCenterCode);
					}
				}
				else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName
					(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.BatchNumberTransColumn))
				{
					bubbleEvent.Value = false;
					if (eventData.Row >= 0)
					{
						// Opens a system screen by its menu and form type identifiers, types the
						// item code and batch number into its fields, and then triggers its
						// actions.
						App.ActivateMenuItem("12290");
						SAPbouiCOM.Form batchForm = App.FindLastFormForTypeID("65053");
						SAPbouiCOM.Items items = batchForm.Items;
						try
						{
							((EditText)items.Item("40").Specific).Value = GetValueString
								(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemCodeTransColumn,
								eventData.Row);
							((EditText)items.Item("62").Specific).Value = GetValueString
								(BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.BatchNumberTransColumn,
								eventData.Row);
							items.Item("37").Click();
							App.ActivateMenuItem("5910");
						}
						catch (Exception)
						{
							try { batchForm.Close(); }
							catch (Exception) { }
						}
					}
				}
			}
		}
		///-------------------------------------------------------------------
		/// <summary>	Se invoca cuando se contraen las filas del Grid de modo gráfico. </summary>
		///-------------------------------------------------------------------
		///
		/// <param name="eventData">	Información del evento. </param>
		/// <param name="bubbleEvent">	Determina si el evento debe ser propagado. </param>
		///-------------------------------------------------------------------
		public override void ItemEvent_MatrixCollapsePressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_MatrixCollapsePressed(eventData, bubbleEvent);
		}
		///-------------------------------------------------------------------
		/// <summary>	Llena el grid con los datos de la tabla interna Table. </summary>
		///-------------------------------------------------------------------
		///
		/// <param name="showSuccessfuls">				Indica si debe mostrar las transacciones procesadas. </param>
		/// <param name="filter">						Filtro de busqueda. </param>
		/// <param name="fromTheStartOfTheDay">			Filtro de busqueda para determinar el comienzo de la fecha. </param>
		/// <param name="groupedByBatches">				Indica si debe agrupar las transacciones por lote. </param>
		/// <param name="groupedByWorkCenters">			Indica si debe agrupar las transacciones por centro de trabajo. </param>
		/// <param name="groupedByEmployees">			Indica si debe agrupar las transacciones por empleado. </param>
		/// <param name="orderByTimeDesc">				Indica si debe ordenar las transacciones descendentemente por hora. </param>
		///-------------------------------------------------------------------
		public void FillGrid(bool showSuccessfuls, string filter, bool fromTheStartOfTheDay,
			bool groupedByBatches, bool groupedByWorkCenters, bool groupedByEmployees, bool orderByTimeDesc)
		{
			try
			{
				App.StartProgressBar(L.LoadingData, 2);
				ContainerForm.Freeze();
				List<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow> rowsToFill =
					new List<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow>();
				// Index of the times of unprocessed batch transactions, keyed by item code, then
				// batch number, then date. The second pass uses it to decide which processed
				// transactions are still shown.
				BxDictionary<string, BxDictionary<string, BxDictionary<DateTime, List<BxTime>>>>
					successfulProceduresByItemBatchDateTime = new BxDictionary<string, BxDictionary<string, BxDictionary<DateTime, List<BxTime>>>>
						(BxCoreUtility.DictionaryEqualityComparer);
				// Buscar los PDC no procesados.
				foreach (BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow tableRow in Table)
				{
					// An empty filter keeps every row. Otherwise the item code must start with the
					// filter, ignoring case in the current culture. The same test is repeated in
					// the second pass so that both passes see the same set of rows.
					if (!BxCoreUtility.IsEmpty(filter))
						if (!tableRow.ItemCodeTrans.StartsWith(filter, StringComparison.CurrentCultureIgnoreCase))
							continue;
					// Only unprocessed rows with a batch number go into the index. Processed rows
					// are matched against it later.
					if (!tableRow.InventoryProcessSuccessTrans)
					{
						if (tableRow.BatchNumberTrans != null)
						{
							BxDictionary<string, BxDictionary<DateTime, List<BxTime>>> successfulProceduresByBatch;
							if (!successfulProceduresByItemBatchDateTime.TryGetValue(tableRow.ItemCodeTrans, out successfulProceduresByBatch))
							{
								successfulProceduresByBatch = new BxDictionary<string, BxDictionary<DateTime, List<BxTime>>>();
								successfulProceduresByItemBatchDateTime.Add(tableRow.ItemCodeTrans, successfulProceduresByBatch);
							}
							BxDictionary<DateTime, List<BxTime>> dates;
							if (!successfulProceduresByBatch.TryGetValue(tableRow.BatchNumberTrans, out dates))
							{
								dates = new BxDictionary<DateTime, List<BxTime>>();
								successfulProceduresByBatch.Add(tableRow.BatchNumberTrans, dates);
							}
							List<BxTime> times;
							if (!dates.TryGetValue(tableRow.DateTrans, out times))
							{
								times = new List<BxTime>();
								dates.Add(tableRow.DateTrans, times);
							}
							times.Add(tableRow.TimeTrans);
						}
					}
				}
				// Evaluar todos los PDC, filtrando los indicados.
				foreach (BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow tableRow in Table)
				{

					if (!BxCoreUtility.IsEmpty(filter))
						if (!tableRow.ItemCodeTrans.StartsWith(filter, StringComparison.CurrentCultureIgnoreCase))
							continue;
					// Rows without a batch number never reach the grid, whatever the other options
					// are.
					if (tableRow.BatchNumberTrans != null)
					{
						BxDictionary<string, BxDictionary<DateTime, List<BxTime>>> successfulProceduresByBatch;
						BxDictionary<DateTime, List<BxTime>> dates;
						List<BxTime> times = null;
						// A processed row is kept only if some unprocessed row exists for the same
						// item, batch and date. If no such row exists, times stays null and the
						// row is skipped here. That skip is what makes the loop below safe.
						if (tableRow.InventoryProcessSuccessTrans)
							if (!(successfulProceduresByItemBatchDateTime.
								TryGetValue(tableRow.ItemCodeTrans, out successfulProceduresByBatch) &&
								successfulProceduresByBatch.TryGetValue(tableRow.BatchNumberTrans, out dates) &&
								dates.TryGetValue(tableRow.DateTrans, out times)))
								continue; // Saltarse los PDC Procesados
						// When not counting from the start of the day, a processed row is dropped
						// if any unprocessed row on that date has a later time. Example: with
						// unprocessed rows at 09:00 and 14:00, a processed row at 10:00 is hidden,
						// and one at 15:00 is shown.
						if (!fromTheStartOfTheDay)
						{
							if (tableRow.InventoryProcessSuccessTrans)
							{
								bool foundAnyBefore = false;
								foreach (BxTime time in times)
								{
									// The test is CompareTo == 1, not > 0. It relies on
									// BxTime.CompareTo returning exactly 1 for a later time.
									if (time.CompareTo(tableRow.TimeTrans) == 1)
									{
										foundAnyBefore = true;
										break;
									}
								}
								if (foundAnyBefore)
									continue;
							}
						}
						// With showSuccessfuls off, processed rows that survived the checks above
						// are still left out, so only unprocessed rows remain.
						if (showSuccessfuls)
							rowsToFill.Add(tableRow);
						else
							if (!tableRow.InventoryProcessSuccessTrans)
								rowsToFill.Add(tableRow);
					}
				}
				// An empty result only shows a message. The grid is still cleared and refilled
				// with zero rows.
				if (!(rowsToFill.Count > 0))
					App.ShowErrorText(L.ThereAreNoRowsForTheseFilterConditions);
				AsGridDataTable.Rows.Clear();
				// The index is rebuilt from scratch on each fill, so it only holds the rows now
				// shown. The new dictionary uses the default comparer, not the
				// DictionaryEqualityComparer given at construction.
				DataRowsByItemCode = new BxDictionary<string, List<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow>>();
				AppendRows(rowsToFill.Count);
				int rowIndex = 0;
				// Rows are sorted before they are written, so the grid row order, the order column
				// and each item's list in DataRowsByItemCode all follow the comparer.
				rowsToFill.Sort(new ListComparerByItemCodeAndDateAndTime(groupedByBatches, groupedByWorkCenters, groupedByEmployees, orderByTimeDesc));
				// Collapsing is turned off while rows are written and set back to level 1 at the
				// end. This groups the grid by its first column.
				AsGrid.CollapseLevel = 0;
				foreach (BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow tableRow in rowsToFill)
				{
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.CodeColumn,
						tableRow.Code);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.NameColumn,
						tableRow.Name);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemCodeTransColumn,
						tableRow.ItemCodeTrans);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemNameTransColumn,
						tableRow.ItemNameTrans);
					// The hidden order column stores the position after sorting: 0 for the first
					// row, then 1, 2 and so on.
					SetValueInt(rowIndex, ColUID_Order, rowIndex);
					SetValueInt(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.
						InventoryProcessStateTransColumn, BxPPSDataSet.VVPDCProcessState.ToInt(tableRow.InventoryProcessStateTrans));
					SetValueBool(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.
						InventoryProcessSuccessTransColumn, tableRow.InventoryProcessSuccessTrans);
					SetValueDate(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.DateTransColumn,
						tableRow.DateTrans);
					SetValueTime(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.TimeTransColumn,
						tableRow.TimeTrans);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.BatchNumberTransColumn,
						tableRow.BatchNumberTrans);
					SetValueDecimal(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.QuantityTransColumn,
						tableRow.QuantityTrans);
					SetValueInt(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.EmployeeIDTransColumn,
						tableRow.EmployeeIDTrans);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.
						EmployeeNameTransColumn, tableRow.EmployeeNameTrans);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.
						WorkCenterCodeTransColumn, tableRow.WorkCenterCodeTrans);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.
						PDCBookingTransColumn, tableRow.PDCBookingTrans);
					SetValueInt(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.
						ProductionOrderDocEntryTransColumn, tableRow.ProductionOrderDocEntryTrans);
					SetValueInt(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.
						ProductionOrderDocNumTransColumn, tableRow.ProductionOrderDocNumTrans);
					SetValueString(rowIndex, BxPPSDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ProductCodeTransColumn,
						tableRow.ProductCodeTrans);
					// Each item code maps to its rows in sorted grid order. Because the key comes
					// from the row, several rows with the same item share one list.
					List<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow> rowsByItemCode;
					if (!(DataRowsByItemCode.TryGetValue(tableRow.ItemCodeTrans, out rowsByItemCode)))
					{
						rowsByItemCode = new List<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow>();
						DataRowsByItemCode.Add(tableRow.ItemCodeTrans, rowsByItemCode);
					}
					rowsByItemCode.Add(tableRow);
					++rowIndex;
				}
				App.IncrementProgressBar();
				AutoResizeColumnsAndSetRowHeadersWidth();
				AsGrid.CollapseLevel = 1;
				AsGridRows.CollapseAll();
			}
			finally
			{
				// Runs even when filling fails, so the form is never left frozen and the progress
				// bar never left open.
				ContainerForm.UnFreeze();
				App.StopProgressBar();
			}
		}
		///-------------------------------------------------------------------
		/// <summary>	Compara filas de la tabla PDCManagingRejectedBatchPDCTransactions. </summary>
		///-------------------------------------------------------------------
		public class ListComparerByItemCodeAndDateAndTime : IComparer<BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow>
		{
			private bool myGroupedByBatches;
			private bool myGroupedByWorkCenters;
			private bool myGroupedByEmployees;
			private bool myOrderByTimeDesc;
			///-------------------------------------------------------------------
			/// <summary>	Construye una función comparadora. </summary>
			///-------------------------------------------------------------------
			///
			/// <param name="groupedByBatches">				Indica si las filas deben agruparse por lote. </param>
			/// <param name="groupedByWorkCenters">			Indica si las filas deben agruparse por centro de trabajo. </param>
			/// <param name="groupedByEmployees">			Indica si las filas deben agruparse por empleado. </param>
			/// <param name="orderByTimeDesc">				Indica si las filas deben ordenarse descendentemente por hora. </param>
			///-------------------------------------------------------------------
			public ListComparerByItemCodeAndDateAndTime(bool groupedByBatches, bool groupedByWorkCenters,
				bool groupedByEmployees, bool orderByTimeDesc)
			{
				myGroupedByBatches = groupedByBatches;
				myGroupedByWorkCenters = groupedByWorkCenters;
				myGroupedByEmployees = groupedByEmployees;
				myOrderByTimeDesc = orderByTimeDesc;
			}

			public int Compare(BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow x, BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow y)
			{
				// Item code always comes first, ignoring case. The later keys only apply to rows
				// of the same item and are each switched on by the grouping flags.
				int result = string.Compare(x.ItemCodeTrans, y.ItemCodeTrans, true);
				// The result is compared by sign, so any negative or positive value from
				// string.Compare is handled.
				if (result < 0) return -1;
				else if (result > 0) return 1;
				else
				{
					if (myGroupedByBatches)
					{
						result = string.Compare(x.BatchNumberTrans, y.BatchNumberTrans, true);
						if (result < 0) return -1;
						if (result > 0) return 1;
					}
					if (myGroupedByWorkCenters)
					{
						result = string.Compare(x.WorkCenterCodeTrans, y.WorkCenterCodeTrans, true);
						if (result < 0) return -1;
						if (result > 0) return 1;
					}
					if (myGroupedByEmployees)
					{
						if (x.EmployeeIDTrans < y.EmployeeIDTrans) return -1;
						if (x.EmployeeIDTrans > y.EmployeeIDTrans) return 1;
					}
					// Date and time are compared to the minute only. Rows in the same minute
					// compare equal, and List.Sort is not stable, so their order may vary between
					// fills.
					if (myOrderByTimeDesc)
					{
						if (x.DateTrans > y.DateTrans) return -1;
						if (x.DateTrans < y.DateTrans) return 1;
						if (x.TimeTrans.Hour > y.TimeTrans.Hour) return -1;
						if (x.TimeTrans.Hour < y.TimeTrans.Hour) return 1;
						if (x.TimeTrans.Minute > y.TimeTrans.Minute) return -1;
						if (x.TimeTrans.Minute < y.TimeTrans.Minute) return 1;
					}
					else
					{
						if (x.DateTrans < y.DateTrans) return -1;
						if (x.DateTrans > y.DateTrans) return 1;
						if (x.TimeTrans.Hour < y.TimeTrans.Hour) return -1;
						if (x.TimeTrans.Hour > y.TimeTrans.Hour) return 1;
						if (x.TimeTrans.Minute < y.TimeTrans.Minute) return -1;
						if (x.TimeTrans.Minute > y.TimeTrans.Minute) return 1;
					}
					return 0;
				}
			}
		}
	}
}
