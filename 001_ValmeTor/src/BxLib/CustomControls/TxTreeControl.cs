/*
 * Draws a tree with columns itself, keeping its nodes in nested lists under Nodes. Adding a node
 * or changing Expanded calls RefreshLayout, which flattens the expanded part of the tree into
 * myVisibleRows and sizes the scroll area from it. OnPaint draws the header and then one RowHeight
 * row per entry of myVisibleRows. HitTest maps mouse points back to a row and column with the same
 * constants, so drawing and hit testing must change together. Clicks go, in this order, to the
 * expand slot, the check box slot, the yellow link arrow and selection; mouse moves swap the
 * tooltip row by row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BxLib.CustomControls
{
    /// <summary>What a tree column shows: the cell text, or the image of ImageList whose index the cell text holds (-1: none).</summary>
    public enum TxTreeControlColumnType
    {
        Text,
        Image
    }

    /// <summary>
    /// Raised by YellowArrowClick with the clicked row's node and the index of the column whose
    /// arrow was hit.
    /// </summary>
    public class TxTreeControlEventArgs : EventArgs
    {
        public TxTreeControlEventArgs(TxTreeControlNode node, int columnID)
        {
            Node = node;
            ColumnID = columnID;
        }

        public TxTreeControlNode Node { get; private set; }
        /// <summary>Index of the column, in the order of AddColumn.</summary>
        public int ColumnID { get; private set; }
    }

    /// <summary>The child nodes of a tree node (or the root nodes of the tree).</summary>
    public class TxTreeControlNodeCollection : List<TxTreeControlNode>
    {
        private readonly TxTreeControl myTree;
        private readonly TxTreeControlNode myParent;

        /// <summary>
        /// The tree's own root collection passes a null parent, so root nodes get Parent null and
        /// Level 0.
        /// </summary>
        internal TxTreeControlNodeCollection(TxTreeControl tree, TxTreeControlNode parent)
        {
            myTree = tree;
            myParent = parent;
        }

        /// <param name="selectedImageIndex">Image shown while the node is selected; -1: imageIndex.</param>
        /// <param name="texts">The cell texts, one per column.</param>
        public TxTreeControlNode AddNode(int imageIndex, string toolTip, int selectedImageIndex, params string[] texts)
        {
            TxTreeControlNode node = new TxTreeControlNode(myTree, myParent, imageIndex, selectedImageIndex, texts);
            node.ToolTip = toolTip;
            Add(node);
            // Calling AddNode, rather than the inherited List Add, is what makes the new row
            // appear. Each call flattens the whole tree again.
            myTree.RefreshLayout();
            return node;
        }

        public TxTreeControlNode AddNode(int imageIndex, int selectedImageIndex, params string[] texts)
        {
            return AddNode(imageIndex, null, selectedImageIndex, texts);
        }
    }

    public class TxTreeControlNode
    {
        private readonly TxTreeControl myTree;
        private readonly string[] myTexts;
        private bool myExpanded;
        private bool myChecked;

        internal TxTreeControlNode(TxTreeControl tree, TxTreeControlNode parent, int imageIndex, int selectedImageIndex, string[] texts)
        {
            myTree = tree;
            Parent = parent;
            ImageIndex = imageIndex;
            SelectedImageIndex = selectedImageIndex;
            // A null texts array becomes an empty one, so GetText returns "" for every column.
            myTexts = texts ?? new string[0];
            Nodes = new TxTreeControlNodeCollection(tree, this);
        }

        public TxTreeControlNode Parent { get; private set; }
        public TxTreeControlNodeCollection Nodes { get; private set; }
        public int ImageIndex { get; set; }
        public int SelectedImageIndex { get; set; }
        public string ToolTip { get; set; }

        public int Level
        {
            // Walks up the Parent chain, so the depth is computed on every call. For example, a
            // child of a child of a root node returns 2.
            get { return Parent == null ? 0 : Parent.Level + 1; }
        }

        public bool Expanded
        {
            get { return myExpanded; }
            // Changing Expanded rebuilds the visible rows. A node's children only show if every
            // ancestor is expanded as well, since AddVisible stops at collapsed nodes.
            set { myExpanded = value; myTree.RefreshLayout(); }
        }

        public bool Checked
        {
            get { return myChecked; }
            // Toggling the check box does not change which rows are shown, so a repaint is enough.
            set { myChecked = value; myTree.Invalidate(); }
        }

        /// <summary>The text of the cell in the given column; "" past the node's texts.</summary>
        public string GetText(int columnID)
        {
            // With texts {"A", null}, GetText(1) returns "" and GetText(5) returns "".
            return columnID >= 0 && columnID < myTexts.Length ? myTexts[columnID] ?? "" : "";
        }
    }

    /// <summary>
    /// A tree with columns, drawn by the control itself: each visible node is a row with an
    /// expand box, an image and one cell per column. Columns of a linked object show the yellow
    /// link arrow; a click on it raises YellowArrowClick.
    /// </summary>
    public class TxTreeControl : UserControl
    {
        public delegate void BxTreeControlEvent(object sender, TxTreeControlEventArgs e);

        /// <summary>
        /// OnPaint, HitTest and RefreshLayout all rely on these fixed sizes. Indent serves as one
        /// tree level, the expand box slot and the check box slot alike.
        /// </summary>
        private const int RowHeight = 18;
        private const int HeaderHeight = 20;
        private const int Indent = 16;
        private const int ArrowWidth = 10;

        private class Column
        {
            public string Caption;
            public string ToolTip;
            public StringAlignment Alignment;
            public int Width;
            /// <summary>
            /// lf_None means the column draws no arrow and raises no YellowArrowClick.
            /// </summary>
            public SAPbouiCOM.BoLinkedObject LinkedObject;
            public TxTreeControlColumnType Type;
        }

        private readonly List<Column> myColumns = new List<Column>();
        /// <summary>
        /// The rows on screen, in order. Index n is drawn at y = HeaderHeight + n*RowHeight, which
        /// is how HitTest finds a row.
        /// </summary>
        private readonly List<TxTreeControlNode> myVisibleRows = new List<TxTreeControlNode>();
        private readonly ToolTip myToolTip = new ToolTip();
        private TxTreeControlNode mySelectedNode;
        /// <summary>
        /// The node the tooltip was last set for, so SetToolTip runs only when the pointer moves to
        /// another row.
        /// </summary>
        private TxTreeControlNode myToolTipNode;

        public event BxTreeControlEvent YellowArrowClick;

        public TxTreeControl()
        {
            Nodes = new TxTreeControlNodeCollection(this, null);
            DoubleBuffered = true;
            // Scroll bars come from AutoScrollMinSize, which RefreshLayout sets.
            AutoScroll = true;
            BackColor = Color.White;
        }

        public TxTreeControlNodeCollection Nodes { get; private set; }
        public ImageList ImageList { get; set; }
        public bool CanSelectNode { get; set; }
        public bool ShowCheckboxes { get; set; }
        public bool DoubleClickExpandOrCollapse { get; set; }

        public TxTreeControlNode SelectedNode
        {
            get { return mySelectedNode; }
            // Setting the node repaints the tree; CanSelectNode only controls selection by mouse
            // click.
            set { mySelectedNode = value; Invalidate(); }
        }

        public void AddColumn(string caption, string toolTip, StringAlignment alignment, int width, SAPbouiCOM.BoLinkedObject linkedObject = SAPbouiCOM.BoLinkedObject.lf_None, TxTreeControlColumnType type = TxTreeControlColumnType.Text)
        {
            myColumns.Add(new Column { Caption = caption, ToolTip = toolTip, Alignment = alignment, Width = width, LinkedObject = linkedObject, Type = type });
            RefreshLayout();
        }

        internal void RefreshLayout()
        {
            // Rebuilt from scratch each time. For example, two root nodes, the first expanded with
            // three children, give 5 rows and a minimum height of 20+5*18 = 110; the minimum width
            // is the sum of the column widths.
            myVisibleRows.Clear();
            AddVisible(Nodes);
            int width = 0;
            foreach (Column c in myColumns)
                width += c.Width;
            AutoScrollMinSize = new Size(width, HeaderHeight + myVisibleRows.Count * RowHeight);
            Invalidate();
        }

        private void AddVisible(TxTreeControlNodeCollection nodes)
        {
            // Depth first, so each expanded node's rows follow it directly.
            foreach (TxTreeControlNode node in nodes)
            {
                myVisibleRows.Add(node);
                if (node.Expanded)
                    AddVisible(node.Nodes);
            }
        }

        /// <summary>Left edge of the first column's text: room for the level indent, the expand box, the check box and the image.</summary>
        private int TreeTextLeft(TxTreeControlNode node)
        {
            // For example, at level 1 with check boxes shown and 16-pixel images: 16+16+16+18 =
            // 66.
            return node.Level * Indent + Indent + (ShowCheckboxes ? Indent : 0) + (ImageList != null ? ImageList.ImageSize.Width + 2 : 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // AutoScrollPosition is zero or negative, so shifting by it lets all the drawing below
            // use content coordinates.
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            int x = 0;
            foreach (Column c in myColumns)
            {
                Rectangle r = new Rectangle(x, 0, c.Width, HeaderHeight);
                g.FillRectangle(SystemBrushes.Control, r);
                g.DrawRectangle(SystemPens.ControlDark, r);
                DrawText(g, c.Caption, r, c.Alignment, FontStyle.Bold);
                x += c.Width;
            }
            int y = HeaderHeight;
            foreach (TxTreeControlNode node in myVisibleRows)
            {
                // After the header loop, x holds the total column width; the highlight is drawn at
                // least as wide as the client area.
                if (node == mySelectedNode)
                    g.FillRectangle(SystemBrushes.Highlight, new Rectangle(0, y, Math.Max(x, ClientSize.Width), RowHeight));
                int left = node.Level * Indent;
                // The expand box is drawn only for nodes with children. It always shows a minus,
                // and a collapsed node also gets a vertical bar, which turns it into a plus.
                if (node.Nodes.Count > 0)
                {
                    Rectangle box = new Rectangle(left + 3, y + 4, 9, 9);
                    g.FillRectangle(Brushes.White, box);
                    g.DrawRectangle(Pens.Gray, box);
                    g.DrawLine(Pens.Black, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                    if (!node.Expanded)
                        g.DrawLine(Pens.Black, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                }
                left += Indent;
                if (ShowCheckboxes)
                {
                    ControlPaint.DrawCheckBox(g, left + 1, y + 3, 12, 12, node.Checked ? ButtonState.Checked : ButtonState.Normal);
                    left += Indent;
                }
                if (ImageList != null)
                {
                    // SelectedImageIndex is used only while the node is selected and only when it
                    // is 0 or greater; an index outside ImageList draws nothing.
                    int image = node == mySelectedNode && node.SelectedImageIndex >= 0 ? node.SelectedImageIndex : node.ImageIndex;
                    if (image >= 0 && image < ImageList.Images.Count)
                        g.DrawImage(ImageList.Images[image], left, y + 1);
                }
                x = 0;
                for (int i = 0; i < myColumns.Count; i++)
                {
                    Column c = myColumns[i];
                    // The first column's text starts after the tree decorations. If these reach
                    // past the column's right edge, the cell width is clamped to 0.
                    int textLeft = i == 0 ? TreeTextLeft(node) : x;
                    Rectangle cell = new Rectangle(textLeft, y, Math.Max(0, x + c.Width - textLeft), RowHeight);
                    string text = node.GetText(i);
                    if (c.Type == TxTreeControlColumnType.Image)
                    {
                        int index;
                        // An image cell shows ImageList.Images[n] for the cell text "n". Text that
                        // does not parse, or an index out of range, draws nothing.
                        if (ImageList != null && int.TryParse(text, out index) && index >= 0 && index < ImageList.Images.Count)
                            g.DrawImage(ImageList.Images[index], cell.Left + 2, y + 1);
                    }
                    else
                    {
                        // The arrow is drawn only for non-empty text; OnMouseClick makes the same
                        // test before raising YellowArrowClick.
                        if (c.LinkedObject != SAPbouiCOM.BoLinkedObject.lf_None && text.Length > 0)
                        {
                            DrawYellowArrow(g, new Rectangle(cell.Left + 1, y + 4, ArrowWidth, RowHeight - 8));
                            // The text moves right past the arrow by ArrowWidth+2 = 12 pixels.
                            cell = new Rectangle(cell.Left + ArrowWidth + 2, y, Math.Max(0, cell.Width - ArrowWidth - 2), RowHeight);
                        }
                        DrawText(g, text, cell, c.Alignment, FontStyle.Regular, node == mySelectedNode);
                    }
                    x += c.Width;
                }
                y += RowHeight;
            }
        }

        private void DrawText(Graphics g, string text, Rectangle r, StringAlignment alignment, FontStyle style, bool selected = false)
        {
            // A font is created and disposed on every call, in the control's font with the given
            // style.
            using (Font f = new Font(Font, style))
            using (StringFormat sf = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
                g.DrawString(text ?? "", f, selected ? SystemBrushes.HighlightText : SystemBrushes.ControlText, r, sf);
        }

        private static void DrawYellowArrow(Graphics g, Rectangle r)
        {
            // Seven points form a right-pointing arrow, with a shaft over the middle third of the
            // height and a head from the horizontal midpoint to the right edge.
            Point[] arrow = { new Point(r.Left, r.Top + r.Height / 3), new Point(r.Left + r.Width / 2, r.Top + r.Height / 3), new Point(r.Left + r.Width / 2, r.Top),
                new Point(r.Right, r.Top + r.Height / 2), new Point(r.Left + r.Width / 2, r.Bottom), new Point(r.Left + r.Width / 2, r.Bottom - r.Height / 3), new Point(r.Left, r.Bottom - r.Height / 3) };
            g.FillPolygon(Brushes.Gold, arrow);
            g.DrawPolygon(Pens.DarkGoldenrod, arrow);
        }

        /// <summary>The node and column under a point of the client area (node null: none).</summary>
        private TxTreeControlNode HitTest(Point p, out int column, out int xInColumn)
        {
            // This undoes the paint transform, turning client coordinates into content
            // coordinates.
            p = new Point(p.X - AutoScrollPosition.X, p.Y - AutoScrollPosition.Y);
            column = -1;
            xInColumn = 0;
            int row = (p.Y - HeaderHeight) / RowHeight;
            // This test must come before row is used. Integer division truncates toward zero, so a
            // point in the header at Y=10 gives (10-20)/18 = 0, which would wrongly be the first
            // row.
            if (p.Y < HeaderHeight || row >= myVisibleRows.Count)
                return null;
            int x = 0;
            for (int i = 0; i < myColumns.Count; i++)
            {
                // A point right of the last column leaves column at -1 but still returns the node
                // of that row.
                if (p.X >= x && p.X < x + myColumns[i].Width)
                {
                    column = i;
                    xInColumn = p.X - x;
                }
                x += myColumns[i].Width;
            }
            return myVisibleRows[row];
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int column, xInColumn;
            TxTreeControlNode node = HitTest(e.Location, out column, out xInColumn);
            if (node == null)
                return;
            // The expand slot is [level*16, level*16+16) in column 0. For example, at level 2,
            // xInColumn 35 lies in [32,48) and toggles Expanded.
            int treeLeft = node.Level * Indent;
            if (column == 0 && xInColumn >= treeLeft && xInColumn < treeLeft + Indent)
            {
                node.Expanded = !node.Expanded;
                return;
            }
            // The check box slot is the next Indent pixels, and it counts only while check boxes
            // are shown.
            if (column == 0 && ShowCheckboxes && xInColumn >= treeLeft + Indent && xInColumn < treeLeft + 2 * Indent)
            {
                node.Checked = !node.Checked;
                return;
            }
            if (column >= 0 && myColumns[column].LinkedObject != SAPbouiCOM.BoLinkedObject.lf_None && node.GetText(column).Length > 0)
            {
                // The arrow zone runs from the cell's text start to 12 pixels past it, with both
                // ends included. In column 0 that start is TreeTextLeft, in other columns the
                // column's left edge.
                int arrowLeft = column == 0 ? TreeTextLeft(node) : 0;
                if (xInColumn >= arrowLeft && xInColumn <= arrowLeft + ArrowWidth + 2)
                {
                    if (YellowArrowClick != null)
                        YellowArrowClick(this, new TxTreeControlEventArgs(node, column));
                    // A hit on the arrow returns without selecting the node, whether or not
                    // YellowArrowClick has a handler.
                    return;
                }
            }
            if (CanSelectNode)
                SelectedNode = node;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int column, xInColumn;
            TxTreeControlNode node = HitTest(e.Location, out column, out xInColumn);
            // A double click toggles only nodes that have children, and only when
            // DoubleClickExpandOrCollapse is on.
            if (node != null && DoubleClickExpandOrCollapse && node.Nodes.Count > 0)
                node.Expanded = !node.Expanded;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int column, xInColumn;
            TxTreeControlNode node = HitTest(e.Location, out column, out xInColumn);
            if (node != myToolTipNode)
            {
                myToolTipNode = node;
                // A null node, such as a point over the header or below the last row, clears the
                // tooltip.
                myToolTip.SetToolTip(this, node == null ? null : node.ToolTip);
            }
        }
    }
}
