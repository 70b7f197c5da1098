/*
 * Shows which production orders and resource allocations conflicted with a reallocation that could
 * not be saved. The constructor disables the parent form for this form and fills both grids from
 * the tables passed in. FillGrids relies on the grids that InitializeComponent creates, so they
 * must exist before the constructor body runs. InitializeComponent builds an error label, two
 * read-only grids and an OK button. ItemEvent_MatrixLinkPressed catches link clicks in the
 * allocation grid and opens the form that matches the clicked column.
 */
using System;
using System.Windows.Forms;
using BxLib;
using BxPPSDataSets.DataObjects;
using BxPPSBOImplementations.ERPWrapper;
using BxPPSDataSets;
using BxLibCore;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_ShiftReallocatorReport : BxPPSFormDA
	{
		public new const string FORM_TYPE_CODE = "BXPReal";

		public const string UID_ErrorMessage = "BxPErM";
		public const string UID_ConflProdOrds = "BxPCPO";
		public const string UID_CProdOrdersGrid = "BxPCPOG";

		public const string UID_CUnavsGrid = "BxPCUG";
		public const string UID_ConflUnavs = "BxPCUNA";

		public new ValmeTor App
		{
			get { return (ValmeTor)base.App; }
		}

		protected BxGridDA myCProdOrders;
		protected BxGridDA myCUnavs;

		/// <summary>
		/// Both tables are only read. A null parent skips the disabling step.
		/// </summary>
		public Frm_ShiftReallocatorReport(BxApplication app, BxPPSDataSet.ProductionOrdersDataTable prodOrders, BxPPSDataSet.ResourceAllocationDataTable unavs, BxPPSFormDA parent)
			: base(app, FORM_TYPE_CODE, BxPPSLocalization.L.ReallocatorReport, 800, 600, Form_DpiScaling.Both)
		{
			if (parent != null) parent.DisableForServerForm(this);
			FillGrids(prodOrders, unavs);
		}

		public override void InitializeComponent()
		{
			BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
			box.AddLabel(BxPPSLocalization.L.TheRequestedModificationsCouldNotBeSavedBecauseOfTheFollowingConflicts, UID_ErrorMessage);

			box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
			box.AddLabel(BxPPSLocalization.L.ConflictingProdOrders, UID_ConflProdOrds);
			this.myCProdOrders = new BxGridDA(App, this, new BxLayoutConditions(2, true, 1, false), UID_CProdOrdersGrid, 14);
			myCProdOrders.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
			BxPPSDataSet.ProductionOrdersDataTable productionOrders_table = BxPPSDataSet.Me.ProductionOrders;
			myCProdOrders.AddColumnForDataColumn(productionOrders_table.AbsoluteEntrySBOColumn, SAPbouiCOM.BoLinkedObject.lf_ProductionOrder).Editable = false;
			myCProdOrders.AddColumnForDataColumn(productionOrders_table.DocumentNumberSBOColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCProdOrders.AddColumnForDataColumn(productionOrders_table.BeginDateColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCProdOrders.AddColumnForDataColumn(productionOrders_table.BeginTimeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCProdOrders.AddColumnForDataColumn(productionOrders_table.DueDateSBOColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCProdOrders.AddColumnForDataColumn(productionOrders_table.DueTimeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;

			box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
			box.AddLabel(BxPPSLocalization.L.ConflictingUnavs, UID_ConflUnavs);
			this.myCUnavs = new BxGridDA(App, this, new BxLayoutConditions(2, true, 1, false), UID_CUnavsGrid, 14);
			var unavs_table = BxPPSDataSet.Me.ResourceAllocation;
			myCUnavs.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
			myCUnavs.AddColumnForDataColumn(unavs_table.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
			myCUnavs.AddColumnForDataColumn(unavs_table.WorkCenterCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
			myCUnavs.AddColumnForDataColumn(unavs_table.DateFromColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCUnavs.AddColumnForDataColumn(unavs_table.TimeFromColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCUnavs.AddColumnForDataColumn(unavs_table.DateToColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCUnavs.AddColumnForDataColumn(unavs_table.TimeToColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
			myCUnavs.AddColumnForDataColumn(unavs_table.ReasonCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;

			base.AddOKButton();
			
			base.InitializeComponent();
		}

		/// <summary>
		/// The three checks are independent. Each one needs the before-action phase, the allocation
		/// grid and a column whose normalized name matches. Setting bubbleEvent.Value to false
		/// stops the default link behaviour after the matching form has been opened.
		/// </summary>
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction && eventData.ItemUID == UID_CUnavsGrid &&
				eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.CodeColumn))
			{
				string code = myCUnavs.GetValueString(BxPPSDataSet.Me.ResourceAllocation.CodeColumn, eventData.Row);
				// Opens the unavailability form for the clicked code with a null parent.
				App.ServiceManager.UIFactory.NewFrm_WorkCenterUnavailable(null, code);
				bubbleEvent.Value = false;
			}
			if (eventData.BeforeAction && eventData.ItemUID == UID_CUnavsGrid &&
				eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn))
			{
				string code = myCUnavs.GetValueString(BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn, eventData.Row);
				App.ServiceManager.UIFactory.NewFrm_WorkCenter(code);
				bubbleEvent.Value = false;
			}
			if (eventData.BeforeAction && eventData.ItemUID == UID_CUnavsGrid &&
				eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ReasonCodeColumn))
			{
				string code = myCUnavs.GetValueString(BxPPSDataSet.Me.ResourceAllocation.ReasonCodeColumn, eventData.Row);
				App.ServiceManager.UIFactory.NewFrm_Reasons();
				bubbleEvent.Value = false;
			}

			// The base handler runs only when bubbleEvent.Value is already false, that is, when
			// one of the branches above handled the click or the event arrived with it cleared.
			if (!bubbleEvent.Value) base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
		}
		 
		/// <summary>
		/// Freezes the form while it sizes each grid to its source table's row count and writes the
		/// rows into the grid's data table. A manual counter i supplies the row index because
		/// foreach gives none. For example, three production orders fill grid rows 0, 1 and 2.
		/// </summary>
		protected void FillGrids(BxPPSDataSet.ProductionOrdersDataTable prodOrders, BxPPSDataSet.ResourceAllocationDataTable unavs)
		{
			base.Freeze();
			try
			{
				myCProdOrders.InitRows(prodOrders.Count);
				SBODataTableDA dt = myCProdOrders.GetDataTableData();
				int i = 0;
				foreach (BxPPSDataSet.ProductionOrdersRow prodOrder in prodOrders.Rows)
				{
					dt.SetValueInt(i, prodOrders.AbsoluteEntrySBOColumn, prodOrder.AbsoluteEntrySBO);
					dt.SetValueInt(i, prodOrders.DocumentNumberSBOColumn, prodOrder.DocumentNumberSBO);
					dt.SetValueDate(i, prodOrders.BeginDateColumn, prodOrder.BeginDate);
					dt.SetValueTime(i, prodOrders.BeginTimeColumn, prodOrder.BeginTime);
					dt.SetValueDate(i, prodOrders.DueDateSBOColumn, prodOrder.DueDateSBO);
					dt.SetValueTime(i, prodOrders.DueTimeColumn, prodOrder.DueTime);
					i++;
				}
				// Values written to dt reach the grid only when the table is set back here, and
				// columns are resized after that.
				myCProdOrders.SetDataTableData(dt);
				myCProdOrders.AutoResizeColumnsAndSetRowHeadersWidth();

				myCUnavs.InitRows(unavs.Count);
				dt = myCUnavs.GetDataTableData();
				i = 0;
				foreach (BxPPSDataSet.ResourceAllocationRow unava in unavs.Rows)
				{
					dt.SetValueString(i, unavs.CodeColumn, unava.Code);
					dt.SetValueString(i, unavs.WorkCenterCodeColumn, unava.WorkCenterCode);
					dt.SetValueDate(i, unavs.DateFromColumn, unava.DateFrom);
					dt.SetValueTime(i, unavs.TimeFromColumn, unava.TimeFrom);
					dt.SetValueDate(i, unavs.DateToColumn, unava.DateTo);
					dt.SetValueTime(i, unavs.TimeToColumn, unava.TimeTo);
					dt.SetValueString(i, unavs.ReasonCodeColumn, unava.ReasonCode);
					i++;
				}
				myCUnavs.SetDataTableData(dt);
				myCUnavs.AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally
			{
				// Unfreezing in finally keeps the form from staying frozen if any SetValue call
				// throws.
				base.UnFreeze();
			}
		}
	}
}
