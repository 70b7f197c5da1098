/*
 * Shows resource capacity segments and proposed allocations as a time grid, with one row per work
 * center and one column per zoom unit, and lets the user step through the allocations.
 * SetParameters takes the data, works out a date range aligned to whole days and a sorted list of
 * work centers, then calls RefreshScreen. RefreshScreen draws the column header, the row header
 * and the canvas into new bitmaps and records hover rectangles for the tooltips. The toolbar
 * chooses an allocation set, a zoom unit and how many of the set's allocations are drawn. The
 * scroll bars pan in pixels. All handlers share myUpdateInProgress, so control changes made during
 * setup or a redraw do not start another redraw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using BxLibCore;
using ValmeTor.BusinessServiceFramework.MRP;
using static ValmeTor.BusinessServiceFramework.MRP.ResourceCapacitySegmentManagerBase;
using static ValmeTor.BusinessServiceFramework.MRP.ResourceAllocator;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Summary description for WinFrm_AllocationDebug.
	/// </summary>
	public class WinFrm_AllocationDebug : Form
	{

		public ValmeTor App { get { return myApplication; } }

		/// <summary>
		/// Row height and column width in pixels, used by the grid, the bars and the header cells.
		/// </summary>
		public const int ITEM_HEIGHT = 24;
		public const int ITEM_WIDTH = 120;

		/// <summary>
		/// Seconds covered by one column, indexed by the unit combo's SelectedIndex, so the two
		/// lists must stay in the same order. Each value divides evenly by ITEM_WIDTH, giving whole
		/// seconds per pixel; for example, Hour is 3600 / 120 = 30 seconds per pixel.
		/// </summary>
		public int[] ZoomFactors = new int[] { 60 * 60,  // Hour
                                               60 * 60 * 3,  // 3 Hours
											   60 * 60 * 6,  // 6 hours
                                               60 * 60 * 12,  // 12 Hours
											   60 * 60 * 18,  // 18 Hours
											   60 * 60 * 24,  // Day
											   60 * 60 * 24 * 2,  // 2 Days
											   60 * 60 * 24 * 3,  // 3 Days
											   60 * 60 * 24 * 7,  // Week
											   60 * 60 * 24 * 30  // Month (30 days)
										     };

		/// <summary>
		/// Data set by SetParameters. myIndex is the selected allocation set. myStep is how many of
		/// that set's allocations are drawn, or -1 when there are no sets. myFirstDate is midnight
		/// of the earliest date and myLastDate is the midnight after the latest one.
		/// </summary>
		protected List<ResourceCapacitySegmentManagerBase.CapacitySegment> myResCapSegs;
		protected List<DebugProposedAlloc> myAllocations;
		protected ValmeTor myApplication;
		protected int myIndex;
		protected int myStep;
		protected List<string> myWorkCenters;
		protected DateTime myFirstDate;
		protected DateTime myLastDate;
		protected bool myUpdateInProgress;

		/// <summary>
		/// Hover rectangles in canvas coordinates for allocations (A) and segments (R). They are
		/// rebuilt on every refresh, so they always match the bitmap on screen.
		/// </summary>
		protected List<BxToolTip> myRToolTips;
		protected List<BxToolTip> myAToolTips;
		protected System.Windows.Forms.ToolTip myToolTip;
		private System.Windows.Forms.Button myCloseButton;
		private System.Windows.Forms.HScrollBar myHScrollBar;
		private System.Windows.Forms.VScrollBar myVScrollBar;
		private System.Windows.Forms.ToolStrip myToolStrip;
		private System.Windows.Forms.ToolStripComboBox myAllocationTypeCombo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton myMoveFirstButton;
		private System.Windows.Forms.ToolStripButton myMovePrevButton;
		private System.Windows.Forms.ToolStripButton myMoveNextButton;
		private System.Windows.Forms.ToolStripButton myMoveLastButton;
		private PictureBox myVerticalHeader;
		private PictureBox myHeader;
		private PictureBox myCanvas;
		private ToolStripComboBox myUnitCombo;
		private System.ComponentModel.IContainer components = null;
		private ToolStripLabel myAllocTypeLabel;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripLabel myUnitLabel;

		public WinFrm_AllocationDebug()
		{
			myUpdateInProgress = false;

			InitializeComponent();
		}

		/// <summary>
		/// Links a drawn bar's rectangle to the text shown when the mouse is over it.
		/// </summary>
		public class BxToolTip
		{
			public Rectangle Rect;
			public string Text;

			public BxToolTip(Rectangle rect, string text)
			{
				Rect = rect;
				Text = text;
			}
		}

		/// <summary>
		/// Tells RefreshScreen what to do with the horizontal scroll bar before drawing: reset it,
		/// keep it, or rescale it for a new zoom.
		/// </summary>
		public enum RefreshType : int { MoveTopLeft, StayScrollBars, Zoom, Resize }

		public void SetParameters(ValmeTor app, List<ResourceCapacitySegmentManagerBase.CapacitySegment> resCapSegs, List<DebugProposedAlloc> allocations)
		{
			myApplication = app;
			myResCapSegs = resCapSegs;
			myAllocations = allocations;
			// Setting the combo indexes below raises their SelectedIndexChanged events; this flag
			// stops those handlers from redrawing before the date range and work centers are
			// ready.
			myUpdateInProgress = true;
			// Starting from the extremes lets the first item seen set both bounds.
			myFirstDate = DateTime.MaxValue;
			myLastDate = DateTime.MinValue;
			myWorkCenters = new List<string>();


			try
			{
				myUnitCombo.SelectedIndex = 0;

				myAllocationTypeCombo.Items.Clear();

				foreach (DebugProposedAlloc allocation in myAllocations)
				{
					myAllocationTypeCombo.Items.Add(allocation.Description);

					foreach (ProposedAlloc pAlloc in allocation.ProposedAllocations)
					{
						// Dates are cut to midnight for the start and moved to the following
						// midnight for the end. For example, an allocation from 10:30 to 15:00 on
						// one day gives a range from that midnight to the next one.
						if (myFirstDate > pAlloc.FromDateTime)
							myFirstDate = pAlloc.FromDateTime.Date;

						if (myLastDate < pAlloc.ToDateTime)
							myLastDate = pAlloc.ToDateTime.Date.AddDays(1);

						if (!myWorkCenters.Contains(pAlloc.Segment.WorkCenterCode))
							myWorkCenters.Add(pAlloc.Segment.WorkCenterCode);
					}

				}

				if (myAllocationTypeCombo.Items.Count > 0)
					myAllocationTypeCombo.SelectedIndex = 0;

				foreach (ResourceCapacitySegmentManagerBase.CapacitySegment segment in myResCapSegs)
				{
					if (myFirstDate > segment.FromDateTime.Date)
						myFirstDate = segment.FromDateTime.Date;

					if (myLastDate < segment.ToDateTime)
						myLastDate = segment.ToDateTime.Date.AddDays(1);

					if (!myWorkCenters.Contains(segment.WorkCenterCode))
						myWorkCenters.Add(segment.WorkCenterCode);
				}

				// Sorting fixes the row order, and the vertical scroll value is used as an index
				// into this list.
				myWorkCenters.Sort();

				// With no allocations and no segments the grid shows a single empty day.
				if (myFirstDate > myLastDate)
				{
					myFirstDate = DateTime.Today;
					myLastDate = myFirstDate.AddDays(1);
				}
			}
			finally
			{
				myUpdateInProgress = false;
			}

			myIndex = 0;

			myToolTip = new ToolTip();

			myToolTip.AutoPopDelay = 5000;
			myToolTip.InitialDelay = 1000;
			myToolTip.ReshowDelay = 500;
			myToolTip.ShowAlways = true;
			myToolTip.ToolTipIcon = ToolTipIcon.Info;
			myToolTip.ToolTipTitle = "Resource Capacity Segment";


			// Starting at the full count shows the whole first set. With no sets, -1 marks the
			// navigation buttons to be disabled.
			if (myIndex < myAllocationTypeCombo.Items.Count)
				myStep = myAllocations[myIndex].ProposedAllocations.Count;
			else
				myStep = -1;

			myVScrollBar.Minimum = 0;
			myVScrollBar.Maximum = myWorkCenters.Count;
			myVScrollBar.Value = 0;

			RefreshScreen(RefreshType.MoveTopLeft);

		}

		private void myAllocationTypeCombo_Click(object sender, EventArgs e)
		{
		
		}

		private void myAllocationTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!myUpdateInProgress)
			{
				myIndex = myAllocationTypeCombo.SelectedIndex;
				myStep = myAllocations[myIndex].ProposedAllocations.Count;
				RefreshScreen(RefreshType.StayScrollBars);
			}
		}

		private void myMoveFirstButton_Click(object sender, EventArgs e)
		{
			myStep = 0;
			RefreshScreen(RefreshType.StayScrollBars);
		}

		private void myMovePrevButton_Click(object sender, EventArgs e)
		{
			myStep--;
			RefreshScreen(RefreshType.StayScrollBars);
		}

		private void myMoveNextButton_Click(object sender, EventArgs e)
		{
			myStep++;
			RefreshScreen(RefreshType.StayScrollBars);
		}

		private void myMoveLastButton_Click(object sender, EventArgs e)
		{
			myStep = myAllocations[myIndex].ProposedAllocations.Count;
			RefreshScreen(RefreshType.StayScrollBars);
		}
		/// <summary>
		/// Draws the three bitmaps off screen, sets them on the picture boxes, and only then
		/// disposes the old images, so a box never shows a disposed image. The flag stays set
		/// throughout, because changing scroll values here raises ValueChanged again.
		/// </summary>
		protected void RefreshScreen(RefreshType refreshType)
		{
			myUpdateInProgress = true;

			try
			{
				Graphics graphicsHeader, graphicsVHeader, graphicsCanvas;
				Bitmap bitMapHeader = CreateBitmapForControl(myHeader, out graphicsHeader);
				Bitmap bitMapVHeader = CreateBitmapForControl(myVerticalHeader, out graphicsVHeader);
				Bitmap bitMapCanvas = CreateBitmapForControl(myCanvas, out graphicsCanvas);

				DrawBoundaryRect(graphicsHeader, myHeader, SystemColors.ControlLight);
				DrawBoundaryRect(graphicsVHeader, myVerticalHeader, SystemColors.ControlLight);
				DrawBoundaryRect(graphicsCanvas, myCanvas, Color.White);

				switch (refreshType)
				{
					// With the bar at 0, DateTimeToPixel(myLastDate) is the full grid width in
					// pixels, and that width becomes the scroll range.
					case RefreshType.MoveTopLeft:
						myHScrollBar.Minimum = 0;
						myHScrollBar.Value = 0;
						myHScrollBar.Maximum = DateTimeToPixel(myLastDate);
						myHScrollBar.LargeChange = GetLargeChange();
						break;
					case RefreshType.StayScrollBars:
						break;
					case RefreshType.Zoom:
						// The relative position is kept across a zoom change. For example, at
						// value 500 of 1000, going from Hour to 3 Hours gives a new maximum of 333
						// and a value of 166. If the whole range fits in one page, the bar stays
						// at 0.
						double ratio = (double)myHScrollBar.Value / myHScrollBar.Maximum;
						myHScrollBar.Value = 0;
						myHScrollBar.Maximum = DateTimeToPixel(myLastDate);
						myHScrollBar.LargeChange = GetLargeChange();
						myHScrollBar.Value = (myHScrollBar.LargeChange >= myHScrollBar.Maximum ? 0 : (int)(myHScrollBar.Maximum * ratio));
						break;
					case RefreshType.Resize:
						break;
				}

				List<string> workCenters = new List<string>();

				// Only rows whose top edge fits inside the row header are kept. The index in
				// workCenters is then the row's position on screen.
				for (int i = myVScrollBar.Value; i < myWorkCenters.Count; ++i)
				{
					if ((i - myVScrollBar.Value) * ITEM_HEIGHT < myVerticalHeader.Height)
					{
						workCenters.Add(myWorkCenters[i]);
						DrawWorkCenter(myWorkCenters[i], graphicsVHeader, i - myVScrollBar.Value);
					}
					else
					{
						break;
					}
				}

				// After the loop, fromDate is the first column that is at least partly visible,
				// and actDate is the first column past the canvas or past myLastDate. Together
				// they bound the time span used to choose which bars are drawn.
				DateTime fromDate = DateTime.MaxValue;

				DateTime actDate = myFirstDate;
				int actX;

				do
				{
					actX = DateTimeToPixel(actDate);

					// A column starting up to one width to the left is still partly visible, so it
					// is drawn.
					if (actX >= -ITEM_WIDTH)
					{
						if (actX < myCanvas.Width)
						{
							DrawDate(actDate, graphicsHeader);

							// x is the right edge of the column; the row separators are drawn from
							// its left edge to x.
							int x = DateTimeToPixel(actDate) + ITEM_WIDTH - 1;

							graphicsCanvas.DrawLine(SystemPens.ActiveBorder, x, 0, x, ((workCenters.Count) * ITEM_HEIGHT) - 1);

							for (int y = 0; y < workCenters.Count; ++y)
							{
								int realY = ((y + 1) * ITEM_HEIGHT) - 1;

								graphicsCanvas.DrawLine(SystemPens.ActiveBorder, x - ITEM_WIDTH, realY, x, realY);
							}
						}

						if (actDate < fromDate)
							fromDate = actDate.Date;
					}

					actDate = actDate.AddSeconds(ZoomFactor);

				} while ((actX < myCanvas.Width) && (actDate <= myLastDate));

				myAToolTips = new List<BxToolTip>();
				myRToolTips = new List<BxToolTip>();

				// A segment is drawn when it lies inside the visible span, ends inside it, or
				// covers it completely.
				foreach (ResourceCapacitySegmentManagerBase.CapacitySegment segment in myResCapSegs)
				{
					int y = workCenters.IndexOf(segment.WorkCenterCode);

					if ((y != -1) && ((segment.FromDateTime.Date >= fromDate) && (segment.ToDateTime.Date < actDate)) ||
									  ((segment.ToDateTime.Date >= fromDate) && (segment.ToDateTime.Date < actDate)) ||
									  ((segment.FromDateTime.Date <= fromDate) && (segment.ToDateTime.Date >= actDate)))
					{
						DrawItem(segment, graphicsCanvas, y);
					}
					
				}

				// Only the first myStep allocations are drawn, each labelled with its 1-based
				// position, so stepping replays the set in list order.
				for (int i = 0; i < myStep; ++i)
				{
					ProposedAlloc alloc = myAllocations[myIndex].ProposedAllocations[i];

					int y = workCenters.IndexOf(alloc.Segment.WorkCenterCode);

					if ((y != -1) && ((alloc.FromDateTime >= fromDate) && (alloc.FromDateTime < actDate)) ||
									  ((alloc.ToDateTime >= fromDate) && (alloc.ToDateTime < actDate)) ||
									  ((alloc.FromDateTime <= fromDate) && (alloc.ToDateTime >= actDate)))
					{
						DrawItem(alloc, graphicsCanvas, y, i + 1);
					}
				}

				if (myStep != -1)
				{
					this.Text = string.Format("Allocation Debugger - {0} (Step {1} / {2})", myAllocations[myIndex].Description, myStep, myAllocations[myIndex].ProposedAllocations.Count);

					// The buttons are disabled at each end, which keeps Prev and Next from moving
					// myStep outside 0 to Count.
					if (myStep == 0)
					{
						myMoveFirstButton.Enabled = false;
						myMovePrevButton.Enabled = false;
					}
					else
					{
						myMoveFirstButton.Enabled = true;
						myMovePrevButton.Enabled = true;
					}

					if (myStep == myAllocations[myIndex].ProposedAllocations.Count)
					{
						myMoveLastButton.Enabled = false;
						myMoveNextButton.Enabled = false;
					}
					else
					{
						myMoveLastButton.Enabled = true;
						myMoveNextButton.Enabled = true;
					}

					myUnitCombo.Enabled = true;
					myUnitLabel.Enabled = true;
				}
				else
				{
					myUnitCombo.Enabled = true;
					myUnitLabel.Enabled = true;

					myMoveFirstButton.Enabled = false;
					myMovePrevButton.Enabled = false;
					myMoveNextButton.Enabled = false;
					myMoveLastButton.Enabled = false;
				}

				graphicsHeader.Dispose();
				graphicsVHeader.Dispose();
				graphicsCanvas.Dispose();

				Image oldHeader = myHeader.Image;
				Image oldVHeader = myVerticalHeader.Image;
				Image oldCanvas = myCanvas.Image;

				myHeader.Image = bitMapHeader;
				myVerticalHeader.Image = bitMapVHeader;
				myCanvas.Image = bitMapCanvas;

				if (oldHeader != null)
					oldHeader.Dispose();
				if (oldVHeader != null)
					oldVHeader.Dispose();
				if (oldCanvas != null)
					oldCanvas.Dispose();

				myHeader.Invalidate();
				myVerticalHeader.Invalidate();
				myCanvas.Invalidate();

				// Processes pending messages so the invalidated boxes repaint before the handler
				// returns.
				Application.DoEvents();
			}
			finally
			{
				myUpdateInProgress = false;
			}
		}

		/// <summary>
		/// Columns that start at midnight show the date; the others show the time. For example,
		/// with the 6 Hours unit a day shows its date followed by 06:00, 12:00 and 18:00.
		/// </summary>
		private void DrawDate(DateTime date, Graphics graphics)
		{
			string dateFormat;

			if (date.Date == date)
				dateFormat = "dd/MM/yyyy";
			else
				dateFormat = "HH:mm";

			int actX = DateTimeToPixel(date);

			graphics.DrawRectangle(SystemPens.ActiveBorder, new Rectangle(actX - 1, 0, ITEM_WIDTH, ITEM_HEIGHT));
			graphics.DrawString(date.ToString(dateFormat), Font, SystemBrushes.ControlText, actX + 3, 5);
		}

		private void DrawWorkCenter(string wcCode, Graphics graphics, int y)
		{
			graphics.DrawRectangle(SystemPens.ActiveBorder, 0, (y * ITEM_HEIGHT) - 1, myVerticalHeader.Width, ITEM_HEIGHT);
			graphics.DrawString(wcCode, Font, SystemBrushes.ControlText, 5, y * ITEM_HEIGHT + 5);
		}

		private void DrawBoundaryRect(Graphics graphics, Control control, Color backGround)
		{
			graphics.Clear(backGround);
			graphics.DrawRectangle(SystemPens.ActiveBorder, new Rectangle(0, 0, control.Width - 1, control.Height - 1));
		}

		/// <summary>
		/// The bar is 15 pixels tall and starts 4 pixels below the row top. Free productive time is
		/// green, with a lighter start colour for overtime; free non-productive time is grey; and
		/// time that is not free is red. The same rectangle is stored for the hover tooltip.
		/// </summary>
		private void DrawItem(ResourceCapacitySegmentManagerBase.CapacitySegment segment, Graphics graphics, int y)
		{
			int x = DateTimeToPixel(segment.FromDateTime);
			int width = DateTimeToPixel(segment.ToDateTime) - x + 1;

			Brush brush;

			if (segment.IsFree)
			{
				if (segment.IsProductive)
				{
					if (segment.IsOverTime)
						brush = new LinearGradientBrush(new Rectangle(0, 0, width, ITEM_HEIGHT), Color.PaleGreen, Color.ForestGreen, 90);
					else
						brush = new LinearGradientBrush(new Rectangle(0, 0, width, ITEM_HEIGHT), Color.LightGreen, Color.DarkGreen, 90);
				}
				else
					brush = new LinearGradientBrush(new Rectangle(0, 0, width, ITEM_HEIGHT), Color.Gainsboro, Color.DimGray, 90);
			}
			else
			{
				brush = new LinearGradientBrush(
					new Rectangle(0, 0, width, ITEM_HEIGHT),
				   Color.Red, Color.Maroon,
					90);
			}
			
			graphics.FillRectangle(brush, x, (y * ITEM_HEIGHT) + 4, width, 15);
			brush.Dispose();

			string toolTipText = string.Format(
				"Code: {0}" + Environment.NewLine + 
				"From: {1}" + Environment.NewLine + 
				"To: {2}" + Environment.NewLine +
				"Duration: {3}" + Environment.NewLine +
				"Productive Ratio: {4}",
				segment.Code, segment.FromDateTime, segment.ToDateTime, segment.Duration, segment.ProductiveRatio);

			toolTipText += Environment.NewLine + (segment.IsFree ? "" : "Not ") + "Free";
			toolTipText += Environment.NewLine + (segment.IsProductive ? "" : "Not ") + "Productive";
			toolTipText += Environment.NewLine + (segment.IsOverTime ? "" : "Not ") + "Overtime";
			toolTipText += Environment.NewLine + (segment.IsUnlimited ? "" : "Not ") + "Unlimited";

			myRToolTips.Add(new BxToolTip(
				new Rectangle(x, (y * ITEM_HEIGHT) + 4, width, 15), 
				toolTipText));
		}

		/// <summary>
		/// Draws an orange bar for the whole allocation. It then overlays the safety time at the
		/// start, the setup time after it and the teardown time at the end, each scaled by its
		/// share of Duration. For example, on a 120-pixel bar where safety is a quarter of
		/// Duration, the first 30 pixels are drawn in the safety colour.
		/// </summary>
		private void DrawItem(ProposedAlloc alloc, Graphics graphics, int y, int step)
		{
			int x = DateTimeToPixel(alloc.FromDateTime);
			y = y * ITEM_HEIGHT + 4;
			int width = DateTimeToPixel(alloc.ToDateTime) - x + 1;
			int height = 15;

			// A fixed 20-by-24 brush rectangle makes the vertical gradient repeat along the bar
			// whatever its width.
			Rectangle rect = new Rectangle(0, 0, 20, ITEM_HEIGHT);

			FillGradient(graphics, rect, Color.Orange, Color.DarkGoldenrod, x, y, width, height);
			FillGradient(graphics, rect, Color.Moccasin, Color.Tan, x, y, (float)(width * alloc.PlannedSafetyTimeSeconds / alloc.Duration), height);
			FillGradient(graphics, rect, Color.Gold, Color.Goldenrod, (float)(x + width * alloc.PlannedSafetyTimeSeconds / alloc.Duration), y, (float)(width * alloc.PlannedSetupTimeSeconds / alloc.Duration), height);
			FillGradient(graphics, rect, Color.Gold, Color.Goldenrod, (float)(x + width - width * alloc.PlannedTeardownTimeSeconds / alloc.Duration), y, (float)(width * alloc.PlannedTeardownTimeSeconds / alloc.Duration), height);


			string stepString;
			SizeF elementSize;

			stepString = step.ToString();
			elementSize = graphics.MeasureString(stepString, Font);
			// The step number is drawn only if it fits inside the bar; on short bars it is left
			// out.
			if (elementSize.Width <= width)
				graphics.DrawString(step.ToString(), Font, Brushes.White, x + (width - elementSize.Width) / 2, y + (23 - elementSize.Height) / 2 - 4);

			string toolTipText = string.Format(
				"Code: {0}" + Environment.NewLine + 
				"From: {1}" + Environment.NewLine + 
				"To: {2}" + Environment.NewLine +
				"Duration: {3}" + Environment.NewLine + 
				"Planned Safety Time: {4}" + Environment.NewLine +
				"Planned Setup Time: {5}" + Environment.NewLine +
				"Planned Job Time: {6}" + Environment.NewLine +
				"Planned Teardown Time: {7}" + Environment.NewLine +
				"Planned Quantity: {8}" + Environment.NewLine +
				"Productive Ratio: {9}" + Environment.NewLine + 
				"Scale Setup: {10}" + Environment.NewLine +
				"Scale Job: {11}" + Environment.NewLine +
				"Scale Teardown: {12}",
				alloc.Segment.Code, alloc.FromDateTime, alloc.ToDateTime, alloc.Duration, 
				alloc.PlannedSafetyTimeSeconds, alloc.PlannedSetupTimeSeconds, alloc.PlannedJobTimeSeconds, alloc.PlannedTeardownTimeSeconds,
				alloc.PlannedQuantity, alloc.ProductiveRatio, alloc.ScaleSetup, alloc.ScaleJob, alloc.ScaleTeardown);

			myAToolTips.Add(new BxToolTip(new Rectangle(x, y, width, height), toolTipText));
		}

		private void FillGradient(Graphics graphics, Rectangle rect, Color color1, Color color2, float x, float y, float width, float height)
		{
			using (LinearGradientBrush brush = new LinearGradientBrush(rect, color1, color2, 90))
				graphics.FillRectangle(brush, x, y, width, height);
		}

		/// <summary>
		/// The size is clamped to at least 1 pixel, because Bitmap rejects a zero width or height,
		/// for example while the window is minimized. The caller must dispose the returned
		/// Graphics.
		/// </summary>
		private Bitmap CreateBitmapForControl(Control control, out Graphics graphics)
		{
			Bitmap bitMap = new Bitmap(Math.Max(1, control.Width), Math.Max(1, control.Height));
			graphics = Graphics.FromImage(bitMap);
			return bitMap;
		}

		private void myCloseButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void myZoomFactor_ValueChanged(object sender, EventArgs e)
		{
			if (!myUpdateInProgress)
				RefreshScreen(RefreshType.Zoom);
		}

		private void WinFrm_AllocationDebug_Resize(object sender, EventArgs e)
		{
			// Resize leaves the scroll bar alone; the new bitmaps simply take the controls' new
			// sizes.
			if (!myUpdateInProgress)
				RefreshScreen(RefreshType.Resize);

		}

		private void myHScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (!myUpdateInProgress)
				RefreshScreen(RefreshType.StayScrollBars);

		}

		private void myVScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (!myUpdateInProgress)
				RefreshScreen(RefreshType.StayScrollBars);
		}

		protected int ZoomFactor
		{
			get
			{
				return ZoomFactors[myUnitCombo.SelectedIndex];
			}
		}

		/// <summary>
		/// Converts a time to a canvas x position: seconds since myFirstDate, divided by seconds
		/// per pixel, minus the scroll offset. For example, on the Hour unit, 2 hours after the
		/// start with scroll value 100 gives 7200 / 30 - 100 = 140.
		/// </summary>
		protected int DateTimeToPixel(DateTime dateTime)
		{
			return (int)((dateTime - myFirstDate).TotalSeconds / (ZoomFactor / ITEM_WIDTH) - myHScrollBar.Value);
		}

		/// <summary>
		/// Scales the bar's width by Maximum / lastDatePixel. The callers set Maximum from the same
		/// pixel value with the bar at 0, so the page size equals the bar's width in pixels.
		/// </summary>
		protected int GetLargeChange()
		{
			int lastDatePixel = DateTimeToPixel(myLastDate);
			return (int)((double)myHScrollBar.Maximum * myHScrollBar.Width / lastDatePixel);
		}

		private void myZoomFactorCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!myUpdateInProgress)
			{
				RefreshScreen(RefreshType.Zoom);
			}

		}

		/// <summary>
		/// Allocation tips are searched first because allocations are drawn on top of segments.
		/// </summary>
		private void myCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			bool tipFound = SearchSegment(e.Location, myAToolTips);

			if (!tipFound)
				tipFound = SearchSegment(e.Location, myRToolTips);

			if (!tipFound)
				myToolTip.SetToolTip(myCanvas, "Where is the segment?:-)");

		}

		/// <summary>
		/// Returns the first rectangle that holds the point. The tooltip text is set only when it
		/// changes, so it is not reset on every mouse move.
		/// </summary>
		private bool SearchSegment(Point location, List<BxToolTip> toolTips)
		{
			bool tipFound = false;

			// Search near tips.
			foreach (BxToolTip toolTip in toolTips)
			{
				if (toolTip.Rect.Contains(location))
				{
					string actToolTip = myToolTip.GetToolTip(myCanvas);

					if (BxCoreUtility.IsEmpty(actToolTip) || (actToolTip != toolTip.Text))
					{
						myToolTip.SetToolTip(myCanvas, toolTip.Text);
					}

					tipFound = true;

					break;
				}
			}

			return tipFound;
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and connects the handlers. The unit combo's items must stay in the
        /// same order as ZoomFactors.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinFrm_AllocationDebug));
            this.myToolStrip = new System.Windows.Forms.ToolStrip();
            this.myAllocTypeLabel = new System.Windows.Forms.ToolStripLabel();
            this.myAllocationTypeCombo = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.myUnitLabel = new System.Windows.Forms.ToolStripLabel();
            this.myUnitCombo = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.myMoveFirstButton = new System.Windows.Forms.ToolStripButton();
            this.myMovePrevButton = new System.Windows.Forms.ToolStripButton();
            this.myMoveNextButton = new System.Windows.Forms.ToolStripButton();
            this.myMoveLastButton = new System.Windows.Forms.ToolStripButton();
            this.myVerticalHeader = new System.Windows.Forms.PictureBox();
            this.myHeader = new System.Windows.Forms.PictureBox();
            this.myCanvas = new System.Windows.Forms.PictureBox();
            this.myCloseButton = new System.Windows.Forms.Button();
            this.myHScrollBar = new System.Windows.Forms.HScrollBar();
            this.myVScrollBar = new System.Windows.Forms.VScrollBar();
            this.myToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.myVerticalHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.myHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.myCanvas)).BeginInit();
            this.SuspendLayout();
            // 
            // myToolStrip
            // 
            this.myToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.myAllocTypeLabel,
            this.myAllocationTypeCombo,
            this.toolStripSeparator2,
            this.myUnitLabel,
            this.myUnitCombo,
            this.toolStripSeparator1,
            this.myMoveFirstButton,
            this.myMovePrevButton,
            this.myMoveNextButton,
            this.myMoveLastButton});
            this.myToolStrip.Location = new System.Drawing.Point(0, 0);
            this.myToolStrip.Name = "myToolStrip";
            this.myToolStrip.Size = new System.Drawing.Size(822, 25);
            this.myToolStrip.TabIndex = 1;
            this.myToolStrip.Text = "toolStrip1";
            // 
            // myAllocTypeLabel
            // 
            this.myAllocTypeLabel.Name = "myAllocTypeLabel";
            this.myAllocTypeLabel.Size = new System.Drawing.Size(84, 22);
            this.myAllocTypeLabel.Text = "Allocation Type:";
            // 
            // myAllocationTypeCombo
            // 
            this.myAllocationTypeCombo.AutoSize = false;
            this.myAllocationTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.myAllocationTypeCombo.Name = "myAllocationTypeCombo";
            this.myAllocationTypeCombo.Size = new System.Drawing.Size(400, 21);
            this.myAllocationTypeCombo.SelectedIndexChanged += new System.EventHandler(this.myAllocationTypeCombo_SelectedIndexChanged);
            this.myAllocationTypeCombo.Click += new System.EventHandler(this.myAllocationTypeCombo_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // myUnitLabel
            // 
            this.myUnitLabel.Name = "myUnitLabel";
            this.myUnitLabel.Size = new System.Drawing.Size(30, 22);
            this.myUnitLabel.Text = "Unit:";
            // 
            // myUnitCombo
            // 
            this.myUnitCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.myUnitCombo.Items.AddRange(new object[] {
            "Hour",
            "3 Hours",
            "6 hours",
            "12 Hours",
            "18 Hours",
            "Day",
            "2 Days",
            "3 Days",
            "Week",
            "Month (30 days)"});
            this.myUnitCombo.Name = "myUnitCombo";
            this.myUnitCombo.Size = new System.Drawing.Size(121, 25);
            this.myUnitCombo.SelectedIndexChanged += new System.EventHandler(this.myZoomFactorCombo_SelectedIndexChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // myMoveFirstButton
            // 
            this.myMoveFirstButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.myMoveFirstButton.Image = ((System.Drawing.Image)(resources.GetObject("myMoveFirstButton.Image")));
            this.myMoveFirstButton.ImageTransparentColor = System.Drawing.Color.Black;
            this.myMoveFirstButton.Name = "myMoveFirstButton";
            this.myMoveFirstButton.Size = new System.Drawing.Size(23, 22);
            this.myMoveFirstButton.Text = "toolStripButton1";
            this.myMoveFirstButton.ToolTipText = "Move to First";
            this.myMoveFirstButton.Click += new System.EventHandler(this.myMoveFirstButton_Click);
            // 
            // myMovePrevButton
            // 
            this.myMovePrevButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.myMovePrevButton.Image = ((System.Drawing.Image)(resources.GetObject("myMovePrevButton.Image")));
            this.myMovePrevButton.ImageTransparentColor = System.Drawing.Color.Black;
            this.myMovePrevButton.Name = "myMovePrevButton";
            this.myMovePrevButton.Size = new System.Drawing.Size(23, 22);
            this.myMovePrevButton.Text = "toolStripButton2";
            this.myMovePrevButton.ToolTipText = "Move to Previous";
            this.myMovePrevButton.Click += new System.EventHandler(this.myMovePrevButton_Click);
            // 
            // myMoveNextButton
            // 
            this.myMoveNextButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.myMoveNextButton.Image = ((System.Drawing.Image)(resources.GetObject("myMoveNextButton.Image")));
            this.myMoveNextButton.ImageTransparentColor = System.Drawing.Color.Black;
            this.myMoveNextButton.Name = "myMoveNextButton";
            this.myMoveNextButton.Size = new System.Drawing.Size(23, 22);
            this.myMoveNextButton.Text = "toolStripButton3";
            this.myMoveNextButton.ToolTipText = "Move To Next";
            this.myMoveNextButton.Click += new System.EventHandler(this.myMoveNextButton_Click);
            // 
            // myMoveLastButton
            // 
            this.myMoveLastButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.myMoveLastButton.Image = ((System.Drawing.Image)(resources.GetObject("myMoveLastButton.Image")));
            this.myMoveLastButton.ImageTransparentColor = System.Drawing.Color.Black;
            this.myMoveLastButton.Name = "myMoveLastButton";
            this.myMoveLastButton.Size = new System.Drawing.Size(23, 22);
            this.myMoveLastButton.Text = "toolStripButton4";
            this.myMoveLastButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.myMoveLastButton.ToolTipText = "Move to Last";
            this.myMoveLastButton.Click += new System.EventHandler(this.myMoveLastButton_Click);
            // 
            // myVerticalHeader
            // 
            this.myVerticalHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.myVerticalHeader.Location = new System.Drawing.Point(12, 58);
            this.myVerticalHeader.Name = "myVerticalHeader";
            this.myVerticalHeader.Size = new System.Drawing.Size(80, 321);
            this.myVerticalHeader.TabIndex = 2;
            this.myVerticalHeader.TabStop = false;
            // 
            // myHeader
            // 
            this.myHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myHeader.Location = new System.Drawing.Point(98, 28);
            this.myHeader.Name = "myHeader";
            this.myHeader.Size = new System.Drawing.Size(695, 24);
            this.myHeader.TabIndex = 3;
            this.myHeader.TabStop = false;
            // 
            // myCanvas
            // 
            this.myCanvas.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myCanvas.Location = new System.Drawing.Point(98, 58);
            this.myCanvas.Name = "myCanvas";
            this.myCanvas.Size = new System.Drawing.Size(695, 321);
            this.myCanvas.TabIndex = 4;
            this.myCanvas.TabStop = false;
            this.myCanvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.myCanvas_MouseMove);
            // 
            // myCloseButton
            // 
            this.myCloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.myCloseButton.Location = new System.Drawing.Point(12, 402);
            this.myCloseButton.Name = "myCloseButton";
            this.myCloseButton.Size = new System.Drawing.Size(75, 23);
            this.myCloseButton.TabIndex = 6;
            this.myCloseButton.Text = "Close";
            this.myCloseButton.UseVisualStyleBackColor = true;
            this.myCloseButton.Click += new System.EventHandler(this.myCloseButton_Click);
            // 
            // myHScrollBar
            // 
            this.myHScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myHScrollBar.Location = new System.Drawing.Point(98, 382);
            this.myHScrollBar.Name = "myHScrollBar";
            this.myHScrollBar.Size = new System.Drawing.Size(695, 17);
            this.myHScrollBar.TabIndex = 7;
            this.myHScrollBar.ValueChanged += new System.EventHandler(this.myHScrollBar_ValueChanged);
            // 
            // myVScrollBar
            // 
            this.myVScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myVScrollBar.Location = new System.Drawing.Point(796, 58);
            this.myVScrollBar.Name = "myVScrollBar";
            this.myVScrollBar.Size = new System.Drawing.Size(17, 321);
            this.myVScrollBar.TabIndex = 8;
            this.myVScrollBar.ValueChanged += new System.EventHandler(this.myVScrollBar_ValueChanged);
            // 
            // WinFrm_AllocationDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(822, 437);
            this.Controls.Add(this.myVScrollBar);
            this.Controls.Add(this.myHScrollBar);
            this.Controls.Add(this.myCloseButton);
            this.Controls.Add(this.myCanvas);
            this.Controls.Add(this.myHeader);
            this.Controls.Add(this.myVerticalHeader);
            this.Controls.Add(this.myToolStrip);
            this.Name = "WinFrm_AllocationDebug";
            this.Text = "Allocation Debugger";
            this.Resize += new System.EventHandler(this.WinFrm_AllocationDebug_Resize);
            this.myToolStrip.ResumeLayout(false);
            this.myToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.myVerticalHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.myHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.myCanvas)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
