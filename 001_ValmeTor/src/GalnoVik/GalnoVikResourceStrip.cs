/*
 * Draws a Gantt strip of resource rows with their shift cells, operation bars, operations moved in
 * the undo state and, for work centers, arrows between linked production orders. It also lets the
 * user drag an operation onto another shift. DrawHeader walks the resource records, storing each
 * visible row's top in myResourcesToDraw and each row's vertical middle in myResourceArrowTops.
 * DrawData then reads both maps to paint the rows and arrows, and fills myActionRectangles with
 * hit areas for clicks, tooltips and drop tests. A drag runs through MouseDown, a 2-second timer,
 * MouseMove and MouseUp, which share the dragged operation, its source shift, the mouse location
 * and the list of droppable work centers. A drop is stored as a GalnoVikRelocatedElement in the
 * undo handler's current state, and the next paint shows it in place of the original bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using SAPbouiCOM;
using BxLib;

namespace GalnoVik
{
  public partial class GalnoVikResourceStrip : GalnoVikStrip
  {
    /// <summary>
    /// Maps each resource code to its row top in pixels, only for rows DrawHeader found inside the
    /// clip area. DrawData paints only these rows. The map is cleared and refilled on every header
    /// paint, so a duplicate resource code would make Add throw.
    /// </summary>
    protected Dictionary<string, int> myResourcesToDraw;
    /// <summary>
    /// Maps each resource code to the vertical middle of its row. It is filled for every record,
    /// including zero-height and off-screen rows, so arrow ends can be placed by DrawData and
    /// CountCoordinates even when the row itself is not painted.
    /// </summary>
    protected Dictionary<string, int> myResourceArrowTops;

    /// <summary>
    /// The operation picked up in MouseDown. While myIsDragging is true, it is drawn under the
    /// mouse and left out of its normal place.
    /// </summary>
    protected GalnoVikOperationRecord myDraggedItem;
    /// <summary>
    /// The shift under the mouse when the button went down. A drag starts only if both this and
    /// myDraggedItem are set, and CanDropDraggedItem compares its Code with the target shift's
    /// Code.
    /// </summary>
    protected GalnoVikShiftRecord myDraggedShiftRecord;

    protected bool myIsDragging; // Ez jelöli, hogy éppen draggolunk

    protected Timer myDragTimer; // Ez a timer akkor indul el, amikor az egérgombot lenyomjuk és segít eldönteni, hogy draggolunk vagy szimplán kattolgatunk
    protected Timer myScrollBarMoveTimer; // Ez a timer egy ablakon kívülre húzott elemnél segít folyamatosabban handlezni az ablakgördítést
    /// <summary>
    /// The last mouse position from MouseMove, in client coordinates. It can lie outside the
    /// control, and the scroll timer uses that to choose the scroll direction.
    /// </summary>
    protected Point myMouseLocation;

    /// <summary>
    /// Maps each shift state to its fill, border and hatch. DrawData indexes the map directly, so a
    /// state with no entry would throw KeyNotFoundException.
    /// </summary>
    protected static Dictionary<GalnoVikShiftState, ResourceStateStyle> theResourceStateStyles;
    /// <summary>
    /// Builds the style table once for all instances. Each Extra state shares its back and border
    /// colours with its Normal twin and differs only by a white hatch. Normal states pass
    /// Color.Transparent and so get no hatch. Unavailable is the only entry with a black hatch, and
    /// both multi-allocated states are grey.
    /// </summary>
    static GalnoVikResourceStrip()
    {
      theResourceStateStyles = new Dictionary<GalnoVikShiftState, ResourceStateStyle>();
      theResourceStateStyles.Add(GalnoVikShiftState.Unavailable, new ResourceStateStyle(Color.Yellow, Color.Black, Color.Black, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.ExtraClosed, new ResourceStateStyle(Color.FromArgb(0xE0, 0xE0, 0xE0), Color.Gray, Color.White, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.ExtraEmpty, new ResourceStateStyle(Color.FromArgb(0xD0, 0xFF, 0xD0), Color.FromArgb(0x80, 0xFF, 0x80), Color.White, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.ExtraPlanned, new ResourceStateStyle(Color.FromArgb(0xD0, 0xD0, 0xFF), Color.FromArgb(0x80, 0x80, 0xFF), Color.White, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.ExtraRecommended, new ResourceStateStyle(Color.FromArgb(0xFF, 0xFF, 0xB0), Color.FromArgb(0xFF, 0xFF, 0x80), Color.White, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.ExtraRecommendedVirtual, new ResourceStateStyle(Color.FromArgb(0xFF, 0xC4, 0x00), Color.FromArgb(0xFF, 0xC4, 0x80), Color.White, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.ExtraReleased, new ResourceStateStyle(Color.FromArgb(0xFF, 0xD0, 0xD0), Color.FromArgb(0xFF, 0x80, 0x80), Color.White, HatchStyle.WideUpwardDiagonal));

      theResourceStateStyles.Add(GalnoVikShiftState.NormalClosed, new ResourceStateStyle(Color.FromArgb(0xE0, 0xE0, 0xE0), Color.Gray, Color.Transparent, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.NormalEmpty, new ResourceStateStyle(Color.FromArgb(0xD0, 0xFF, 0xD0), Color.FromArgb(0x80, 0xFF, 0x80), Color.Transparent, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.NormalPlanned, new ResourceStateStyle(Color.FromArgb(0xD0, 0xD0, 0xFF), Color.FromArgb(0x80, 0x80, 0xFF), Color.Transparent, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.NormalRecommended, new ResourceStateStyle(Color.FromArgb(0xFF, 0xFF, 0xB0), Color.FromArgb(0xFF, 0xFF, 0x80), Color.Transparent, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.NormalRecommendedVirtual, new ResourceStateStyle(Color.FromArgb(0xFF, 0xC4, 0x00), Color.FromArgb(0xFF, 0xC4, 0x80), Color.Transparent, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.NormalReleased, new ResourceStateStyle(Color.FromArgb(0xFF, 0xD0, 0xD0), Color.FromArgb(0xFF, 0x80, 0x80), Color.Transparent, HatchStyle.WideUpwardDiagonal));

      theResourceStateStyles.Add(GalnoVikShiftState.NormalMultiAllocated, new ResourceStateStyle(Color.FromArgb(0xC4, 0xC4, 0xC4), Color.FromArgb(0x7A, 0x7A, 0x7A), Color.Transparent, HatchStyle.WideUpwardDiagonal));
      theResourceStateStyles.Add(GalnoVikShiftState.ExtraMultiAllocated, new ResourceStateStyle(Color.FromArgb(0xC4, 0xC4, 0xC4), Color.FromArgb(0x7A, 0x7A, 0x7A), Color.White, HatchStyle.WideUpwardDiagonal));
    }

    /// <summary>
    /// Holds the brush and pen for one shift state, so they are created once in the static
    /// constructor and reused on every paint.
    /// </summary>
    protected class ResourceStateStyle
    {
      protected SolidBrush myBackBrush;
      protected Pen myBorderPen;
      protected HatchBrush myHatchBrush;
      protected bool myHasHatch;
      /// <summary>
      /// A semi-transparent white shared by all styles, laid over the upper half of a cell as a
      /// sheen.
      /// </summary>
      protected static SolidBrush theGlowBrush = new SolidBrush(Color.FromArgb(0x60, Color.White));
      public ResourceStateStyle(Color backColor, Color borderColor, Color hatchColor, HatchStyle hatchStyle)
      {
        myBackBrush = new SolidBrush(backColor);
        myBorderPen = new Pen(borderColor);
        // Color.Transparent means "no hatch". Any other colour creates a HatchBrush with a
        // transparent background, so the fill shows between the hatch lines.
        myHasHatch = !hatchColor.Equals(Color.Transparent);
        if (myHasHatch)
          myHatchBrush = new HatchBrush(hatchStyle, hatchColor, Color.Transparent);
      }
      /// <summary>
      /// Paints in layers: fill, sheen, hatch, then border, which keeps the border visible over the
      /// hatch. Example: a 100×34 rectangle at (10,20) gets a sheen rectangle at (12,22), 96 wide
      /// and 15 high.
      /// </summary>
      public void Draw(Graphics graphics, Rectangle rectangle)
      {
        graphics.FillRectangle(myBackBrush, rectangle);
        // Cells narrower than 6 px skip the sheen, because width minus 4 would leave at most 1 px.
        if (rectangle.Width >= 6)
        {
          Rectangle glowRect = new Rectangle(rectangle.Left + 2, rectangle.Top + 2, rectangle.Width - 4, rectangle.Height / 2 - 2);
          graphics.FillRectangle(theGlowBrush, glowRect);
        }
        if (myHasHatch)
          graphics.FillRectangle(myHatchBrush, rectangle);
        graphics.DrawRectangle(myBorderPen, rectangle);
      }
    }

    /// <summary>
    /// Passed to each record's GetHeaderString, so arguments {0} and {1} appear on two lines of the
    /// row header.
    /// </summary>
    public string HeaderFormatString = "{0}" + Environment.NewLine + "{1}";

    protected Point myLastRightClickLocation = new Point(0, 0);

    /// <summary>
    /// When set, the operation whose BxID equals this shift's OperationID gets a blue 4 px border
    /// in DrawOperationBar.
    /// </summary>
    protected GalnoVikShiftRecord myMarkedShiftRecord = null;

    public GalnoVikResourceStrip()
    {
      // Both maps are created before InitializeComponent, so they exist before any handler wired
      // there can run.
      myResourcesToDraw = new Dictionary<string, int>();
      myResourceArrowTops = new Dictionary<string, int>();

      InitializeComponent();

      myDragTimer = new Timer();
      // Holding the left button for 2000 ms over an operation starts a drag. Releasing earlier
      // stops the timer in MouseUp, so the press stays an ordinary click.
      myDragTimer.Interval = 2000;
      myDragTimer.Tick += new EventHandler(OnDragTimerTick);

      myScrollBarMoveTimer = new Timer();
      // While a dragged item is outside the control, this scrolls every 100 ms instead of only
      // when the mouse moves.
      myScrollBarMoveTimer.Interval = 100;
      myScrollBarMoveTimer.Tick += new EventHandler(OnScrollBarMoveTimerTick);
    }

    /// <summary>
    /// Moves each scroll bar one twentieth of its LargeChange per tick, toward the side the mouse
    /// has left by. Example: with LargeChange 400 and the mouse above the control, scrollBarSteps
    /// is 20 and Value drops by 20. The horizontal and vertical checks are independent, so a corner
    /// position scrolls both bars.
    /// </summary>
    private void OnScrollBarMoveTimerTick(object sender, EventArgs e)
    {
      int scrollBarSteps = 0;
      int timeLineScrollBarSteps = 0;

      if(myMouseLocation.X < 0)
        timeLineScrollBarSteps = ParentGantt.TimeLineScrollBar.LargeChange / 20;
      if(myMouseLocation.X > Width)
        timeLineScrollBarSteps = -ParentGantt.TimeLineScrollBar.LargeChange / 20;
      if(myMouseLocation.Y < 0)
        scrollBarSteps = VerticalScrollBar.LargeChange / 20;
      if(myMouseLocation.Y > Height)
        scrollBarSteps = -VerticalScrollBar.LargeChange / 20;

      // A positive step lowers Value and a negative step raises it. The result is clamped to
      // Minimum below and to Maximum − LargeChange above, but never below 0.
      if(scrollBarSteps != 0)
      {
        int newVal = VerticalScrollBar.Value - scrollBarSteps;

        if(newVal < VerticalScrollBar.Minimum)
          newVal = VerticalScrollBar.Minimum;
        if(newVal > VerticalScrollBar.Maximum - VerticalScrollBar.LargeChange)
          newVal = Math.Max(0, VerticalScrollBar.Maximum - VerticalScrollBar.LargeChange);

        VerticalScrollBar.Value = newVal;
      }

      // The timeline bar belongs to the parent Gantt, so dragging past the left or right edge
      // scrolls the time axis shared with it.
      if(timeLineScrollBarSteps != 0)
      {
        int newVal = ParentGantt.TimeLineScrollBar.Value - timeLineScrollBarSteps;

        if(newVal < ParentGantt.TimeLineScrollBar.Minimum)
          newVal = ParentGantt.TimeLineScrollBar.Minimum;
        if(newVal > ParentGantt.TimeLineScrollBar.Maximum - ParentGantt.TimeLineScrollBar.LargeChange)
          newVal = Math.Max(0, ParentGantt.TimeLineScrollBar.Maximum - ParentGantt.TimeLineScrollBar.LargeChange);

        ParentGantt.TimeLineScrollBar.Value = newVal;
      }
    }

    /// <summary>
    /// Sets the vertical range to the summed row heights, then chooses a new top. When the layout
    /// state is being restored, the top is the sum of heights of the rows before the stored first
    /// resource code. Example: two visible 40 px rows before it give 80. If the code is not found,
    /// the sum of all rows is taken and then clamped. Otherwise the current Value is kept.
    /// </summary>
    public override void RecalculateVerticalScrollBar()
    {
      VerticalScrollBar.Minimum = 0;
      VerticalScrollBar.Maximum = Math.Max(0, GetMaximumHeight());

      int newTop = 0;
      if(ParentGantt.LayoutState.RestoreState)
      {
        string newTopRefWC = ParentGantt.LayoutState.GetStripLayoutState(StripType).FirstResourceCode;
        if(ParentGantt != null)
        {
          for(int i = 0; i < ResourceRecordCount; i++)
          {
            GalnoVikIResourceRecord record = GetResourceRecordByIndex(i);

            if(record.Code == newTopRefWC)
              break;
            newTop += GetResourceHeight(record);
          }
        }
      }
      else
        newTop = VerticalScrollBar.Value;

      if(newTop < 0)
        VerticalScrollBar.Value = 0;
      // The upper bound is Maximum − LargeChange but not less than 0, so a list shorter than one
      // page ends up at 0.
      if(newTop > VerticalScrollBar.Maximum - VerticalScrollBar.LargeChange)
        newTop = Math.Max(0, VerticalScrollBar.Maximum - VerticalScrollBar.LargeChange);

      VerticalScrollBar.Value = newTop;
    }


    /// <summary>
    /// Lays rows out from top to bottom, starting at startPositionY plus the clip top. Rows with
    /// height 0 take no space. For each row that meets the clip, it records the top in
    /// myResourcesToDraw and, when rowHeader is true, paints the header bar and registers an
    /// OpenResource hit area. DrawData relies on the maps filled here.
    /// </summary>
    protected override void DrawHeader(PaintEventArgs e, int startPositionX, int startPositionY, bool rowHeader, Size canvasSize, bool wholeBars, bool isPrinting)
    {
      if(ParentGantt != null)
      {
        myResourcesToDraw.Clear();
        myResourceArrowTops.Clear();

        int top = startPositionY + e.ClipRectangle.Top;
        Rectangle stripRect = new Rectangle(e.ClipRectangle.Left + 20,
          e.ClipRectangle.Top, HeaderWidth, canvasSize.Height);

        bool isFirst = true;
        for(int i = 0; i < ResourceRecordCount; i++)
        {
          GalnoVikIResourceRecord record = GetResourceRecordByIndex(i);
          int recHeight = GetResourceHeight(record);

          // Stored before the visibility checks so every record, hidden ones included, has an
          // arrow position. A zero-height row gets the top of the next visible row.
          myResourceArrowTops.Add(record.Code, top + recHeight / 2);
          if(recHeight > 0)
          {
            // A row is drawn when its top is not below the canvas bottom and its bottom is not
            // above the clip top. Example: with clip top 0 and canvas height 400, a 40 px row at
            // top 380 is drawn, but a row at 420 is not.
            if((top <= canvasSize.Height + e.ClipRectangle.Top) && !(e.ClipRectangle.Top > top + recHeight))
            {
              // The first drawn row is saved as the layout's first resource, which
              // RecalculateVerticalScrollBar uses to restore the scroll position. During a restore
              // the saved value is left unchanged.
              if(isFirst && !ParentGantt.LayoutState.RestoreState)
              {
                ParentGantt.LayoutState.GetStripLayoutState(StripType).FirstResourceCode = record.Code;
                isFirst = false;
              }
              Rectangle recHeaderRect = new Rectangle(e.ClipRectangle.Left
                + 20, top, HeaderWidth, recHeight);
              if(rowHeader)
              {
                Rectangle mousableRect;
                DrawLinearGradientBar(e.Graphics, record.GetHeaderString(HeaderFormatString), recHeaderRect,
                  stripRect, ParentGantt.GetColorByType(TxColorType.ColorLinearGradient_ResourceStrip_Upper),
                  ParentGantt.GetColorByType(TxColorType.ColorLinearGradient_ResourceStrip_Border),
                  ParentGantt.GetColorByType(TxColorType.ColorLinearGradient_ResourceStrip_Text),
                  ContentAlignment.BottomLeft, false, true, out mousableRect);
                DrawExpandOrCollapseIcon(e.Graphics, record, top);
                // The hit area carries the resource code as Parameter. OnActionRectangleClicked
                // uses it to open the matching resource form.
                myActionRectangles.Add(new GalnoVikActionRectangle(mousableRect, GalnoVikAction.OpenResource, "", record.Code, null));
              }
              myResourcesToDraw.Add(record.Code, top);
            }
            top += recHeight;
          }
        }
      }
    }

    /// <summary>
    /// A hook for subclasses to draw a row's expand or collapse icon at the given top; it draws
    /// nothing here.
    /// </summary>
    protected virtual void DrawExpandOrCollapseIcon(Graphics graphics, GalnoVikIResourceRecord record, int top)
    {
    }

    /// <summary>
    /// Calculates the height of the record.
    /// </summary>
    public virtual int GetResourceHeight(GalnoVikIResourceRecord record)
    {
      // Rows are a fixed 40 px high, or 0 px when the data hides the resource. A zero height
      // removes the row from layout, from the scroll range and from drawing.
      if(!ParentGantt.Data.IsResourceVisible(ResourceType, record.Code))
        return 0;
      else
        return 40;
    }

    /// <summary>
    /// Do not use it too much because it calls GetResourceHeight
    /// </summary>
    public virtual bool IsResourceVisible(GalnoVikIResourceRecord record)
    {
      // A height above zero is the only test, so a subclass that overrides GetResourceHeight also
      // changes visibility.
      return GetResourceHeight(record) > 0;
    }
    /// <summary>
    /// Only calls IsResourceVisible(record)
    /// </summary>
    public virtual bool IsResourceVisible(int index)
    {
      return IsResourceVisible(GetResourceRecordByIndex(index));
    }

    /// <summary>
    /// Returns with the full work center list height. It caches nothing, so don't call frequently, use mostly for scrollbar adjust
    /// </summary>
    /// <returns>The full work center list height</returns>
    public override int GetMaximumHeight()
    {
      int result = 0;
      // Without a ParentGantt, the height is 0.
      if(ParentGantt != null)
      {
        for(int i = 0; i < ResourceRecordCount; i++)
        {
          result += GetResourceHeight(GetResourceRecordByIndex(i));
        }
      }
      return result;
    }

    /// <summary>
    /// For each row DrawHeader marked, paints a white background, the shift cells inside the
    /// visible time window, the operation bars on them, and the operations relocated to this row in
    /// the undo state. For work centers it also draws order-link arrows. Pins and the dragged item
    /// are painted after all rows, so they lie on top. Hit areas are collected per row in
    /// tempActions and then appended to myActionRectangles.
    /// </summary>
    protected override void DrawData(PaintEventArgs e, int startPositionX, int startPositionY, bool rowHeader, Size canvasSize, bool wholeBars, bool isPrinting)
    {
      if(ParentGantt != null)
      {
        // Groups the undo state's relocated operations by their target resource, so each row can
        // look up only its own. The key comparer comes from BxCoreUtility.
        Dictionary<string, List<GalnoVikRelocatedElement>> opsToAddPerResource =
          new Dictionary<string, List<GalnoVikRelocatedElement>>(BxLibCore.BxCoreUtility.DictionaryEqualityComparer);

        GalnoVikUndoStateItem calcedUndoStateItem = ParentGantt.Data.UndoHandler.CurrentUndoStateItem;
        foreach(GalnoVikRelocatedElement item in calcedUndoStateItem.Items.Values)
        {
          List<GalnoVikRelocatedElement> opsToAdd;
          if(!opsToAddPerResource.TryGetValue(item.ResourceCode, out opsToAdd))
          {
            opsToAdd = new List<GalnoVikRelocatedElement>();
            opsToAddPerResource.Add(item.ResourceCode, opsToAdd);
          }
          opsToAdd.Add(item);
        }

        // The BxID of the operation being dragged, or null. Bars with this ID are skipped, because
        // the dragged copy is drawn at the mouse instead.
        string calcedDraggedOperationBxID = (myIsDragging && myDraggedItem != null) ? myDraggedItem.BxID : null;

        // clipWidth is the x where the data area starts: past the 20 px margin and the header
        // width when rowHeader is true, otherwise at the clip's left edge.
        int clipWidth = e.ClipRectangle.Left + (rowHeader ? 20 + HeaderWidth : 0);
        int dataWidth = e.ClipRectangle.Width - clipWidth + e.ClipRectangle.Left;

        // The width stops one pixel before EndDateTime, so nothing is painted after the plan's end
        // even when the clip is wider.
        Rectangle visiblePartOfCanvas = new Rectangle(clipWidth, e.ClipRectangle.Top,
          Math.Min(e.ClipRectangle.Width, DateTimeToScreenPixel(EndDateTime, startPositionX, rowHeader) - clipWidth + e.ClipRectangle.Left - 1), canvasSize.Height);

        // The time range that fits in the data area. Shifts are tested against it before any pixel
        // math.
        DateTime visibleBeginTime = ScreenPixelToDateTime(clipWidth - e.ClipRectangle.Left, startPositionX, rowHeader);
        DateTime visibleEndTime = ScreenPixelToDateTime(clipWidth - e.ClipRectangle.Left + dataWidth - 1, startPositionX, rowHeader);

        List<PinDescriptor> pinsToDraw = new List<PinDescriptor>();
        List<GalnoVikActionRectangle> tempActions = new List<GalnoVikActionRectangle>();
        foreach(KeyValuePair<string, int> drawnResource in myResourcesToDraw)
        {
          e.Graphics.SetClip(visiblePartOfCanvas);

          int top = drawnResource.Value;
          GalnoVikIResourceRecord resourceRecord = GetResourceRecordByKey(drawnResource.Key);
          int height = GetResourceHeight(resourceRecord);

          // Egy darabos háttérnek van értelme inkább
          e.Graphics.FillRectangle(Brushes.White, new Rectangle(clipWidth, top, dataWidth, height - 1));

          List<KeyValuePair<Rectangle, GalnoVikShiftRecord>> operationBarAndShiftsToDraw = new List<KeyValuePair<Rectangle, GalnoVikShiftRecord>>();
          // Először megrajzoljuk a szeletet...
          foreach(KeyValuePair<string, GalnoVikShiftRecord> pair in resourceRecord.Shifts)
          {
            // An overlap test with inclusive ends, so a shift that only touches the window edge is
            // still drawn.
            if(pair.Value.BeginDateTime <= visibleEndTime && visibleBeginTime <= pair.Value.EndDateTime)
            {
              int left = DateTimeToScreenPixel(pair.Value.BeginDateTime, startPositionX, rowHeader) + e.ClipRectangle.Left;
              // Cells are at least 8 px wide, so very short shifts stay visible and can be hit.
              // Trimming 1 px leaves a gap between adjacent shifts.
              int recWidth = Math.Max(8, DateTimeToScreenPixel(pair.Value.EndDateTime, startPositionX, rowHeader) + e.ClipRectangle.Left - left - 1);
              Rectangle workShiftRect = new Rectangle(left, top + 2, recWidth, height - 6);

              GalnoVikShiftState stateForStyle = pair.Value.State;
              bool shouldDrawShift = true;
              // When a limited shift's operation has been moved in the undo state, its cell is
              // shown in the matching empty state and its bar is suppressed, so the slot looks
              // free. Closed, unavailable, empty and multi-allocated states keep their own style.
              if(!pair.Value.IsUnlimited
                && pair.Value.OperationID != null
                && calcedUndoStateItem.Items.ContainsKey(pair.Value.OperationID))
              {
                switch(stateForStyle)
                {
                  case GalnoVikShiftState.NormalPlanned:
                  case GalnoVikShiftState.NormalReleased:
                  case GalnoVikShiftState.NormalRecommended:
                  case GalnoVikShiftState.NormalRecommendedVirtual: stateForStyle = GalnoVikShiftState.NormalEmpty; break;
                  case GalnoVikShiftState.ExtraPlanned:
                  case GalnoVikShiftState.ExtraReleased:
                  case GalnoVikShiftState.ExtraRecommended:
                  case GalnoVikShiftState.ExtraRecommendedVirtual: stateForStyle = GalnoVikShiftState.ExtraEmpty; break;
                }
                shouldDrawShift = false;
              }

              theResourceStateStyles[stateForStyle].Draw(e.Graphics, workShiftRect);
              // The hit area for the shift. Its ArrayParameter holds the shift key, the shift
              // record and the shown state, in that order, and MouseDown and CanDropDraggedItem
              // read them back by index.
              tempActions.Add(new GalnoVikActionRectangle(Rectangle.Intersect(workShiftRect, visiblePartOfCanvas), GalnoVikAction.NothingResource,
                string.Format("{1}{0}{2}-{0}{3}", Environment.NewLine, BxPPSLocalization.L.ResourceManager.GetString(stateForStyle.ToString()), Formatter.DateTimeToString(pair.Value.BeginDateTime), Formatter.DateTimeToString(pair.Value.EndDateTime)), null,
                pair.Key, pair.Value, stateForStyle));
              // A bar is queued only for a shift with an operation ID, or for an unlimited shift
              // with at least one operation.
              if(shouldDrawShift && 
                (!BxLibCore.BxCoreUtility.IsEmpty(pair.Value.OperationID)
                 || pair.Value.IsUnlimited && pair.Value.OperationIDs.Length != 0))
                operationBarAndShiftsToDraw.Add(new
                  KeyValuePair<Rectangle, GalnoVikShiftRecord>(workShiftRect, pair.Value));
            }
          }

          // This second pass paints every bar after all shift cells of the row, so no later cell
          // covers a bar.
          foreach(KeyValuePair<Rectangle, GalnoVikShiftRecord> item in operationBarAndShiftsToDraw)
          {
            if(!item.Value.IsUnlimited)
            {
              GalnoVikOperationRecord operationRecord = ParentGantt.Data.Operations[item.Value.OperationID];
              if(calcedDraggedOperationBxID != operationRecord.BxID)
              {
                string themeBarToolTip = string.Format("{0} ({1}){2}{3} ({4})", operationRecord.ProductCode,
                  operationRecord.ProductName, Environment.NewLine, operationRecord.Code, operationRecord.Name);

                if(resourceRecord.IsExpanded)
                {
                  // The theme bar is opaque when no production orders are highlighted or this
                  // order is one of them. Other orders fade to alpha 0x70.
                  int themeAlpha = (ParentGantt.Data.Parameters.HighlightedProductionOrderDocNums.Count == 0
                                    || ParentGantt.Data.Parameters.HighlightedProductionOrderDocNums.Contains(operationRecord.ProductionOrderDocNum))
                                   ? 0xFF : 0x70;
                  // The theme bar is 30×130 px and starts 4 px left of the shift cell, 10 px below
                  // the row top. It is drawn only for expanded rows.
                  Rectangle themeBarRect = new Rectangle(item.Key.Left - 4, top + 10, 30, 130);
                  DrawBar(e.Graphics, themeBarToolTip, themeBarRect, visiblePartOfCanvas,
                    5,
                    Color.FromArgb(themeAlpha, Color.WhiteSmoke),
                    Color.FromArgb(themeAlpha, Color.Black),
                    Color.FromArgb(themeAlpha, Color.White),
                    Color.FromArgb(themeAlpha, Color.Black),
                    ContentAlignment.TopCenter, DashStyle.Solid, 1f, false, true);
                }

                // The bar is 20 px high with its bottom 10 px above the row bottom. In a default
                // 40 px row, it starts at top + 10.
                Rectangle opBarRect = new Rectangle(item.Key.Left, top + height - 20 - 10,
                                  item.Key.Width, 20);
                // The shift's own state is passed on, which decides whether DrawOperationBar makes
                // the bar clickable.
                DrawOperationBar(e, opBarRect, visiblePartOfCanvas, pinsToDraw, tempActions, item.Value, operationRecord, item.Value.State);
              }
            }
            else if(resourceRecord.IsExpanded)
            {
              // An unlimited shift holds parallel arrays (OperationIDs, TimeFroms, TimeTos,
              // States, ArrangedUnlimitedSubShifts) indexed by j. Each sub-operation gets its own
              // state cell and bar, drawn only in expanded rows. Sub-operations that are being
              // dragged or have been relocated are skipped.
              for (int j = 0; j < item.Value.OperationIDs.Length; j++)
              {
                GalnoVikOperationRecord operationRecord = ParentGantt.Data.Operations[item.Value.OperationIDs[j]];
                if ((calcedDraggedOperationBxID != operationRecord.BxID)
                  && !(calcedUndoStateItem.Items.ContainsKey(operationRecord.BxID)))
                {
                  string themeBarToolTip = string.Format("{0} ({1}){2}{3} ({4})", operationRecord.ProductCode, 
                    operationRecord.ProductName, Environment.NewLine, operationRecord.Code, operationRecord.Name);
                  int left = DateTimeToScreenPixel(item.Value.TimeFroms[j], startPositionX, rowHeader) + e.ClipRectangle.Left;
                  int recWidth = Math.Max(8, DateTimeToScreenPixel(item.Value.TimeTos[j], startPositionX, rowHeader) + e.ClipRectangle.Left - left - 1);
                  // Rows of an unlimited shift stack upward from the bottom bar position, 40 px
                  // apart. Example: with UnlimitedRowCount 3, sub-row 2 is lowest and sub-row 0 is
                  // 80 px higher. This requires a GalnoVikWorkCenterRecord whenever a shift is
                  // unlimited.
                  Rectangle opBarRect = new Rectangle(left, top + height - 20 - 10 - 40 * ((resourceRecord as GalnoVikWorkCenterRecord).UnlimitedRowCount - 1 - item.Value.ArrangedUnlimitedSubShifts[j]),
                      recWidth, 20);
                  // The state cell is the bar plus 5 px above and 5 px below, painted before the
                  // bar so it sits underneath.
                  Rectangle stateRect = new Rectangle(opBarRect.Left, opBarRect.Top - 5, opBarRect.Width, opBarRect.Height + 10);
                  e.Graphics.SetClip(visiblePartOfCanvas);
                  theResourceStateStyles[item.Value.States[j]].Draw(e.Graphics, stateRect);
                  e.Graphics.ResetClip();
                  // This uses a plain Nothing action rather than NothingResource, so these cells
                  // serve only for tooltips and are never found as drop targets.
                  tempActions.Add(new GalnoVikActionRectangle(Rectangle.Intersect(stateRect, visiblePartOfCanvas), GalnoVikAction.Nothing,
                    string.Format("{1}{0}{2}-{0}{3}", Environment.NewLine, BxPPSLocalization.L.ResourceManager.GetString(item.Value.States[j].ToString()), Formatter.DateTimeToString(item.Value.TimeFroms[j]), Formatter.DateTimeToString(item.Value.TimeTos[j])), null, null));
                  DrawOperationBar(e, opBarRect, visiblePartOfCanvas, pinsToDraw, tempActions, item.Value, operationRecord, item.Value.States[j]);
                }                  
              }
            }

            // Clears the clip set for the row, so later drawing of relocated items starts
            // unclipped.
            e.Graphics.ResetClip();
          }
          List<GalnoVikRelocatedElement> opsToAdd;
          if(opsToAddPerResource.TryGetValue(drawnResource.Key, out opsToAdd))
          {
            foreach(GalnoVikRelocatedElement op in opsToAdd)
            {
              if(op.OperationRecord.BxID != calcedDraggedOperationBxID)
              {
                int left = DateTimeToScreenPixel(op.DateTimeFrom, startPositionX, rowHeader) + e.ClipRectangle.Left;
                // A relocated bar goes 10 px below the row top, or to the normal bar position when
                // the row is expanded.
                int top2 = top + 10;
                if(resourceRecord.IsExpanded)
                {
                  top2 = top + height - 20 - 10;
                }
                // The Graphics' current clip bounds are passed as the clip for the bar.
                Rectangle opBarRect = DrawRelocatededItem(e.Graphics, op.OperationRecord, false, left, top2, Rectangle.Round(e.Graphics.ClipBounds));
                string toolTipId = CreateToolTipTextForOperation(op.OperationRecord);
                // Uses the same OpenProductionOrderOperation parameter order as DrawOperationBar
                // ([0] doc num, [1] BxID, [2] record), so a relocated bar can be double-clicked or
                // dragged again.
                tempActions.Add(new GalnoVikActionRectangle(opBarRect, GalnoVikAction.OpenProductionOrderOperation, toolTipId, null, op.OperationRecord.ProductionOrderDocNum, op.OperationRecord.BxID, op.OperationRecord));
              }
            }
          }

          e.Graphics.SetClip(visiblePartOfCanvas);
          e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
          // Arrows are drawn only in a work-center strip, and only when the selected MTO scenario
          // exists in the data.
          if(ResourceType == GalnoVikResourceType.WorkCenter)
          {
            if(!string.IsNullOrEmpty(ParentGantt.SelectedMTOScenario) && ParentGantt.Data.MTOScenarios.ContainsKey(ParentGantt.SelectedMTOScenario))
            {
              GalnoVikMTORecord tempMtoScen = ParentGantt.Data.MTOScenarios[ParentGantt.SelectedMTOScenario];
              using(Pen pathOfInfluencePen = new Pen(Brushes.Black, 5f))
              {
                using(Pen pathOfInfluenceMyPen = new Pen(Brushes.White, 3f))
                {
                  using(Pen pathOfInfluenceNotMyPen = new Pen(Brushes.Red, 3f))
                  {
                    // Each entry links a child production order to its parent, or to null. An
                    // arrow runs from the child's end to the parent's begin, and only when both
                    // ends are known and both work centers have arrow positions.
                    foreach(KeyValuePair<int, int?> item in tempMtoScen.ChildParentProductionOrders)
                    {
                      if(item.Value.HasValue && tempMtoScen.ProductionOrderEnds.ContainsKey(item.Key)
                        && tempMtoScen.ProductionOrderBegins.ContainsKey(item.Value.Value))
                      {
                        GalnoVikMTORecord.WorkCenterDateTimePair fromSource = tempMtoScen.ProductionOrderEnds[item.Key];
                        GalnoVikMTORecord.WorkCenterDateTimePair toSource = tempMtoScen.ProductionOrderBegins[item.Value.Value];

                        if(myResourceArrowTops.ContainsKey(fromSource.WorkCenterCode))
                        {
                          if(myResourceArrowTops.ContainsKey(toSource.WorkCenterCode))
                          {
                            // Links whose parent begins before the data period or whose child ends
                            // after it are skipped.
                            if(toSource.DateTime < ParentGantt.Data.BeginDateTime
                              || fromSource.DateTime > ParentGantt.Data.EndDateTime)
                            {
                              continue;
                            }
                            Point from = CountCoordinates(fromSource, true, rowHeader, startPositionX, e.ClipRectangle.Left);
                            Point to = CountCoordinates(toSource, false, rowHeader, startPositionX, e.ClipRectangle.Left);
                            // distance picks between a curve and a straight line. The control
                            // points stick out horizontally, so the curve leaves and enters the
                            // ends flat.
                            double distance = Math.Sqrt(Math.Pow(from.X - to.X, 2) + Math.Pow(from.Y - to.Y, 2));
                            // Example: from (100,50) to (400,130) gives a horizontal gap of 300,
                            // so the offset is 200. The distance is about 310, above 48, so a
                            // Bezier is drawn with control points (300,50) and (200,130). Offsets
                            // below 48 are raised to 48.
                            int widerPointX = (Math.Abs(to.X - from.X) * 2) / 3;
                            if(widerPointX < 48)
                              widerPointX = 48;
                            if(distance > 48)
                            {
                              e.Graphics.DrawBezier(pathOfInfluencePen, from, Point.Add(from, new Size(widerPointX, 0)), Point.Add(to, new Size(-widerPointX, 0)), to);
                              // The 5 px black line is drawn first, then a 3 px coloured line
                              // inside it. The colour is red when the start lies more than 12 px
                              // right of the end, meaning the parent begins before the child
                              // finishes, and white otherwise.
                              e.Graphics.DrawBezier(from.X > to.X + 12 ? pathOfInfluenceNotMyPen : pathOfInfluenceMyPen, from, Point.Add(from, new Size(widerPointX, 0)), Point.Add(to, new Size(-widerPointX, 0)), to);
                            }
                            else
                            {
                              e.Graphics.DrawLine(pathOfInfluencePen, from, to);
                              e.Graphics.DrawLine(from.X > to.X + 12 ? pathOfInfluenceNotMyPen : pathOfInfluenceMyPen, from, to);
                            }
                            // The arrowhead is a black triangle, 12 px long and 14 px tall,
                            // pointing right from the end point. A slightly smaller filled shape
                            // in the line colour is drawn inside it.
                            e.Graphics.FillPolygon(Brushes.Black, new PointF[] { new PointF(to.X + 12, to.Y),
                              new PointF(to.X + 1, to.Y - 7),
                              new PointF(to.X + 1, to.Y + 7) });
                            e.Graphics.FillPolygon(from.X > to.X + 12 ? Brushes.Red : Brushes.White, new PointF[] { new PointF(to.X + 12 - 1, to.Y),
                              new PointF(to.X + 2, to.Y - 6),
                              new PointF(to.X + 2, to.Y - 2),
                              new PointF(to.X, to.Y - 2),
                              new PointF(to.X, to.Y + 2),
                              new PointF(to.X + 2, to.Y + 2),
                              new PointF(to.X + 2, to.Y + 6)});
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          // Reversing puts hit areas added later, which were painted on top, earlier in
          // myActionRectangles. The searches in MouseDown and CanDropDraggedItem stop at the first
          // match, so they find the topmost area.
          for(int k = 0; k < tempActions.Count; k++)
          { // direkt a sorrend miatt kell, hogy lentről visszafelé menjen végig
            myActionRectangles.Add(tempActions[tempActions.Count - 1 - k]);
          }
          tempActions.Clear();
        }

        // Pins from all rows are painted after every row, so no later row background covers them.
        foreach(PinDescriptor pinDescriptor in pinsToDraw)
        {
          e.Graphics.DrawImage(pinDescriptor.Highlighted ? myPinImage : myTransparentPinImage,
                               pinDescriptor.Left, pinDescriptor.Top);
        }

        // The dragged copy follows the mouse. The tooltip text is cleared and its timer stopped,
        // so no tooltip appears during a drag.
        if(myIsDragging && myDraggedItem != null)
        {
          DrawRelocatededItem(e.Graphics, myDraggedItem, true, myMouseLocation.X, myMouseLocation.Y, ClientRectangle);
          myToolTipText = "";
          if(myToolTipTimer.Enabled)
            myToolTipTimer.Stop();
        }
      }
    }

    /// <summary>
    /// Returns the screen point where an arrow starts (isEnd) or ends. The dragged operation uses
    /// the mouse position. A relocated operation uses its new start time and target row. Any other
    /// operation uses its own date and work-center row. Ends of moved items shift 200 px right, the
    /// width of a relocated bar, and starts shift 12 px left to leave room for the arrowhead.
    /// Example: a relocated start at pixel 300 gives X 288.
    /// </summary>
    private Point CountCoordinates(GalnoVikMTORecord.WorkCenterDateTimePair item, bool isEnd, bool rowHeader, int startPositionX, int cliptRectangleLeft)
    {
      Point result = new Point();
      if(myDraggedItem != null && myDraggedItem.BxID == item.OperationID)
      {
        result.X = myMouseLocation.X + (isEnd ? 200 : -12);
        result.Y = myMouseLocation.Y + 10;
      }
      else
      {
        result.X = DateTimeToScreenPixel(item.DateTime, startPositionX, rowHeader) + cliptRectangleLeft - (isEnd ? 0 : 12);
        // Y is the row middle that DrawHeader stored for the work center.
        result.Y = myResourceArrowTops[item.WorkCenterCode];
        // A relocation in the current undo state overrides the original position, so arrows follow
        // moved operations.
        foreach(GalnoVikRelocatedElement element in ParentGantt.Data.UndoHandler.CurrentUndoStateItem.Items.Values)
        {
          if(element.OperationRecord.BxID == item.OperationID)
          {
            result.X = DateTimeToScreenPixel(element.DateTimeFrom, startPositionX, rowHeader) + cliptRectangleLeft + (isEnd ? 200 : -12);
            result.Y = myResourceArrowTops[element.ResourceCode];
            break;
          }
        }
      }
      return result;
    }

    
    /// <summary>
    /// Draws a 200×20 bar labelled with the doc num and operation code, for example "1234/10". The
    /// dragged copy adds the rounded start time for its X, as in "1234/10 (14:30)", and uses lower
    /// alpha. The date for a non-dragged bar is computed but never shown. Returns the rectangle
    /// from DrawBar, which callers use as the hit area.
    /// </summary>
    private Rectangle DrawRelocatededItem(Graphics graphics, GalnoVikOperationRecord operationRecord, bool dragged, int left, int top, Rectangle clipRectangle)
    {
      DateTime date = dragged ? ScreenPixelToDateTime(left, StartPosition, true) : DateTime.Today;
      date = RoundDateTime(date);
      string text = operationRecord.ProductionOrderDocNum.ToString() + "/" + operationRecord.Code + (dragged ? " (" + date.ToString("HH:mm") + ")" : "");
      int width = 200;
      Color bg = Color.FromArgb(dragged ? 170 : 255, 0x00, 0x00, 0x00);
      Color bord = Color.FromArgb(dragged ? 85 : 170, 0xFF, 0xFF, 0xFF);
      Color txtCol = Color.FromArgb(dragged ? 85 : 170, 0x00, 0x00, 0x00);
      return DrawBar(graphics, text, new Rectangle(left, top, width, 20),
        clipRectangle, 1, bord, bg, bord, txtCol, ContentAlignment.MiddleCenter, DashStyle.Solid, 1f, false, false);
    }

    /// <summary>
    /// Cuts the time down to the grid of the current time scale, rather than rounding to nearest,
    /// and always drops seconds. Example with Minutes15: 14:37:42 becomes 14:30:00, and with Day it
    /// becomes midnight. Scales without a case keep hour and minute.
    /// </summary>
    private DateTime RoundDateTime(DateTime date)
    {
      int hour = date.Hour;
      int minute = date.Minute;
      switch(ParentGantt.TimeScale)
      {
        case GalnoVikTimeScale.Day: hour = 0; minute = 0; break;
        case GalnoVikTimeScale.Hour: minute = 0; break;
        case GalnoVikTimeScale.HalfAnHour: minute = minute / 30 * 30; break;
        case GalnoVikTimeScale.Minutes20: minute = minute / 20 * 20; break;
        case GalnoVikTimeScale.Minutes15: minute = minute / 15 * 15; break;
        case GalnoVikTimeScale.Minutes10: minute = minute / 10 * 10; break;
        case GalnoVikTimeScale.Minutes5: minute = minute / 5 * 5; break;
      }
      return new DateTime(date.Year, date.Month, date.Day, hour, minute, 0);
    }

    private Color InvertColor(Color color)
    {
      // XOR with 255 flips each RGB channel and keeps alpha. Example: (0x70,0xB0,0xB0,0xB0)
      // becomes (0x70,0x4F,0x4F,0x4F).
      return Color.FromArgb(color.A, (color.R ^ 255), (color.G ^ 255), (color.B ^ 255));
    }

    /// <summary>
    /// Paints one operation bar with its fill, label, border and optional progress line. It also
    /// adds a hit area when the shift state allows it, and queues a pin when the operation is
    /// pinned. Highlighting, colouring, label text and the hit-area action all follow
    /// ParentGantt.Options and the highlight parameters.
    /// </summary>
    private void DrawOperationBar(PaintEventArgs e, Rectangle opBarRect, Rectangle clipRect, List<PinDescriptor> pinsToDraw, List<GalnoVikActionRectangle> tempActions, GalnoVikShiftRecord shiftRecord, GalnoVikOperationRecord opRecord, GalnoVikShiftState state)
    {
      bool isOperationHighlighted = ParentGantt.Data.Parameters.HighlightedProductionOrderDocNums.Count == 0
                                    || ParentGantt.Data.Parameters.HighlightedProductionOrderDocNums.Contains(opRecord.ProductionOrderDocNum);
      // A selected MTO scenario overrides the production-order filter: only operations of that
      // scenario are highlighted.
      if(!string.IsNullOrEmpty(ParentGantt.SelectedMTOScenario))
        isOperationHighlighted = opRecord.MTOScenarioCode == ParentGantt.SelectedMTOScenario;
      // A grey, semi-transparent fill is used for non-highlighted operations. It is also kept when
      // Coloring matches none of the cases below.
      Color opShapeBackgroundColor = Color.FromArgb(0x70, 0xB0, 0xB0, 0xB0);
      if(isOperationHighlighted)
      {
        // The colour maps are indexed directly by the operation's doc num, product, project or
        // scenario code.
        switch(ParentGantt.Options.Coloring)
        {
          case GalnoVikOptions.OperationColorings.ByProductionOrder:
            opShapeBackgroundColor = ParentGantt.Data.ProductionOrderDocNumberColorReference[opRecord.ProductionOrderDocNum];
            break;
          case GalnoVikOptions.OperationColorings.ByProduct:
            opShapeBackgroundColor = ParentGantt.Data.ItemCodeColorReference[opRecord.ProductCode];
            break;
          case GalnoVikOptions.OperationColorings.ByProdejct:
            opShapeBackgroundColor = ParentGantt.Data.ProjectColorReference[opRecord.ProjectCode];
            break;
          case GalnoVikOptions.OperationColorings.ByMTOScenario:
            opShapeBackgroundColor = ParentGantt.Data.MTOColorReference[opRecord.MTOScenarioCode];
            break;
        }
      }
      // Highlighted bars take black or white text, whichever contrasts with the fill. Others use
      // translucent black.
      Color opFontForeBrush = isOperationHighlighted ? GetForeColorFromBackColor(opShapeBackgroundColor)
                                                     : Color.FromArgb(0x90, Color.Black);

      string fontText = "";
      switch(ParentGantt.Options.OperationLabelKind)
      {
        case GalnoVikOptions.OperationLabelKinds.ProductionOrderDocNum:
          fontText = GetDocumentNumberForOperation(opRecord);
          break;
        case GalnoVikOptions.OperationLabelKinds.ProductionOrderDocnumWithOperation:
          fontText = GetDocumentNumberForOperation(opRecord) + "/" + opRecord.Code;
          break;
        case GalnoVikOptions.OperationLabelKinds.Product:
          fontText = opRecord.ProductCode;
          break;
      }

      Rectangle dummyVisiblePartOfBarForClickingDeterminations;
      Rectangle opBodyRect;
      // Border priority: blue for the marked shift's operation, then red for a delayed operation,
      // else a plain black dash of width 0.
      if(myMarkedShiftRecord != null && myMarkedShiftRecord.OperationID == opRecord.BxID)
      {
        opBodyRect = DrawBar(e.Graphics, fontText, opBarRect, clipRect, 0,
          opShapeBackgroundColor, opFontForeBrush, Color.White, Color.Blue,
          ContentAlignment.MiddleCenter, DashStyle.Solid, 4f,
          false, false, false, out dummyVisiblePartOfBarForClickingDeterminations);
      }
      else if(ParentGantt.Options.ShowDelayedOperation && opRecord.DueDate < opRecord.CapacityTo)
      {
        opBodyRect = DrawBar(e.Graphics, fontText, opBarRect, clipRect,
          0, opShapeBackgroundColor, opFontForeBrush, Color.White, Color.Red,
          ContentAlignment.MiddleCenter, DashStyle.Solid, 4f,
          false, false, false, out dummyVisiblePartOfBarForClickingDeterminations);
      }
      else
      {
        opBodyRect = DrawBar(e.Graphics, fontText, opBarRect, clipRect,
          0, opShapeBackgroundColor, opFontForeBrush, Color.White, Color.Black,
          ContentAlignment.MiddleCenter, DashStyle.Custom, 0f,
          false, false, false, out dummyVisiblePartOfBarForClickingDeterminations);
      }

      if(ParentGantt.Options.ShowQuantityRatioWithinOperationBar)
      {
        int x1 = opBarRect.Left + 1;
        // Example: a 102 px bar with QuantityRatio 25 gives (100 × 25 / 100) = 25 px, so the line
        // runs from Left + 1 to Left + 26. Three 1 px lines are drawn, and the middle one uses the
        // inverted fill colour so it stands out on any background.
        int x2 = opBarRect.Left + 1 + Convert.ToInt32((decimal)(opBarRect.Width - 2) * opRecord.QuantityRatio / 100);
        using(Pen barP = new Pen(opFontForeBrush))
        using(Pen barPI = new Pen(InvertColor(opShapeBackgroundColor)))
        {
          e.Graphics.DrawLine(barP, x1, opBarRect.Top + 2, x2, opBarRect.Top + 2);
          e.Graphics.DrawLine(barPI, x1, opBarRect.Top + 3, x2, opBarRect.Top + 3);
          e.Graphics.DrawLine(barP, x1, opBarRect.Top + 4, x2, opBarRect.Top + 4);
        }
      }

      // READY TOOLTIP
      bool shouldBeClickable = false;
      // Only the listed states get a hit area. The empty and multi-allocated states from the style
      // table are not among them, so bars in those states cannot be clicked, opened or dragged.
      switch(state)
      {
        case GalnoVikShiftState.NormalPlanned:
        case GalnoVikShiftState.NormalReleased:
        case GalnoVikShiftState.NormalRecommended:
        case GalnoVikShiftState.NormalRecommendedVirtual:
        case GalnoVikShiftState.NormalClosed:
        case GalnoVikShiftState.ExtraPlanned:
        case GalnoVikShiftState.ExtraReleased:
        case GalnoVikShiftState.ExtraRecommended:
        case GalnoVikShiftState.ExtraRecommendedVirtual:
        case GalnoVikShiftState.ExtraClosed:
        case GalnoVikShiftState.Unavailable:
          shouldBeClickable = true;
          break;
      }
      string toolTipId = CreateToolTipTextForOperation(opRecord);
      if(shouldBeClickable)
      {
        // The action matches the label. The doc num goes in Parameter for OpenProductionOrder, in
        // ArrayParameter[0] for OpenProductionOrderOperation, and the product code in Parameter
        // for OpenItem. ArrayParameter[2] always holds the operation, which MouseDown reads.
        switch(ParentGantt.Options.OperationLabelKind)
        {
          case GalnoVikOptions.OperationLabelKinds.ProductionOrderDocNum:
            tempActions.Add(new GalnoVikActionRectangle(opBodyRect, GalnoVikAction.OpenProductionOrder, toolTipId, opRecord.ProductionOrderDocNum, null, null, opRecord));
            break;
          case GalnoVikOptions.OperationLabelKinds.ProductionOrderDocnumWithOperation:
            tempActions.Add(new GalnoVikActionRectangle(opBodyRect, GalnoVikAction.OpenProductionOrderOperation, toolTipId, null, opRecord.ProductionOrderDocNum, opRecord.BxID, opRecord));
            break;
          case GalnoVikOptions.OperationLabelKinds.Product:
            tempActions.Add(new GalnoVikActionRectangle(opBodyRect, GalnoVikAction.OpenItem, toolTipId, opRecord.ProductCode, null, null, opRecord));
            break;
        }
      }

      // A non-numeric BxID counts as 0. A negative numeric BxID is pinned either by its own flag
      // or by VirtualProdOrderPinningCache, while any other BxID relies on Pinned alone. The pin
      // sits 6 px above and left of the bar.
      if ((BxLibCore.BxCoreUtility.IntParseable(opRecord.BxID) ? BxLibCore.BxCoreUtility.IntParse(opRecord.BxID) : 0) < 0)
      {
        if (opRecord.Pinned || ParentGantt.Data.VirtualProdOrderPinningCache.IsPinnedOperation(opRecord.BxID))
        {
          pinsToDraw.Add(new PinDescriptor(opBarRect.Left - 6, opBarRect.Top - 6, isOperationHighlighted));
        }
      }
      else if(opRecord.Pinned)
      {
        pinsToDraw.Add(new PinDescriptor(opBarRect.Left - 6, opBarRect.Top - 6, isOperationHighlighted));
      }
    }

    private string GetDocumentNumberForOperation(GalnoVikOperationRecord opRecord)
    {
      // The MTO scenario and custom code replace the doc num only when the option is on and both
      // values are present.
      if(ParentGantt.Options.ShowMTOAndCustomCode
        && !BxLibCore.BxCoreUtility.IsEmpty(opRecord.MTOScenarioCode)
        && !BxLibCore.BxCoreUtility.IsEmpty(opRecord.CustomCode))
        return string.Format("{0} - {1}", opRecord.MTOScenarioCode, opRecord.CustomCode);
      return opRecord.ProductionOrderDocNum.ToString();
    }

    /// <summary>
    /// Builds the tooltip from the lines enabled in ParentGantt.Options, separated by newlines. A
    /// newline goes before a line only when text already exists, so there is no leading blank line.
    /// </summary>
    private string CreateToolTipTextForOperation(GalnoVikOperationRecord opRecord)
    {
      // A negative DocEntry marks a recommended order. Its doc num is shown as recommended, its
      // quantity line uses PlannedProductionOrderQuantity, and the completed and ratio lines are
      // omitted.
      bool isRecommendedOrder = opRecord.ProductionOrderDocEntry < 0;

      string toolTipText = "";

      if(isRecommendedOrder)
      {
        if(ParentGantt.Options.ShowProductionOrderDocNumOnOperationToolTip)
          toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.DocNum + ": " + BxPPSLocalization.L.Recommended + "(" + opRecord.ProductionOrderDocNum.ToString() + ")";
      }
      else if(ParentGantt.Options.ShowProductionOrderDocNumOnOperationToolTip)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.DocNum + ": " + opRecord.ProductionOrderDocNum.ToString();
      if(ParentGantt.Options.ShowMTOAndCustomCodeOnToolTip)
      {
        // Shows both codes, or only the one that is present. If both are empty, nothing is added.
        if(!BxLibCore.BxCoreUtility.IsEmpty(opRecord.MTOScenarioCode) && !BxLibCore.BxCoreUtility.IsEmpty(opRecord.CustomCode))
          toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.MTOScenario + "/" + BxPPSLocalization.L.CustomCode + ": " + string.Format("{0} - {1}", opRecord.MTOScenarioCode, opRecord.CustomCode);
        else if(BxLibCore.BxCoreUtility.IsEmpty(opRecord.MTOScenarioCode) && !BxLibCore.BxCoreUtility.IsEmpty(opRecord.CustomCode))
          toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.CustomCode + ": " + opRecord.CustomCode;
        else if(!BxLibCore.BxCoreUtility.IsEmpty(opRecord.MTOScenarioCode) && BxLibCore.BxCoreUtility.IsEmpty(opRecord.CustomCode))
          toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.MTOScenario + ": " + opRecord.MTOScenarioCode;
      }
      if(ParentGantt.Options.ShowProductCodeAndNameOnOperationToolTip)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.Product + ": " + string.Format("{0} ({1})", opRecord.ProductCode, opRecord.ProductName);
      if(ParentGantt.Options.ShowOperationCodeAndNameOnToolTip)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.Operation + ": " + string.Format("{0} ({1})", opRecord.Code, opRecord.Name);
      if(ParentGantt.Options.ShowOperationPlannedQuantityOnToolTip && !isRecommendedOrder)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.PlannedQuantity + ": " + Formatter.DecimalToString(opRecord.PlannedQty, BxNumberType.DefaultNumber); 
      if(ParentGantt.Options.ShowOperationPlannedQuantityOnToolTip & isRecommendedOrder) 
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.PlannedProductionOrderQuantity + ": " + Formatter.DecimalToString(opRecord.PlannedProductionOrderQuantity, BxNumberType.DefaultNumber);
      if(ParentGantt.Options.ShowOperationCompletedQuantityOnToolTip && !isRecommendedOrder)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.CompletedQuantity + ": " + Formatter.DecimalToString(opRecord.CompletedQty, BxNumberType.DefaultNumber);
      if(ParentGantt.Options.ShowOperationQuantityRatio && !isRecommendedOrder)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.Done + ": " + Formatter.DecimalToString(opRecord.QuantityRatio, BxNumberType.DefaultNumber) + "%";
      if(ParentGantt.Options.ShowCustomerCodeAndNameOnToolTip && opRecord.ProductionOrder != null)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.Customer + ": " + opRecord.ProductionOrder.CardCode + " - " + opRecord.ProductionOrder.CardName;
      if(ParentGantt.Options.ShowMTOInfoOnToolTip && !string.IsNullOrEmpty(opRecord.MTOScenarioCode))
      {
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.MTOScenario + ": " + opRecord.MTOScenarioCode;
        // The top order's lines are indented under the MTO line. Any doc type other than sales or
        // production throws, so the tooltip cannot be built for that operation.
        if(opRecord.TopOrder != null)
        {
          switch(opRecord.TopOrder.DocType)
          {
            case BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.vvSales:
              toolTipText += Environment.NewLine + "  " + BxPPSLocalization.L.SalesOrder + ": #" + opRecord.TopOrder.DocNum;
              toolTipText += Environment.NewLine + "    " + BxPPSLocalization.L.Customer + ": " + opRecord.TopOrder.CardCode + " - " + opRecord.TopOrder.CardName;
              break;
            case BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.vvProduction:
              toolTipText += Environment.NewLine + "  " + BxPPSLocalization.L.ProductionOrder + ": #" + opRecord.TopOrder.DocNum;
              toolTipText += Environment.NewLine + "    " + BxPPSLocalization.L.Customer + ": " + opRecord.TopOrder.CardCode + " - " + opRecord.TopOrder.CardName;
              break;
            default:
              throw new Exception(BxPPSLocalization.L.OnlySalesAndProductionOrderTypeAllowed);
          }
        }
      }
      if(ParentGantt.Options.ShowProjectCodeOnToolTip && !string.IsNullOrEmpty(opRecord.ProjectCode))
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.Project + ": " + opRecord.ProjectCode + " - " + opRecord.ProjectName;
      if(ParentGantt.Options.ShowDueDateOnToolTip)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.DueDate + ": " + (opRecord.DueDate > BxLibCore.BxCoreUtility.MIN_Date ? Formatter.DateTimeToString(opRecord.DueDate) : "");
      if(ParentGantt.Options.ShowAllocationIntervalOnToolTip)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.AllocationInterval + ": " + Formatter.DateTimeToString(opRecord.AllocationFrom) + " - " + Formatter.DateTimeToString(opRecord.AllocationTo);
      if(ParentGantt.Options.ShowCapacityIntervalOnToolTip)
        toolTipText += (toolTipText == "" ? "" : Environment.NewLine) + BxPPSLocalization.L.CapacityInterval + ": " + Formatter.DateTimeToString(opRecord.CapacityFrom) + " - " + Formatter.DateTimeToString(opRecord.CapacityTo);
      return toolTipText;
    }

    private Color GetForeColorFromBackColor(Color color)
    {
      // A weighted brightness test: the weights 11, 16 and 5 add up to 32, so the threshold 4096
      // is an average of 128. Example: white gives 8160 and black text, and pure red gives 2805
      // and white text.
      if(11 * color.R + 16 * color.G + 5 * color.B > 256 * 16)
        return Color.Black;
      return Color.White;
    }

    /// <summary>
    /// Single-click actions: OpenResource opens the resource form that matches this strip's
    /// subclass, and OpenItem opens an item through a menu activation.
    /// </summary>
    protected override void OnActionRectangleClicked(GalnoVikActionRectangle rect)
    {
      base.OnActionRectangleClicked(rect);
      if(rect.Action == GalnoVikAction.OpenResource)
      {
        if(this is GalnoVikWorkCenterStrip)
          ParentGantt.Data.App.ServiceManager.UIFactory.NewFrm_WorkCenter(rect.Parameter.ToString());
        if(this is GalnoVikToolStrip)
          ParentGantt.Data.App.ServiceManager.UIFactory.NewFrm_Tool(rect.Parameter.ToString());
        if(this is GalnoVikEmployeeStrip)
          ParentGantt.Data.App.ServiceManager.UIFactory.NewFrm_EmpResource(rect.Parameter.ToString());
      }  
      else if(rect.Action == GalnoVikAction.OpenItem)
      {
        // The item code is left in PostOffice before the menu item is activated, so the form that
        // opens can pick it up.
        ParentGantt.Data.App.ServiceManager.PostOffice.IMD_ItemToDisplayWhenIMDFormOpened =
          rect.Parameter.ToString();
        ParentGantt.Data.App.ActivateMenuItem("3073");
      }
    }

    /// <summary>
    /// Double-click actions open a production order, or one of its operations, from the parameters
    /// stored by DrawOperationBar. When the number is not positive, the product tree for the
    /// operation's product opens instead.
    /// </summary>
    protected override void OnActionRectangleDoubleClicked(GalnoVikActionRectangle rect)
    {
      base.OnActionRectangleDoubleClicked(rect);
      if(rect.Action == GalnoVikAction.OpenProductionOrder)
      {
        // Parameter holds the ProductionOrderDocNum set in DrawOperationBar. It is parsed as an
        // int, and only a positive value opens the order form.
        int docEntry = int.Parse(rect.Parameter.ToString());
        if(docEntry > 0)
        {
          ParentGantt.Data.App.ServiceManager.PostOffice.
            PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = docEntry;

          ParentGantt.Data.App.ActivateMenuItem("4369");
        }
        else
        {

          string newItemCode = (rect.ArrayParameter[2] as GalnoVikOperationRecord).ProductCode;
          ParentGantt.App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductTree, null, @newItemCode);

        }
      }
      else if(rect.Action == GalnoVikAction.OpenProductionOrderOperation)
      {
        // ArrayParameter holds [0] the doc num, [1] the operation BxID and [2] the operation
        // record.
        int documentEntry = int.Parse(rect.ArrayParameter[0].ToString());
        if(documentEntry > 0)
        {
          BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow prodOrderOpRow =
            ParentGantt.Data.App.BLLModulesManager.GetProdOrderBLLModule()
            .ProdOrderLineGetByObjEntry(ParentGantt.Data.App.DBConnectionParams, rect.ArrayParameter[1].ToString());
          // If the database returns no line for the BxID, the double-click does nothing.
          if(prodOrderOpRow != null)
          {
            // The line number and doc num go through PostOffice before the form opens, so it can
            // show the right order and line.
            ParentGantt.Data.App.ServiceManager.PostOffice.ProductionOrderOperationLineNumToShowInProductionOrderForm =
              prodOrderOpRow.VisualOrderSBO;
            ParentGantt.Data.App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened =
              int.Parse(rect.ArrayParameter[0].ToString());
            ParentGantt.App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, prodOrderOpRow.DocumentAbsoluteEntrySBO.ToString());
          }
        }
        else
        {

          string newItemCode = (rect.ArrayParameter[2] as GalnoVikOperationRecord).ProductCode;
          ParentGantt.App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductTree, null, @newItemCode);
        }
      }
    }

    /// <summary>
    /// The position and shade of one pin, gathered during row drawing and painted only after all
    /// rows.
    /// </summary>
    public class PinDescriptor
    {
      public int Left;
      public int Top;
      public bool Highlighted;
      public PinDescriptor(int left, int top, bool highlighted)
      {
        Left = left;
        Top = top;
        Highlighted = highlighted;
      }
    }

    private void GalnoVikResourceStrip_VisibleChanged(object sender, EventArgs e)
    {
      if(ParentGantt != null)
      {
        // A change in visibility changes the space the parent Gantt shares among its components,
        // so it lays them out again.
        ParentGantt.ResizeComponents();
      }
    }
    private void GalnoVikResourceStrip_MouseDown(object sender, MouseEventArgs e)
    {
      // Clears the flag OnDragTimerTick sets, so each new press starts without it.
      myDisableMouseClickForOneTime = false;
      if(IsDraggingEnabled)
      {
        if(!myIsDragging)
        {
          if(e.Button == MouseButtons.Left)
          {
            myDraggedShiftRecord = null;
            myDraggedItem = null;
            // The first search finds the shift cell under the press. The second finds an operation
            // bar and starts the drag timer. Both are needed before the tick turns the press into
            // a drag.
            foreach(GalnoVikActionRectangle item in myActionRectangles)
            {
              if(item.Rectangle.Contains(e.Location) && item.Action == GalnoVikAction.NothingResource)
              {
                myDraggedShiftRecord = item.ArrayParameter[1] as GalnoVikShiftRecord;
                break;
              }
            }
            foreach(GalnoVikActionRectangle item in myActionRectangles)
            {
              if(item.Rectangle.Contains(e.Location) && (item.Action == GalnoVikAction.OpenItem
                || item.Action == GalnoVikAction.OpenProductionOrder
                || item.Action == GalnoVikAction.OpenProductionOrderOperation)
                )
              {
                GalnoVikOperationRecord opRecord = item.ArrayParameter[2] as GalnoVikOperationRecord;

                myDraggedItem = opRecord;

                // The drag does not start yet; OnDragTimerTick decides after 2000 ms if the button
                // is still down.
                myDragTimer.Start();
                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Off in this class; a subclass that returns true enables dragging.
    /// </summary>
    protected virtual bool IsDraggingEnabled
    {
      get { return false; }
    }
    protected bool IsDragging
    {
      get { return myIsDragging; }
      set 
      { 
        if(myIsDragging != value)
        {
          myIsDragging = value;
        }
      }
    }

    /// <summary>
    /// On release, any edge scrolling stops. If a drag is running and the last move left a valid
    /// target, the drop is saved. All drag state is reset either way.
    /// </summary>
    private void GalnoVikResourceStrip_MouseUp(object sender, MouseEventArgs e)
    {
      if(myScrollBarMoveTimer.Enabled)
        myScrollBarMoveTimer.Stop();

      if(IsDraggingEnabled)
      {
        if(myIsDragging)
        {
          // MouseMove sets Cursor to Default only when CanDropDraggedItem succeeded, so the drop
          // uses the target found on the last move.
          if(Cursor == Cursors.Default && myDroppableresourceCode != null)
          {
            DateTime newbegin = ScreenPixelToDateTime(myMouseLocation.X, StartPosition, true);
            newbegin = RoundDateTime(newbegin);

            GalnoVikUndoStateItem newUndoStateItem = ParentGantt.Data.UndoHandler.CurrentUndoStateItem;
            GalnoVikRelocatedElement newRel = new GalnoVikRelocatedElement(newbegin, myDroppableresourceCode, myDraggedItem);
            // Each operation has at most one relocation in the state. Dropping it again replaces
            // the earlier one.
            if(newUndoStateItem.Items.ContainsKey(myDraggedItem.BxID))
              newUndoStateItem.Items[myDraggedItem.BxID] = newRel;
            else
              newUndoStateItem.Items.Add(myDraggedItem.BxID, newRel);
            ParentGantt.Data.UndoHandler.Add(newUndoStateItem);
            // Refreshes the Gantt's buttons after the undo state changes.
            ParentGantt.SetButtonStates();

            GalnoVikOperationRecord op = newRel.OperationRecord;
            // Negative IDs mark operations that are pinned through VirtualProdOrderPinningCache,
            // with the same allocation length. Example: 08:00–10:30 dropped at 13:00 pins
            // 13:00–15:30. A non-numeric BxID is not pinned here.
            if(BxLibCore.BxCoreUtility.IntParseable(op.BxID) && BxLibCore.BxCoreUtility.IntParse(op.BxID) < 0)
            {
              ParentGantt.Data.VirtualProdOrderPinningCache.SetPinnedOperation(op.BxID,
                newbegin, newbegin.Add(op.AllocationTo - op.AllocationFrom), null, newRel.ResourceCode);
            }
          }
          Cursor = Cursors.Default;
        }
        // Cleared even when no drag ran, so a short click leaves no pending item.
        myDraggedShiftRecord = null; myDraggedItem = null;
        myIsDragging = false;
        myDragTimer.Stop();
      }
      else
      {
        myDragTimer.Stop();
      }
    }
    /// <summary>
    /// Runs after the button has been held for 2000 ms. If both an operation and its shift were
    /// picked up, it switches to dragging, suppresses the next click and repaints. It then builds
    /// myDroppableResources from the work centers that offer the feature the operation needs.
    /// </summary>
    protected void OnDragTimerTick(object sender, EventArgs e)
    {
      if(myDraggedItem != null && myDraggedShiftRecord != null)
      {
        myIsDragging = true;
        myDisableMouseClickForOneTime = true;
        myDragTimer.Stop();
        Invalidate(true);

        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList resourceRequirements =
        ParentGantt.Data.App.BLLModulesManager.GetProdOrderBLLModule().
        ProdOrderOperationResourceRequirementsQueryByObjEntry(ParentGantt.Data.App.DBConnectionParams, myDraggedItem.BxID);

        // The feature is the one on the first resource-group requirement. With no such
        // requirement, null is passed to the work-center query.
        string featureNeeded = null;
        foreach(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow opReq in resourceRequirements)
        {
          if(opReq.ResourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.vvResourceGroup)
          {
            featureNeeded = opReq.Feature;
            break;
          }
        }
        BxPPSDataSets.BxPPSDataSet.WorkCenterDataTable enabledWorkcenters =
          ParentGantt.Data.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().
          WorkCentersQueryForFeature(ParentGantt.Data.App.DBConnectionParams, featureNeeded, true);
        // A new list is built for each drag, so targets allowed for an earlier operation do not
        // carry over.
        myDroppableResources = new List<string>();
        foreach(BxPPSDataSets.BxPPSDataSet.WorkCenterRow row in enabledWorkcenters)
        {
          myDroppableResources.Add(row.Code);
        }
      }
    }
    private void GalnoVikResourceStrip_MouseMove(object sender, MouseEventArgs e)
    {
      // Stored before anything else, because the scroll timer, CountCoordinates and the
      // dragged-item drawing all read it.
      myMouseLocation = e.Location;
      if(IsDraggingEnabled)
      {
        if(myIsDragging)
        {
          if(CanDropDraggedItem())
          {
            Cursor = Cursors.Default;
          }
          else
          {
            Cursor = Cursors.No;
          }

          // Outside the client area, the scroll timer keeps scrolling even when the mouse stops
          // moving.
          if(!ClientRectangle.Contains(e.Location))
          {
            if(!myScrollBarMoveTimer.Enabled)
              myScrollBarMoveTimer.Start();
          }
          else
          {
            if(myScrollBarMoveTimer.Enabled)
              myScrollBarMoveTimer.Stop();
          }
          // A full repaint on every move makes the dragged bar and its arrows follow the mouse.
          Invalidate(true);
        }
      }
    }
    /// <summary>
    /// Finds the first NothingResource shift cell under the mouse and stores its code, shift and
    /// state in the myDroppable fields. It returns true when that resource is droppable and the
    /// target is either the same shift the drag started from, or an empty or multi-allocated slot.
    /// </summary>
    private bool CanDropDraggedItem()
    {
      myDroppableresourceCode = null;
      myDroppableShiftRecord = null;
      foreach(GalnoVikActionRectangle item in myActionRectangles)
      {
        if(item.Rectangle.Contains(myMouseLocation) && item.Action == GalnoVikAction.NothingResource)
        {
          myDroppableresourceCode = item.ArrayParameter[0].ToString();
          myDroppableShiftRecord = item.ArrayParameter[1] as GalnoVikShiftRecord;
          // In the shown code, NothingResource hit areas are created only in DrawData, which
          // always puts a GalnoVikShiftState at index 2.
          myDroppableShiftRecordState = (GalnoVikShiftState)item.ArrayParameter[2];
          break;
        }
      }
      if(myDroppableresourceCode == null)
        return false;

      if(myDroppableResources.Contains(myDroppableresourceCode))
      {
        if(myDroppableShiftRecord.Code == myDraggedShiftRecord.Code)
        { // Ugyanarra dobja
          return true;
        }
        else if((myDroppableShiftRecordState == GalnoVikShiftState.NormalEmpty
          || myDroppableShiftRecordState == GalnoVikShiftState.ExtraEmpty
          || myDroppableShiftRecordState == GalnoVikShiftState.NormalMultiAllocated)
          || myDroppableShiftRecordState == GalnoVikShiftState.ExtraMultiAllocated)
        { // Üres kategóriákra dobhat rá
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Work-center codes built by OnDragTimerTick for the current drag; CanDropDraggedItem accepts
    /// only these.
    /// </summary>
    protected List<string> myDroppableResources;
    /// <summary>
    /// The target found by the last CanDropDraggedItem call, or null when no shift cell is under
    /// the mouse. MouseUp uses it as the relocation's resource.
    /// </summary>
    protected string myDroppableresourceCode;
    protected GalnoVikShiftRecord myDroppableShiftRecord;
    protected GalnoVikShiftState myDroppableShiftRecordState;
    #region Component Designer generated code
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
    /// Wires the visibility and mouse handlers that drive layout refresh and the whole drag
    /// sequence.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // VerticalScrollBar
      // 
      this.VerticalScrollBar.Maximum = 9;
      this.VerticalScrollBar.Size = new System.Drawing.Size(17, 54);
      // 
      // GalnoVikResourceStrip
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Name = "GalnoVikResourceStrip";
      this.VisibleChanged += new System.EventHandler(this.GalnoVikResourceStrip_VisibleChanged);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GalnoVikResourceStrip_MouseDown);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GalnoVikResourceStrip_MouseMove);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GalnoVikResourceStrip_MouseUp);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
