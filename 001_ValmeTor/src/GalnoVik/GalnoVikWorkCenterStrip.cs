/*
 * Shows the work center rows of a Gantt chart and runs its right-click menu. Records come from
 * ParentGantt.Data, either in key order or in order of first allocated date. Each row's height
 * depends on whether it is visible, whether it is expanded, and its unlimited row count. Clicking
 * a drawn triangle toggles a row's expansion, copies that state into the layout state's expanded
 * list, and updates the scroll bar. A right mouse press stores the click point; the menu handlers
 * later use it to find the row and the shift under the cursor, then pass codes, operation IDs or
 * dates to ParentGantt. The move commands need an earlier Mark allocation.
 */
#region usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BxLibCore;
using BxPPSLocalization;
using SAPbouiCOM;

#endregion

namespace GalnoVik
{
	/// <summary>
	/// Implements resource strip to display work center resources.
	/// </summary>
	public class GalnoVikWorkCenterStrip : GalnoVikResourceStrip
	{
		protected override string Caption { get { return L.WorkCenters; } }
		public override GalnoVikStripType StripType { get { return GalnoVikStripType.WorkCenter; } }
		/// <summary>
		/// Counts every work center record, including hidden ones, so loops over this count also
		/// reach rows whose height is zero.
		/// </summary>
		public override int ResourceRecordCount { get { return ParentGantt.Data.WorkCenterRecords.Count; } }
		public override GalnoVikResourceType ResourceType { get { return GalnoVikResourceType.WorkCenter; } }

		/// <summary>
		/// Menu built in InitializeComponent and set as this control's ContextMenuStrip; it is
		/// created with the components container, which Dispose releases.
		/// </summary>
		private ContextMenuStrip ResourceStripContextMenu;
		private ToolStripMenuItem ExpandAllResourcesToolStripMenuItem;
		private ToolStripMenuItem CollapseAllResourcesToolStripMenuItem;
		private ToolStripMenuItem ZoomToFitToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem AlignAllocationsToolStripMenuItem;
		private ToolStripMenuItem ReallocateAllocationsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem OpenBoMToolStripMenuItem;
		private ToolStripMenuItem OpenProductionOrderAndOperationToolStripMenuItem;
		private ToolStripMenuItem OpenProcurementOrdersToolStripMenuItem;
		private ToolStripMenuItem OpenProcurementGraphToolStripMenuItem;
		private ToolStripMenuItem AlignAllAllocationsToolStripMenuItem;
		private ToolStripMenuItem PushOneDayBeforeToolStripMenuItem;
		private ToolStripMenuItem PushOneDayAfterToolStripMenuItem;
		private ToolStripMenuItem SwapAllocationWithPrevToolStripMenuItem;
		private ToolStripMenuItem SwapAllocationWithNextToolStripMenuItem;
		private ToolStripMenuItem MarkAllocationToolStripMenuItem;
		private ToolStripMenuItem MoveAllocationBeforeToolStripMenuItem;
		private ToolStripMenuItem MoveAllocationAfterToolStripMenuItem;

		private IContainer components = null;

		/// <summary>
		/// InitializeComponent must run first because it creates the items; only these three texts
		/// are replaced with localized strings, and the other items keep their designer text.
		/// </summary>
		public GalnoVikWorkCenterStrip()
		{
			InitializeComponent();
			CollapseAllResourcesToolStripMenuItem.Text = L.CollapseAll;
			ExpandAllResourcesToolStripMenuItem.Text = L.ExpandAll;
			ZoomToFitToolStripMenuItem.Text = L.ZoomToFit;
		}

		public override GalnoVikIResourceRecord GetResourceRecordByKey(string key)
		{
			return ParentGantt.Data.WorkCenterRecords[key];
		}

		/// <summary>
		/// Uses the key-ordered Values when sorting is alphabetical or the date-ordered list has
		/// not been built (null); otherwise it indexes the date-ordered list.
		/// </summary>
		public override GalnoVikIResourceRecord GetResourceRecordByIndex(int index)
		{
			if (ParentGantt.Options.ResourceSortMode == GalnoVikOptions.ResourceSortModes.Alphabetically || ParentGantt.Data.WorkCenterRecordsOrderedByFirstAllocatedDate == null)
				return ParentGantt.Data.WorkCenterRecords.Values[index];
			else
				return ParentGantt.Data.WorkCenterRecordsOrderedByFirstAllocatedDate[index];
		}

		/// <summary>
		/// Registers the triangle's hit area as an ExpandOrCollapse action whose Parameter is the
		/// record Code, which OnActionRectangleClicked reads back; the record must be a
		/// GalnoVikWorkCenterRecord.
		/// </summary>
		protected override void DrawExpandOrCollapseIcon(Graphics graphics, GalnoVikIResourceRecord record, int top)
		{
			myActionRectangles.Add(
				new GalnoVikActionRectangle(
					DrawCollapseBar(graphics, 20, top, ((GalnoVikWorkCenterRecord)record).IsExpanded),
					GalnoVikAction.ExpandOrCollapse, "", record.Code, null)
			);
		}

		/// <summary>
		/// Heights in pixels: hidden gives 0, collapsed gives 40, expanded limited gives 160, and
		/// expanded unlimited gives 40 per row plus 20 with a floor of 40. For example, 3 rows give
		/// 140, and 0 rows give max(40, 20) = 40.
		/// </summary>
		public override int GetResourceHeight(GalnoVikIResourceRecord record)
		{
			if (!ParentGantt.Data.IsResourceVisible(ResourceType, record.Code))
				return 0;

			var workCenter = (GalnoVikWorkCenterRecord)record;
			if (workCenter.IsUnlimited)
				return workCenter.IsExpanded ? Math.Max(40, 40 * workCenter.UnlimitedRowCount + 20) : 40;
			else
				return workCenter.IsExpanded ? 160 : 40;
		}

		/// <summary>
		/// Draws a 16-by-8 triangle centred at left + HeaderWidth / 2. When expanded, the offset is
		/// 0: the base is at top+2 and the apex at top+10, so it points down. When collapsed, the
		/// offset is 8: the base is at top+10 and the apex at top+2, so it points up.
		/// </summary>
		protected Rectangle DrawCollapseBar(Graphics g, int left, int top, bool isExpanded)
		{
			int bw = 8;

			using (GraphicsPath p = new GraphicsPath())
			{
				int offset = isExpanded ? 0 : bw;

				p.AddLines(new PointF[]
							{
								new PointF(left + HeaderWidth / 2 - bw, top + 2 + offset),
								new PointF(left + HeaderWidth / 2 + bw, top + 2 + offset),
								new PointF(left + HeaderWidth / 2, top + 2 + bw - offset)
							});
				// Joins the apex back to the first point so the outline is a closed triangle
				// before it is filled and stroked.
				p.CloseFigure();

				g.FillPath(SystemBrushes.ControlDark, p);
				g.DrawPath(SystemPens.ControlDarkDark, p);
			}

			// The hit rectangle is the triangle's bounding box, 16 wide and 8 high, in both
			// directions.
			return new Rectangle(left + HeaderWidth / 2 - bw, top + 2, bw * 2, bw);
		}

		/// <summary>
		/// The base handling runs first; the record is then found by the code that
		/// DrawExpandOrCollapseIcon stored in Parameter.
		/// </summary>
		protected override void OnActionRectangleClicked(GalnoVikActionRectangle rect)
		{
			base.OnActionRectangleClicked(rect);

			if (rect.Action == GalnoVikAction.ExpandOrCollapse)
			{
				ParentGantt.Data.WorkCenterRecords[rect.Parameter.ToString()].IsExpanded = !ParentGantt.Data.WorkCenterRecords[rect.Parameter.ToString()].IsExpanded;
				RegisterExpandOrcollapse(rect.Parameter.ToString());
				// Row heights depend on IsExpanded, so the scroll range must be recomputed after
				// the toggle.
				RecalculateVerticalScrollBar();
			}
		}

		/// <summary>
		/// Keeps ExpandedResources matching IsExpanded. The Contains checks stop duplicate codes
		/// and skip removing a code that is absent. The record's own Code is what gets stored.
		/// </summary>
		protected void RegisterExpandOrcollapse(string workCenterCode)
		{
			if (ParentGantt.Data.WorkCenterRecords[workCenterCode].IsExpanded)
			{
				if (!ParentGantt.LayoutState.WorkCenterLayoutState.ExpandedResources.Contains(ParentGantt.Data.WorkCenterRecords[workCenterCode].Code))
					ParentGantt.LayoutState.WorkCenterLayoutState.ExpandedResources.Add(ParentGantt.Data.WorkCenterRecords[workCenterCode].Code);
			}
			else
			{
				if (ParentGantt.LayoutState.WorkCenterLayoutState.ExpandedResources.Contains(ParentGantt.Data.WorkCenterRecords[workCenterCode].Code))
					ParentGantt.LayoutState.WorkCenterLayoutState.ExpandedResources.Remove(ParentGantt.Data.WorkCenterRecords[workCenterCode].Code);
			}
		}

		#region ContextMenu

		private void ExpandAllResourcesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExpandOrCollapseAllResources(true);
		}

		private void CollapseAllResourcesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ExpandOrCollapseAllResources(false);
		}

		/// <summary>
		/// Walks every record by index, hidden ones too, and recalculates the scroll bar once after
		/// the loop rather than per record.
		/// </summary>
		private void ExpandOrCollapseAllResources(bool isExpanded)
		{
			for (int i = 0; i < ResourceRecordCount; i++)
			{
				var workCenter = ((GalnoVikWorkCenterRecord)GetResourceRecordByIndex(i));
				workCenter.IsExpanded = isExpanded;
				RegisterExpandOrcollapse(workCenter.Code);
			}
			RecalculateVerticalScrollBar();
		}

		/// <summary>
		/// Turns off the parent's resize handling while the height is set to GetMaximumHeight.
		/// DoEvents processes the resulting messages before the flag is turned back on.
		/// </summary>
		private void ZoomToFitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ParentGantt.IsHandleResizeEvent = false;
			Height = GetMaximumHeight();
			Invalidate(true);
			System.Windows.Forms.Application.DoEvents();
			ParentGantt.IsHandleResizeEvent = true;
		}

		/// <summary>
		/// Dragging is allowed only when the configuration's PreliminaryFeatures flag is set.
		/// </summary>
		protected override bool IsDraggingEnabled
		{
			get { return ParentGantt.Data.App.ServiceManager.ConfigService.PreliminaryFeatures; }
		}

		/// <summary>
		/// myResourcesToDraw maps codes to row top Y values; the result is the row whose top is
		/// closest at or above the click. For tops 0, 40 and 200 with a click at Y 75, the deltas
		/// are 75, 35 and -125, so the row at 40 wins. It returns null if no top lies at or above
		/// the click.
		/// </summary>
		private string DetectWorkCenter()
		{
			string returnWorkCenter = null;
			int min = int.MaxValue;

			foreach (var resourceRecord in myResourcesToDraw)
			{
				int delta = myLastRightClickLocation.Y - resourceRecord.Value;
				if (delta >= 0 && delta < min)
				{
					min = delta;
					returnWorkCenter = resourceRecord.Key;
				}
			}

			return returnWorkCenter;
		}

		/// <summary>
		/// Takes the first NothingResource action rectangle that contains the click, and reads its
		/// second ArrayParameter element as a shift; it returns null if there is no match or that
		/// element is not a shift.
		/// </summary>
		private GalnoVikShiftRecord DetectShiftRecord()
		{
			GalnoVikShiftRecord myShiftRecord = null;
			foreach (var action in myActionRectangles)
			{
				if (action.Rectangle.Contains(myLastRightClickLocation) &&
					action.Action == GalnoVikAction.NothingResource)
				{
					myShiftRecord = action.ArrayParameter[1] as GalnoVikShiftRecord;
					break;
				}
			}

			return myShiftRecord;
		}

		/// <summary>
		/// Copies the dictionary values and sorts them by BeginDateTime ascending; Array.Sort is
		/// unstable, so shifts with equal begin times may come in any order.
		/// </summary>
		private GalnoVikShiftRecord[] ConvertShiftsToArray(Dictionary<string, GalnoVikShiftRecord> shiftsDictionary)
		{
			var shiftsArray = new GalnoVikShiftRecord[shiftsDictionary.Count];
			int i = 0;
			foreach (var shift in shiftsDictionary)
			{
				shiftsArray[i] = shift.Value;
				i++;
			}

			Array.Sort(shiftsArray, (shift1, shift2) => (shift1.BeginDateTime.CompareTo(shift2.BeginDateTime)));
			return shiftsArray;
		}

		/// <summary>
		/// Scans the sorted shifts backward. For [A1, A2, Empty, B1, B2] with B2 clicked: B2
		/// matches by Code; B1 shares B's OperationID, so firstCurrentShiftRecord becomes B1; the
		/// empty shift is skipped; A2 starts the previous run and A1 extends it, so A1 is returned.
		/// The scan stops at the first shift after that run with a different OperationID. If the
		/// clicked Code is not found, both results are null.
		/// </summary>
		private GalnoVikShiftRecord GetPrevAllocationShiftRecord(string workCenter,
				GalnoVikShiftRecord currentShiftRecord, bool skipEmpty, out GalnoVikShiftRecord firstCurrentShiftRecord)
		{
			firstCurrentShiftRecord = null;
			GalnoVikShiftRecord prevKprmShiftRecord = null;
			GalnoVikShiftRecord[] allShiftsArray = ConvertShiftsToArray(GetResourceRecordByKey(workCenter).Shifts);

			bool isCurrentShiftRecordSearch = true;
			bool isKapProdMovZadAsPrev = false;

			for (int i = allShiftsArray.Length - 1; i >= 0; i--)
			{
				if (isCurrentShiftRecordSearch)
				{
					if (allShiftsArray[i].Code == currentShiftRecord.Code)
					{
						firstCurrentShiftRecord = currentShiftRecord;
						isCurrentShiftRecordSearch = false;
					}
				}
				else
				{
					if (isKapProdMovZadAsPrev)
					{
						if (allShiftsArray[i].OperationID == prevKprmShiftRecord.OperationID)
						{
							prevKprmShiftRecord = allShiftsArray[i];
						}
						else
							break;
					}
					else
					{
						if (allShiftsArray[i].OperationID != currentShiftRecord.OperationID)
						{
							if (allShiftsArray[i].State != GalnoVikShiftState.NormalEmpty &&
								allShiftsArray[i].State != GalnoVikShiftState.ExtraEmpty)
							{
								prevKprmShiftRecord = allShiftsArray[i];
								isKapProdMovZadAsPrev = true;
							}
						}
						else
						{
							firstCurrentShiftRecord = allShiftsArray[i];
						}
					}
				}
			}

			return prevKprmShiftRecord;
		}

		/// <summary>
		/// Scans forward. For [B1, B2, Empty, C1, C2] with B1 clicked: B2 becomes
		/// lastCurrentShiftRecord, the empty shift is skipped, and C1 is returned immediately. This
		/// is the first shift of the next operation, unlike the backward search, which returns the
		/// earliest shift of the previous run.
		/// </summary>
		private GalnoVikShiftRecord GetNextAllocationShiftRecord(string workCenter,
				GalnoVikShiftRecord currentShiftRecord, bool skipEmpty, out GalnoVikShiftRecord lastCurrentShiftRecord)
		{
			lastCurrentShiftRecord = null;
			GalnoVikShiftRecord nextKprmShiftRecord = null;
			GalnoVikShiftRecord[] allShiftsArray = ConvertShiftsToArray(GetResourceRecordByKey(workCenter).Shifts);

			bool isCurrentShiftRecordSearch = true;
			for (int i = 0; i < allShiftsArray.Length; i++)
			{
				if (isCurrentShiftRecordSearch)
				{
					if (allShiftsArray[i].Code == currentShiftRecord.Code)
					{
						lastCurrentShiftRecord = currentShiftRecord;
						isCurrentShiftRecordSearch = false;
					}
				}
				else
				{
					if (allShiftsArray[i].OperationID != currentShiftRecord.OperationID)
					{
						if (allShiftsArray[i].State != GalnoVikShiftState.NormalEmpty &&
							allShiftsArray[i].State != GalnoVikShiftState.ExtraEmpty)
						{
							nextKprmShiftRecord = allShiftsArray[i];
							break;
						}
					}
					else
					{
						lastCurrentShiftRecord = allShiftsArray[i];
					}
				}
			}

			return nextKprmShiftRecord;
		}

		/// <summary>
		/// Both align handlers call ProcessWorkCenterAlign and differ only in the boolean passed.
		/// </summary>
		private void AlignAllocationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var workCenter = DetectWorkCenter();
			if (!String.IsNullOrEmpty(workCenter))
			{
				ParentGantt.ProcessWorkCenterAlign(workCenter, true);
			}
			// Clears the stored right-click point once the command has used it.
			myLastRightClickLocation = new Point(0, 0);
		}

		private void AlignAllAllocationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var workCenter = DetectWorkCenter();
			if (!String.IsNullOrEmpty(workCenter))
			{
				ParentGantt.ProcessWorkCenterAlign(workCenter, false);
			}
			myLastRightClickLocation = new Point(0, 0);
		}

		private void ReallocateAllocationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var workCenter = DetectWorkCenter();
			if (!String.IsNullOrEmpty(workCenter))
			{
				ParentGantt.ProcessWorkCenterReallocation(workCenter);
			}
			myLastRightClickLocation = new Point(0, 0);
		}

		/// <summary>
		/// The target date is the BeginDateTime of the clicked operation's earliest contiguous
		/// shift, returned through the out parameter. For example, if B1 begins at 08:00, the push
		/// is called with 08:00. Nothing is pushed when the date stays NULL_Date.
		/// </summary>
		private void PushOneDayBeforeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var workCenter = DetectWorkCenter();
			var shiftRecord = DetectShiftRecord();

			if (!String.IsNullOrEmpty(workCenter) &&
				shiftRecord != null)
			{
				GalnoVikShiftRecord lastCurrentShiftRecord;
				var prevShiftRecord = GetPrevAllocationShiftRecord(workCenter, shiftRecord, false, out lastCurrentShiftRecord);
				DateTime dt = BxCoreUtility.NULL_Date;
				if(lastCurrentShiftRecord != null)
				{
					dt = lastCurrentShiftRecord.BeginDateTime;
				}
				if(!BxCoreUtility.IsEmpty(dt))
				{
					ParentGantt.ProcessWorkCenterPush(workCenter, dt);
				}
			}

			myLastRightClickLocation = new Point(0, 0);
		}

		/// <summary>
		/// Uses the next operation's first begin time; if no later allocation exists, it falls back
		/// to the end of the clicked operation's last shift. C1 beginning at 14:00 gives 14:00.
		/// </summary>
		private void PushOneDayAfterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var workCenter = DetectWorkCenter();
			var shiftRecord = DetectShiftRecord();

			if (!String.IsNullOrEmpty(workCenter) &&
				shiftRecord != null)
			{
				GalnoVikShiftRecord lastCurrentShiftRecord;
				var nextShiftRecord = GetNextAllocationShiftRecord(workCenter, shiftRecord, false, out lastCurrentShiftRecord);
				DateTime dt = BxCoreUtility.NULL_Date;
				if(nextShiftRecord != null)
				{
					dt = nextShiftRecord.BeginDateTime;
				}
				else if (lastCurrentShiftRecord != null)
				{
					dt = lastCurrentShiftRecord.EndDateTime;
				}
				if (!BxCoreUtility.IsEmpty(dt))
				{
					ParentGantt.ProcessWorkCenterPush(workCenter, dt);
				}
			}

			myLastRightClickLocation = new Point(0, 0);
		}

		/// <summary>
		/// Both operation IDs must be non-empty. The previous operation's ID is passed first, so
		/// the earlier allocation always comes first in the swap call.
		/// </summary>
		private void SwapAllocationWithPrevToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var workCenter = DetectWorkCenter();
			var shiftRecord = DetectShiftRecord();

			if (!String.IsNullOrEmpty(workCenter) &&
				shiftRecord != null)
			{
				GalnoVikShiftRecord lastCurrentShiftRecord;
				var prevShiftRecord = GetPrevAllocationShiftRecord(workCenter, shiftRecord, true, out lastCurrentShiftRecord);
				if (prevShiftRecord != null && !BxCoreUtility.IsEmpty(prevShiftRecord.OperationID) && !BxCoreUtility.IsEmpty(shiftRecord.OperationID))
				{
					ParentGantt.ProcessAllocationSwap(workCenter, prevShiftRecord.OperationID, shiftRecord.OperationID);
				}
			}

			myLastRightClickLocation = new Point(0, 0);
		}

		/// <summary>
		/// Passes the clicked operation first and the next one second, the same earlier-then-later
		/// order as the swap with the previous allocation.
		/// </summary>
		private void SwapAllocationWithNextToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var workCenter = DetectWorkCenter();
			var shiftRecord = DetectShiftRecord();

			if (!String.IsNullOrEmpty(workCenter) &&
				shiftRecord != null)
			{
				GalnoVikShiftRecord lastCurrentShiftRecord;
				var nextShiftRecord = GetNextAllocationShiftRecord(workCenter, shiftRecord, true, out lastCurrentShiftRecord);
				if (nextShiftRecord != null && !BxCoreUtility.IsEmpty(nextShiftRecord.OperationID) && !BxCoreUtility.IsEmpty(shiftRecord.OperationID))
				{
					ParentGantt.ProcessAllocationSwap(workCenter, shiftRecord.OperationID, nextShiftRecord.OperationID);
				}
			}

			myLastRightClickLocation = new Point(0, 0);
		}

		/// <summary>
		/// Marking works as a toggle. If the click hits no shift, hits a shift with an empty
		/// OperationID, or hits the operation that is already marked, the mark is cleared.
		/// </summary>
		private void MarkAllocationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var currentOperationID = myMarkedShiftRecord != null ? myMarkedShiftRecord.OperationID : null;
			myMarkedShiftRecord = DetectShiftRecord();
			if(myMarkedShiftRecord != null && (
				BxCoreUtility.IsEmpty(myMarkedShiftRecord.OperationID) || myMarkedShiftRecord.OperationID == currentOperationID))
			{
				myMarkedShiftRecord = null;
			}
			myLastRightClickLocation = new Point(0, 0);
		}

		/// <summary>
		/// Without a mark, only a message is shown, and neither the mark nor the click point is
		/// reset. Otherwise the marked operation is moved to one minute before the clicked
		/// operation's earliest shift: a begin time of 08:00 gives 07:59.
		/// </summary>
		private void MoveAllocationBeforeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (myMarkedShiftRecord == null || BxCoreUtility.IsEmpty(myMarkedShiftRecord.OperationID))
			{
				ParentGantt.App.MessageBox(L.MarkBeforeMove);
			}
			else
			{
				var workCenter = DetectWorkCenter();
				var shiftRecord = DetectShiftRecord();

				if (!String.IsNullOrEmpty(workCenter) &&
					shiftRecord != null)
				{
					GalnoVikShiftRecord lastCurrentShiftRecord;
					var prevShiftRecord = GetPrevAllocationShiftRecord(workCenter, shiftRecord, false, out lastCurrentShiftRecord);
					if (lastCurrentShiftRecord != null)
					{
						var defaultDate = lastCurrentShiftRecord.BeginDateTime.AddMinutes(-1);
						ParentGantt.ProcessAllocationMove(myMarkedShiftRecord.OperationID, workCenter, defaultDate);
					}
				}

				// The mark is cleared after any attempt, even when no row or shift was found and
				// no move was made.
				myMarkedShiftRecord = null;
				myLastRightClickLocation = new Point(0, 0);
			}
		}

		/// <summary>
		/// The target is one minute after the end of the clicked operation's last contiguous shift:
		/// an end of 12:00 gives 12:01.
		/// </summary>
		private void MoveAllocationAfterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (myMarkedShiftRecord == null || BxCoreUtility.IsEmpty(myMarkedShiftRecord.OperationID))
			{
				ParentGantt.App.MessageBox(L.MarkBeforeMove);
			}
			else
			{
				var workCenter = DetectWorkCenter();
				var shiftRecord = DetectShiftRecord();

				if (!String.IsNullOrEmpty(workCenter) &&
					shiftRecord != null)
				{
					GalnoVikShiftRecord lastCurrentShiftRecord;
					var nextShiftRecord = GetNextAllocationShiftRecord(workCenter, shiftRecord, false, out lastCurrentShiftRecord);
					if (lastCurrentShiftRecord != null)
					{
						var defaultDate = lastCurrentShiftRecord.EndDateTime.AddMinutes(1);
						ParentGantt.ProcessAllocationMove(myMarkedShiftRecord.OperationID, workCenter, defaultDate);
					}
				}

				myMarkedShiftRecord = null;
				myLastRightClickLocation = new Point(0, 0);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Only right presses are stored; the context menu handlers that run later read this point.
		/// </summary>
		private void GalnoVikWorkCenterStrip_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				myLastRightClickLocation = e.Location;
			}
		}

		/// <summary>
		/// Opens the product tree form keyed by the last clicked product code, and does nothing
		/// when that code is empty.
		/// </summary>
		private void OpenBoMToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(myLastClickedDocumentProductCode))
			{
				ParentGantt.App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductTree, null, myLastClickedDocumentProductCode);
			}
		}

		/// <summary>
		/// A positive doc number and entry mark a real order. The line is loaded by
		/// myLastClickedDocumentBxID, its operation line and doc number are put on PostOffice, and
		/// then the form opens by absolute entry. When the dataset is null, nothing opens.
		/// </summary>
		private void OpenProductionOrderAndOperationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (myLastClickedDocNumber > 0 && myLastClickedDocEntry > 0)
			{
				var bxPPSDataSet = ParentGantt.Data.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(ParentGantt.Data.App.DBConnectionParams, myLastClickedDocumentBxID);
				if (bxPPSDataSet != null)
				{
					ParentGantt.Data.App.ServiceManager.PostOffice.ProductionOrderOperationLineNumToShowInProductionOrderForm = bxPPSDataSet.VisualOrderSBO;
					ParentGantt.Data.App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = myLastClickedDocNumber;
					ParentGantt.App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, bxPPSDataSet.DocumentAbsoluteEntrySBO.ToString());
				}
			}
			else
			{
				// Any other case shows a notice and falls back to the product tree when a product
				// code is known.
				ParentGantt.App.ShowGreenText(L.VirtualProdOrderCannotBeDisplayed);
				if (!String.IsNullOrEmpty(myLastClickedDocumentProductCode))
					ParentGantt.App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductTree, null, myLastClickedDocumentProductCode);
			}
		}

		/// <summary>
		/// Uses the same positive number-and-entry test as opening the production order, with no
		/// fallback form.
		/// </summary>
		private void OpenProcurementOrdersToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (myLastClickedDocNumber > 0 && myLastClickedDocEntry > 0)
			{
				ParentGantt.Data.App.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrderSBO, myLastClickedDocEntry, myLastClickedDocNumber, -1, -1);
			}
			else ParentGantt.App.ShowGreenText(L.VirtualProdOrderCannotBeDisplayed);
		}

		/// <summary>
		/// Same as procurement orders, but also passes the current scenario code.
		/// </summary>
		private void OpenProcurementGraphToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (myLastClickedDocNumber > 0 && myLastClickedDocEntry > 0)
			{
				ParentGantt.Data.App.ServiceManager.UIFactory.NewFrm_ProcurementGraph(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.ProductionOrderSBO, myLastClickedDocEntry, myLastClickedDocNumber, -1, -1, ParentGantt.Data.ScenarioCode);
			}
			else ParentGantt.App.ShowGreenText(L.VirtualProdOrderCannotBeDisplayed);
		}
		#endregion

		/// <summary>
		/// Disposes the components container, which owns the context menu, before base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// The menu order comes from the AddRange list, not from the order in which the items are
		/// configured below. The constructor replaces three of these texts after this method runs,
		/// and the MouseDown handler that feeds every menu action is also attached here.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ResourceStripContextMenu = new ContextMenuStrip(components);
			ExpandAllResourcesToolStripMenuItem = new ToolStripMenuItem();
			CollapseAllResourcesToolStripMenuItem = new ToolStripMenuItem();
			ZoomToFitToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			AlignAllocationsToolStripMenuItem = new ToolStripMenuItem();
			ReallocateAllocationsToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator2 = new ToolStripSeparator();
			OpenBoMToolStripMenuItem = new ToolStripMenuItem();
			OpenProductionOrderAndOperationToolStripMenuItem = new ToolStripMenuItem();
			OpenProcurementOrdersToolStripMenuItem = new ToolStripMenuItem();
			OpenProcurementGraphToolStripMenuItem = new ToolStripMenuItem();
			AlignAllAllocationsToolStripMenuItem = new ToolStripMenuItem();
			PushOneDayBeforeToolStripMenuItem = new ToolStripMenuItem();
			MoveAllocationBeforeToolStripMenuItem = new ToolStripMenuItem();
			MoveAllocationAfterToolStripMenuItem = new ToolStripMenuItem();
			PushOneDayAfterToolStripMenuItem = new ToolStripMenuItem();
			MarkAllocationToolStripMenuItem = new ToolStripMenuItem();
			SwapAllocationWithNextToolStripMenuItem = new ToolStripMenuItem();
			SwapAllocationWithPrevToolStripMenuItem = new ToolStripMenuItem();
			ResourceStripContextMenu.SuspendLayout();
			SuspendLayout();

			// VerticalScrollBar
			VerticalScrollBar.LargeChange = 1;
			VerticalScrollBar.Maximum = 0;
			VerticalScrollBar.Size = new Size(17, 137);

			// ResourceStripContextMenu
			ResourceStripContextMenu.ImageScalingSize = new Size(20, 20);
			ResourceStripContextMenu.Items.AddRange(new ToolStripItem[] {
																			ExpandAllResourcesToolStripMenuItem,
																			CollapseAllResourcesToolStripMenuItem,
																			ZoomToFitToolStripMenuItem,
																			toolStripSeparator1,
																			AlignAllocationsToolStripMenuItem,
																			AlignAllAllocationsToolStripMenuItem,
																			ReallocateAllocationsToolStripMenuItem,
																			PushOneDayBeforeToolStripMenuItem,
			                                                                PushOneDayAfterToolStripMenuItem,
																			SwapAllocationWithPrevToolStripMenuItem,
																			SwapAllocationWithNextToolStripMenuItem,
																			MarkAllocationToolStripMenuItem,
			                                                                MoveAllocationBeforeToolStripMenuItem,
																			MoveAllocationAfterToolStripMenuItem,
																			toolStripSeparator2,
																			OpenBoMToolStripMenuItem,
																			OpenProductionOrderAndOperationToolStripMenuItem,
																			OpenProcurementOrdersToolStripMenuItem,
																			OpenProcurementGraphToolStripMenuItem });
			ResourceStripContextMenu.Name = "ResourceStripContextMenu";
			ResourceStripContextMenu.Size = new Size(278, 412);

			// ExpandAllResourcesToolStripMenuItem
			ExpandAllResourcesToolStripMenuItem.Name = "ExpandAllResourcesToolStripMenuItem";
			ExpandAllResourcesToolStripMenuItem.Size = new Size(277, 22);
			ExpandAllResourcesToolStripMenuItem.Text = "Expand all resources";
			ExpandAllResourcesToolStripMenuItem.Click += ExpandAllResourcesToolStripMenuItem_Click;

			// CollapseAllResourcesToolStripMenuItem
			CollapseAllResourcesToolStripMenuItem.Name = "CollapseAllResourcesToolStripMenuItem";
			CollapseAllResourcesToolStripMenuItem.Size = new Size(277, 22);
			CollapseAllResourcesToolStripMenuItem.Text = "Collapse all resources";
			CollapseAllResourcesToolStripMenuItem.Click += CollapseAllResourcesToolStripMenuItem_Click;

			// ZoomToFitToolStripMenuItem
			ZoomToFitToolStripMenuItem.Name = "ZoomToFitToolStripMenuItem";
			ZoomToFitToolStripMenuItem.Size = new Size(277, 22);
			ZoomToFitToolStripMenuItem.Text = "ZoomToFit";
			ZoomToFitToolStripMenuItem.Click += ZoomToFitToolStripMenuItem_Click;

			// toolStripSeparator1
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new Size(274, 6);

			// AlignAllocationsToolStripMenuItem
			AlignAllocationsToolStripMenuItem.Name = "AlignAllocationsToolStripMenuItem";
			AlignAllocationsToolStripMenuItem.Size = new Size(277, 22);
			AlignAllocationsToolStripMenuItem.Text = "Align allocations";
			AlignAllocationsToolStripMenuItem.Click += AlignAllocationsToolStripMenuItem_Click;

			// ReallocateAllocationsToolStripMenuItem
			ReallocateAllocationsToolStripMenuItem.Name = "ReallocateAllocationsToolStripMenuItem";
			ReallocateAllocationsToolStripMenuItem.Size = new Size(277, 22);
			ReallocateAllocationsToolStripMenuItem.Text = "Reallocate allocations";
			ReallocateAllocationsToolStripMenuItem.Click += ReallocateAllocationsToolStripMenuItem_Click;

			// toolStripSeparator2
			toolStripSeparator2.Name = "toolStripSeparator2";
			toolStripSeparator2.Size = new Size(274, 6);

			// OpenBoMToolStripMenuItem
			OpenBoMToolStripMenuItem.Name = "OpenBoMToolStripMenuItem";
			OpenBoMToolStripMenuItem.Size = new Size(277, 22);
			OpenBoMToolStripMenuItem.Text = "Open Bill of Materials";
			OpenBoMToolStripMenuItem.Click += OpenBoMToolStripMenuItem_Click;

			// OpenProductionOrderAndOperationToolStripMenuItem
			OpenProductionOrderAndOperationToolStripMenuItem.Name = "OpenProductionOrderAndOperationToolStripMenuItem";
			OpenProductionOrderAndOperationToolStripMenuItem.Size = new Size(277, 22);
			OpenProductionOrderAndOperationToolStripMenuItem.Text = "Open Production Order and Operation";
			OpenProductionOrderAndOperationToolStripMenuItem.Click += OpenProductionOrderAndOperationToolStripMenuItem_Click;

			// OpenProcurementOrdersToolStripMenuItem
			OpenProcurementOrdersToolStripMenuItem.Name = "OpenProcurementOrdersToolStripMenuItem";
			OpenProcurementOrdersToolStripMenuItem.Size = new Size(277, 22);
			OpenProcurementOrdersToolStripMenuItem.Text = "Open Procurement Orders";
			OpenProcurementOrdersToolStripMenuItem.Click += OpenProcurementOrdersToolStripMenuItem_Click;

			// OpenProcurementGraphToolStripMenuItem
			OpenProcurementGraphToolStripMenuItem.Name = "OpenProcurementGraphToolStripMenuItem";
			OpenProcurementGraphToolStripMenuItem.Size = new Size(277, 22);
			OpenProcurementGraphToolStripMenuItem.Text = "Open Procurement Graph";
			OpenProcurementGraphToolStripMenuItem.Click += OpenProcurementGraphToolStripMenuItem_Click;
			
			// AlignAllAllocationsToolStripMenuItem
			AlignAllAllocationsToolStripMenuItem.Name = "AlignAllAllocationsToolStripMenuItem";
			AlignAllAllocationsToolStripMenuItem.Size = new Size(277, 22);
			AlignAllAllocationsToolStripMenuItem.Text = "Align all allocations";
			AlignAllAllocationsToolStripMenuItem.Click += AlignAllAllocationsToolStripMenuItem_Click;
			
			// PushOneDayBeforeToolStripMenuItem
			PushOneDayBeforeToolStripMenuItem.Name = "PushOneDayBeforeToolStripMenuItem";
			PushOneDayBeforeToolStripMenuItem.Size = new Size(277, 22);
			PushOneDayBeforeToolStripMenuItem.Text = "Push one day before";
			PushOneDayBeforeToolStripMenuItem.Click += PushOneDayBeforeToolStripMenuItem_Click;
			
			// MoveAllocationBeforeToolStripMenuItem
			MoveAllocationBeforeToolStripMenuItem.Name = "MoveAllocationBeforeToolStripMenuItem";
			MoveAllocationBeforeToolStripMenuItem.Size = new Size(277, 22);
			MoveAllocationBeforeToolStripMenuItem.Text = "Move marked allocation before";
			MoveAllocationBeforeToolStripMenuItem.Click += MoveAllocationBeforeToolStripMenuItem_Click;

			// MoveAllocationAfterToolStripMenuItem
			MoveAllocationAfterToolStripMenuItem.Name = "MoveAllocationAfterToolStripMenuItem";
			MoveAllocationAfterToolStripMenuItem.Size = new Size(277, 22);
			MoveAllocationAfterToolStripMenuItem.Text = "Move marked allocation after";
			MoveAllocationAfterToolStripMenuItem.Click += MoveAllocationAfterToolStripMenuItem_Click;

			// PushOneDayAfterToolStripMenuItem
			PushOneDayAfterToolStripMenuItem.Name = "PushOneDayAfterToolStripMenuItem";
			PushOneDayAfterToolStripMenuItem.Size = new Size(277, 22);
			PushOneDayAfterToolStripMenuItem.Text = "Push one day after";
			PushOneDayAfterToolStripMenuItem.Click += PushOneDayAfterToolStripMenuItem_Click;

			// MarkAllocationToolStripMenuItem
			MarkAllocationToolStripMenuItem.Name = "MarkAllocationToolStripMenuItem";
			MarkAllocationToolStripMenuItem.Size = new Size(277, 22);
			MarkAllocationToolStripMenuItem.Text = "Mark allocation";
			MarkAllocationToolStripMenuItem.Click += MarkAllocationToolStripMenuItem_Click;

			// SwapAllocationWithNextToolStripMenuItem
			SwapAllocationWithNextToolStripMenuItem.Name = "SwapAllocationWithNextToolStripMenuItem";
			SwapAllocationWithNextToolStripMenuItem.Size = new Size(277, 22);
			SwapAllocationWithNextToolStripMenuItem.Text = "Swap allocation with next";
			SwapAllocationWithNextToolStripMenuItem.Click += SwapAllocationWithNextToolStripMenuItem_Click;

			// SwapAllocationWithPrevToolStripMenuItem
			SwapAllocationWithPrevToolStripMenuItem.Name = "SwapAllocationWithPrevToolStripMenuItem";
			SwapAllocationWithPrevToolStripMenuItem.Size = new Size(277, 22);
			SwapAllocationWithPrevToolStripMenuItem.Text = "Swap allocation with previous";
			SwapAllocationWithPrevToolStripMenuItem.Click += SwapAllocationWithPrevToolStripMenuItem_Click;

			// GalnoVikWorkCenterStrip
			AutoScaleMode = AutoScaleMode.None;
			ContextMenuStrip = ResourceStripContextMenu;
			Name = "GalnoVikWorkCenterStrip";
			Size = new Size(552, 138);
			MouseDown += GalnoVikWorkCenterStrip_MouseDown;
			Controls.SetChildIndex(VerticalScrollBar, 0);
			ResourceStripContextMenu.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}
}
