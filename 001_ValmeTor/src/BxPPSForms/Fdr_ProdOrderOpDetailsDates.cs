/*
 * Shows the scheduling dates and times of one production order operation as read-only fields on a
 * folder pane. InitializeComponent lays out two half-width boxes: the first holds the actual,
 * preferred, earliest and latest begin values, and the second holds the actual, preferred and
 * earliest end values. Each field is bound to its column of the shared ProductionOrderOperation
 * table. LoadData then copies the values of a data object row into those fields, so it must run
 * after InitializeComponent has created them.
 */
using System.Windows.Forms;
using BxLib;
using BxPPSDataSets.DataObjects;
using BxPPSBOImplementations.ERPWrapper;
using BxPPSDataSets;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Fdr_ProdOrderOpDetailsDates : BxPPSFolderPane
	{
		/// <summary>
		/// The cast throws InvalidCastException if the pane is hosted by any other form type.
		/// </summary>
		public new Frm_ProdOrderOperationDetails ContainerForm
		{
			get { return (Frm_ProdOrderOperationDetails)base.ContainerForm; }
		}

		/// <summary>
		/// Folders properties
		/// </summary>
		public const string FOLDER_ID = "BXFDROPDAT";

		protected BxLabeledItem myBeginDate;
		protected BxLabeledItem myBeginTime;
		protected BxLabeledItem myPreferredBeginDate;
		protected BxLabeledItem myPreferredBeginTime;
		protected BxLabeledItem myEarliestBeginDate;
		protected BxLabeledItem myEarliestBeginTime;
		protected BxLabeledItem myLatestBeginDate;
		protected BxLabeledItem myLatestBeginTime;
		protected BxLabeledItem myEndDate;
		protected BxLabeledItem myEndTime;
		protected BxLabeledItem myPreferredEndDate;
		protected BxLabeledItem myPreferredEndTime;
		protected BxLabeledItem myEarliestEndDate;
		protected BxLabeledItem myEarliestEndTime;
				
		public Fdr_ProdOrderOpDetailsDates(BxApplication app, BxTabStrip parent)
			: base(app, parent, BxPPSLocalization.L.Dates, FOLDER_ID, 2)
		{
		}

		public override void InitializeComponent()
		{
			BxItemBox box = new BxItemBox(base.App, this, false, false, 0.5, new BxLayoutConditions(1, true, 5));
			myBeginDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.BeginDateColumn);
			myBeginTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.BeginTimeColumn);
			myPreferredBeginDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.PreferredBeginDateColumn);
			myPreferredBeginTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.PreferredBeginTimeColumn);
			myEarliestBeginDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.EarliestBeginDateColumn);
			myEarliestBeginTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.EarliestBeginTimeColumn);
			myLatestBeginDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.LatestBeginDateColumn);
			myLatestBeginTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.LatestBeginTimeColumn);

			box = new BxItemBox(base.App, this, false, false, 0.5, new BxLayoutConditions(1, false, 5, true));
			myEndDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.EndDateColumn);
			myEndTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.EndTimeColumn);
			myPreferredEndDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.PreferredEndDateColumn);
			myPreferredEndTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.PreferredEndTimeColumn);
			myEarliestEndDate = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.EarliestEndDateColumn);
			myEarliestEndTime = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.EarliestEndTimeColumn);
						
			//Set not editable
			myBeginDate.Enable = false;
			myBeginTime.Enable = false;
			myPreferredBeginDate.Enable = false;
			myPreferredBeginTime.Enable = false;
			myEarliestBeginDate.Enable = false;
			myEarliestBeginTime.Enable = false;
			myLatestBeginDate.Enable = false;
			myLatestBeginTime.Enable = false;
			myEndDate.Enable = false;
			myEndTime.Enable = false;
			myPreferredEndDate.Enable = false;
			myPreferredEndTime.Enable = false;
			myEarliestEndDate.Enable = false;
			myEarliestEndTime.Enable = false;
			
			base.InitializeComponent();
		}

		/// <summary>
		/// Each field is null until InitializeComponent has run, so calling this earlier throws
		/// NullReferenceException. Dates go through ValueAsDateTime and times through ValueAsTime.
		/// </summary>
		public void LoadData(BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp)
		{
			myBeginDate.ValueAsDateTime = prodOrderOp.BeginDate;
			myBeginTime.ValueAsTime = prodOrderOp.BeginTime;
			myPreferredBeginDate.ValueAsDateTime = prodOrderOp.PreferredBeginDate;
			myPreferredBeginTime.ValueAsTime =  prodOrderOp.PreferredBeginTime;
			myEarliestBeginDate.ValueAsDateTime =  prodOrderOp.EarliestBeginDate;
			myEarliestBeginTime.ValueAsTime = prodOrderOp.EarliestBeginTime;
			myLatestBeginDate.ValueAsDateTime = prodOrderOp.LatestBeginDate;
			myLatestBeginTime.ValueAsTime = prodOrderOp.LatestBeginTime;
			myEndDate.ValueAsDateTime = prodOrderOp.EndDate;
			myEndTime.ValueAsTime = prodOrderOp.EndTime;
			myPreferredEndDate.ValueAsDateTime = prodOrderOp.PreferredEndDate;
			myPreferredEndTime.ValueAsTime = prodOrderOp.PreferredEndTime;
			myEarliestEndDate.ValueAsDateTime = prodOrderOp.EarliestEndDate;
			myEarliestEndTime.ValueAsTime = prodOrderOp.EarliestEndTime;
		}
	}
}
