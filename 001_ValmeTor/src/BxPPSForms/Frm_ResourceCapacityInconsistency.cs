/*
 * Shows resource capacity segments that a validation check flags within a date range, and offers
 * two repairs. Refresh calls RefreshData, which runs the check, keeps the result in mySegments and
 * copies each row into a read-only grid. Repair passes that stored result to FixResources once for
 * each of four resource types, so it acts on what was last shown rather than on a new query, and
 * then refreshes. Chain Fix ignores mySegments: after a confirmation it re-chains the segments of
 * every resource code of every defined resource type and reports a total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using BxLib;
using BxPPSDataSets;
using BxLibCore;
using BxPPSLocalization;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_ResourceCapacityInconsistency : BxLib.BxFormUI
	{
		public const string FORM_TYPE_CODE = "BXPCAPIN";

		public const string UID_Label = "Lab1";
		public const string UID_Grid = "CapGrd";
		/// <summary>
		/// UID of a grid column that has no data-table column behind it; RefreshData fills it from
		/// each row's AmountFixedTrans, next to the stored Amount.
		/// </summary>
		public const string UID_ColFixedAmount = "FxAmnt";
		public const string UID_Refresh = "BTRefresh";
		public const string UID_Repair = "BTRepair";
		public const string UID_AmountCheck = "AmChk";
		public const string UID_ChainFix = "ChnFx";

		protected BxPPSGridDA myGrid;
		protected BxLib.BxLabeledItem myDateFromItem;
		protected BxLib.BxLabeledItem myDateToItem;
		protected BxLib.BxLabeledItem myAmountCheckItem;

		/// <summary>
		/// Result of the last RefreshData; it stays null until the first refresh, and Repair does
		/// nothing while it is null or empty.
		/// </summary>
		private BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable mySegments;

		public new ValmeTor App
		{
			get { return (ValmeTor) base.App; }
		}

		public Frm_ResourceCapacityInconsistency(BxLib.BxApplication app) : base(app, BxFormBorderStyle.FixedSizable, FORM_TYPE_CODE, BxPPSLocalization.L.ResourceCapacityInconsistency, 600, 400, 2, null, null)
		{
		}

		/// <summary>
		/// Builds the filter fields (date range defaulting from today to 31 December of the current
		/// year, plus an amount-check box that is enabled only when multi-dimension allocation is
		/// configured) and a grid whose columns are all non-editable. The resource-type column is
		/// hidden without multi-dimension allocation.
		/// </summary>
		public override void InitializeComponent()
		{
			this.SupportedModes = 1;

			BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));

			myDateFromItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.DateFromColumn);
			myDateToItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.DateToColumn);
			myAmountCheckItem = box.AddLabeledCheckbox(BxPPSLocalization.L.CheckForAmounts, UID_AmountCheck, UID_AmountCheck);

			myDateFromItem.DataEntryItem.AffectsFormMode = false;
			myDateToItem.DataEntryItem.AffectsFormMode = false;
			myAmountCheckItem.DataEntryItem.AffectsFormMode = false;

			myDateFromItem.ValueAsDateTime = System.DateTime.Today;
			myDateToItem.ValueAsDateTime = new DateTime(System.DateTime.Today.Year, 12, 31);
			myAmountCheckItem.ValueAsBool = false;

			myAmountCheckItem.Enable = App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation;

			BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable table = BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment;

			myGrid = new BxPPSGridDA(App, this, new BxLayoutConditions(2, true, 1, false), UID_Grid, 16, false, null);

			BxGridColumn typColumn = myGrid.AddColumnForDataColumn(table.ResourceTypeColumn, BoLinkedObject.lf_None);
			typColumn.Editable = false;
			typColumn.ComboDisplayDescription = true;
			if (!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
				typColumn.Visible = false;

			if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
			{
				myGrid.AddColumnForDataColumnResourceCode(table.WorkCenterCodeColumn, typColumn, BxPPSLocalization.L.ResourceCode).Editable = false;
				myGrid.AddColumnForDataColumn(table.WorkCenterNameTransColumn, BoLinkedObject.lf_None, BxPPSLocalization.L.ResourceName).Editable = false;
			}
			else
			{
				myGrid.AddColumnForDataColumnResourceCode(table.WorkCenterCodeColumn, typColumn).Editable = false;
				myGrid.AddColumnForDataColumn(table.WorkCenterNameTransColumn, BoLinkedObject.lf_None).Editable = false;
			}

			myGrid.AddColumnForDataColumn(table.AmountColumn, BoLinkedObject.lf_None).Editable = false;
			myGrid.AddColumn(BxPPSLocalization.L.RealAmount, UID_ColFixedAmount, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None).Editable = false;
			myGrid.AddColumnForDataColumn(table.DateFromColumn, BoLinkedObject.lf_None).Editable = false;
			myGrid.AddColumnForDataColumn(table.TimeFromColumn, BoLinkedObject.lf_None).Editable = false;
			myGrid.AddColumnForDataColumn(table.DateToColumn, BoLinkedObject.lf_None).Editable = false;
			myGrid.AddColumnForDataColumn(table.TimeToColumn, BoLinkedObject.lf_None).Editable = false;
			myGrid.AddColumnForDataColumn(table.CodeColumn, BoLinkedObject.lf_None).Editable = false;

			AddButton(BxPPSLocalization.L.Refresh, UID_Refresh);
			AddButton(BxPPSLocalization.L.Repair, UID_Repair);
			AddButton(BxPPSLocalization.L.ChainFix, UID_ChainFix);
			AddCancelButton();

			base.InitializeComponent();
		}

		protected override void AfterLoadCompleted()
		{
            base.AfterLoadCompleted();
            // Runs after the base load completes, so the form opens in Update mode.
            FormMode = BxFormMode.Update;
        }

		/// <summary>
		/// Freezes the form while it queries and fills the grid; the finally block unfreezes it
		/// even if the query or a cell write throws.
		/// </summary>
		protected virtual void RefreshData()
		{
			try
			{
				this.Freeze();

				mySegments = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceCapacitySegmentsAmountValidationCheck(App.DBConnectionParams, myDateFromItem.ValueAsDateTime, myDateToItem.ValueAsDateTime, myAmountCheckItem.ValueAsBool);

				// The grid gets exactly one row per segment; i walks these rows in the order the
				// segments are enumerated.
				myGrid.InitRows(mySegments.Count);
				SBODataTableDA data = myGrid.GetDataTableData();
				int i = 0;

				foreach (BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentRow row in mySegments)
				{
					data.SetValueInt(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.ResourceTypeColumn, BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(row.ResourceType));
					data.SetValueString(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.WorkCenterCodeColumn, row.ResourceCodeTrans);

					// Looks up each resource separately to show its name; if no resource is found,
					// the name cell is left unset.
					BxPPSDataSets.BxPPSDataSet.IResourceRow resource = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceGetByCode(App.DBConnectionParams, row.ResourceCodeTrans, row.ResourceType);

					if (resource != null)
						data.SetValueString(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.WorkCenterNameTransColumn, resource.Name);

					data.SetValueDecimal(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.AmountColumn, row.Amount);
					data.SetValueDecimal(i, UID_ColFixedAmount, row.AmountFixedTrans);
					data.SetValueDate(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.DateFromColumn, row.DateFrom);
					data.SetValueTime(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.TimeFromColumn, row.TimeFrom);
					data.SetValueDate(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.DateToColumn, row.DateTo);
					data.SetValueTime(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.TimeToColumn, row.TimeTo);
					data.SetValueString(i, BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacitySegment.CodeColumn, row.Code);

					i++;
				}

				myGrid.SetDataTableData(data);
				myGrid.AutoResizeColumnsAndSetRowHeadersWidth();

				// i still at 0 means the check returned no segments, so the cleared grid is
				// explained with a message.
				if (i == 0)
					App.ShowBlueText(BxPPSLocalization.L.NoDataFound);
			}
			finally
			{
				this.UnFreeze();
			}
		}

		/// <summary>
		/// Acts only in the after-action phase, and the base handler is always called at the end.
		/// </summary>
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (!eventData.BeforeAction)
			{
				// Repair needs a non-empty result from an earlier refresh; otherwise none of the
				// branches below match it.
				if ((eventData.ItemUID == UID_Repair) && (mySegments != null) && (mySegments.Count > 0))
				{
					try
					{
						App.StartProgressBar(BxPPSLocalization.L.RepairingCapacityInconsistencies, 1);

						// Each call loads and commits its own manager before the next type starts.
						FixResources(BxPPSDataSet.VVOperationResourceTypeEnum.Operator);
						FixResources(BxPPSDataSet.VVOperationResourceTypeEnum.Machine);
						FixResources(BxPPSDataSet.VVOperationResourceTypeEnum.Tool);
						FixResources(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
					}
					finally
					{
						App.StopProgressBar();
					}

					// Re-runs the check so that the grid and mySegments reflect the repaired
					// state; the success text is reached only if no call threw.
					RefreshData();

					App.ShowGreenText(BxPPSLocalization.L.CapacitiesSuccessfullyRepaired);
				}
				else if (eventData.ItemUID == UID_Refresh)
				{
					RefreshData();
				}
				else if (eventData.ItemUID == UID_ChainFix)
				{
					ChainFix();
				}
			}

			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		/// <summary>
		/// Runs only when the message box returns 1, the first button (Yes).
		/// </summary>
		private void ChainFix()
		{
			if (App.MessageBox(BxPPSLocalization.L.PDCUndoMessageBoxWarning,
				2, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, null) == 1)
			{
				int countingFixedChains = 0;

				// Every enum value except Undefined is processed, each with its own progress bar
				// sized to its code count and stopped in finally.
				foreach (BxPPSDataSet.VVOperationResourceTypeEnum resourceType in Enum.GetValues(typeof(BxPPSDataSet.VVOperationResourceTypeEnum)))
				{
					if (resourceType != BxPPSDataSet.VVOperationResourceTypeEnum.Undefined)
					{
						List<string> codes = App.BLLModulesManager.GetMasterDataBLLModule().ResourceCodesQueryForResourceFeatures(App.DBConnectionParams, resourceType, null, false);

						App.StartProgressBar("", codes.Count);

						try
						{
							foreach (string code in codes)
							{
								App.ProgressBarSetText(BxPPSLocalization.L.FixingChainForFormat(BxPPSLocalization.L.ResourceManager.GetString(resourceType.ToString()), code));
								// Adds up the counts returned by each re-chain call; the sum is
								// shown at the end.
								countingFixedChains += App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceCapacitySegmentReChain(App.DBConnectionParams, resourceType, code);
							}
						}
						finally
						{
							App.StopProgressBar();
						}
					}
				}

				App.MessageBox(BxPPSLocalization.L.ChainFixResultFormat(countingFixedChains));
			}
		}

		/// <summary>
		/// Repairs the stored segments of one resource type by adding each segment's
		/// AmountFixedTrans to the free capacity of the matching loaded segment, then commits.
		/// </summary>
		private void FixResources(BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
		{
			System.DateTime from = BxCoreUtility.NULL_Date;
			System.DateTime to = BxCoreUtility.NULL_Date;
			List<BxPPSResourceIdentifier> resourcePIs = new List<BxPPSResourceIdentifier>();
			List<string> resources = new List<string>();

			foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in mySegments)
			{
				if (row.ResourceType == resourceType)
				{
					// NULL_Date marks "not set yet", so from becomes the earliest DateFrom and to
					// the latest DateTo. For example, rows spanning days 3–10 and 5–20 give from =
					// day 3 and to = day 20.
					if ((from == BxCoreUtility.NULL_Date) || (from > row.DateFrom))
						from = row.DateFrom;

					if ((to == BxCoreUtility.NULL_Date) || (to < row.DateTo))
						to = row.DateTo;

					string code = row.ResourceCodeTrans;

					// Records each resource code once, so the identifier list holds no duplicates.
					if (!resources.Contains(code))
					{
						resources.Add(code);

						resourcePIs.Add(new BxPPSResourceIdentifier(resourceType, code));
					}
				}
			}

			// If no row has this type, nothing is loaded or committed.
			if (resourcePIs.Count > 0)
			{
				// Work centers use the plain segment manager; the other types use the amount-aware
				// manager built with the resource type.
				if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
				{
					BusinessServiceFramework.MRP.ResourceCapacitySegmentManager manager = new BusinessServiceFramework.MRP.ResourceCapacitySegmentManager(App.DIApplication as BxPPSIDICore, false);
					
					manager.LoadResourceCapacitySegments(resourcePIs, from, to);

					// Iterates over all of mySegments. For each row it fetches the manager's
					// segments for that row's resource over the row's own date span and changes
					// only the one whose Code matches.
					foreach (BxPPSDataSet.ResourceCapacitySegmentRow segment in mySegments)
					{
						List<BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerBase.CapacitySegment> segments = manager.GetResourceSegmentsForDays(new List<BxPPSResourceIdentifier>(new BxPPSResourceIdentifier[] {
							new BxPPSResourceIdentifier(segment.ResourceType, segment.ResourceCodeTrans)}), segment.DateFrom, segment.DateTo);

						foreach (BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerBase.CapacitySegment capSegment in segments)
						{
							if (capSegment.Code == segment.Code)
							{
								manager.AddToFreeCapacitySegment(capSegment, segment.AmountFixedTrans);
							}
						}
					}

					// Writes the changes accumulated by AddToFreeCapacitySegment.
					manager.CommitChangesIntoDatabase();
				}
				else
				{
					BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerWithAmount manager = new BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerWithAmount(App.DIApplication as BxPPSIDICore, false, resourceType);

					manager.LoadResourceCapacitySegments(resourcePIs, from, to);

					foreach (BxPPSDataSet.ResourceCapacitySegmentRow segment in mySegments)
					{
						List<BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerBase.CapacitySegment> segments = manager.GetResourceSegmentsForDays(new List<BxPPSResourceIdentifier>(new BxPPSResourceIdentifier[] {
							new BxPPSResourceIdentifier(segment.ResourceType, segment.ResourceCodeTrans)}), segment.DateFrom, segment.DateTo);

						foreach (BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerBase.CapacitySegment capSegment in segments)
						{
							if (capSegment.Code == segment.Code)
							{
								manager.AddToFreeCapacitySegment(capSegment, segment.AmountFixedTrans);
							}
						}
					}

					manager.CommitChangesIntoDatabase();
				}
			}
		}
	}
}
