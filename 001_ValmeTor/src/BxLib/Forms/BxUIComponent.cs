using System;
using System.Collections.Generic;

namespace BxLib
{
    /// <summary>
    /// Where a component goes in its parent's layout. Components are placed in rows from top to
    /// bottom: a component that is autoplaced starts a new row, one that is last in its row closes
    /// it; the components of a row share its width.
    /// </summary>
    public class BxLayoutConditions
    {
        /// <param name="height">Height in item rows (BxUIComponent.RowHeight each).</param>
        /// <param name="autoplaceNewItems">The component starts a new row below the ones before it.</param>
        /// <param name="forceNumberPerRow">Space in pixels left between this component and its neighbours.</param>
        /// <param name="lastInRow">The row ends after this component.</param>
        public BxLayoutConditions(int height, bool autoplaceNewItems = true, int forceNumberPerRow = 5, bool lastInRow = false)
        {
            Height = height;
            AutoplaceNewItems = autoplaceNewItems;
            Spacing = forceNumberPerRow;
            LastInRow = lastInRow;
        }

        public BxLayoutConditions(BxLayoutHeight height, bool autoplaceNewItems = true, int forceNumberPerRow = 5, bool lastInRow = false)
            : this((int)height, autoplaceNewItems, forceNumberPerRow, lastInRow)
        {
        }

        public int Height { get; private set; }
        public bool AutoplaceNewItems { get; private set; }
        public int Spacing { get; private set; }
        public bool LastInRow { get; private set; }
    }

    /// <summary>Helpers every UI component shares.</summary>
    public class BxUIComponentBase
    {
        /// <summary>True for null, empty and blank texts (a field nobody filled in).</summary>
        public static bool IsEmpty(string value)
        {
            return value == null || value.Trim().Length == 0;
        }
    }

    /// <summary>
    /// A part of a framework form: a box of labeled items, a tab strip, a folder pane, a grid, an
    /// ActiveX control. Each component belongs to its parent component and, through it, to the
    /// form; its host items are created on the form's host form. Layout places the components'
    /// items on the host form.
    /// </summary>
    public abstract class BxUIComponent : BxUIComponentBase
    {
        public const int RowHeight = 15;
        public const int RowGap = 1;

        private readonly BxApplication myApp;
        private readonly BxUIComponent myParent;
        private readonly BxLayoutConditions myLayoutConditions;
        private readonly List<BxUIComponent> myChildren = new List<BxUIComponent>();

        protected BxUIComponent(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions)
        {
            myApp = app;
            myParent = parent;
            myLayoutConditions = layoutConditions ?? new BxLayoutConditions(1, true, 5, true);
            if (parent != null)
                parent.myChildren.Add(this);
        }

        public BxApplication App { get { return myApp; } }
        public BxUIComponent Parent { get { return myParent; } }
        public BxLayoutConditions LayoutConditions { get { return myLayoutConditions; } }
        public IList<BxUIComponent> Children { get { return myChildren; } }

        /// <summary>The framework form the component is on.</summary>
        public virtual BxFormUI ContainerForm
        {
            get { return myParent == null ? null : myParent.ContainerForm; }
        }

        /// <summary>The pane level the component's items are shown on (0: every pane).</summary>
        public virtual int PaneLevel
        {
            get { return myParent == null ? 0 : myParent.PaneLevel; }
        }

        /// <summary>Adds an item of the given type to the host form, on this component's pane.</summary>
        protected SAPbouiCOM.Item AddSBOItem(string uid, SAPbouiCOM.BoFormItemTypes type)
        {
            BxFormUI form = ContainerForm;
            if (form == null || form.SBOForm == null)
                throw new InvalidOperationException("The component " + GetType().Name + " is not on a form.");
            SAPbouiCOM.Item item = form.SBOForm.Items.Add(uid, type);
            int pane = PaneLevel;
            if (pane != 0)
            {
                item.FromPane = pane;
                item.ToPane = pane;
            }
            return item;
        }

        /// <summary>Height the component needs for its own items, without children.</summary>
        protected virtual int PreferredHeight
        {
            get
            {
                int rows = myLayoutConditions.Height > 0 ? myLayoutConditions.Height : 1;
                return rows * (RowHeight + RowGap);
            }
        }

        /// <summary>
        /// Places the component at left/top within the given width and returns the height it takes.
        /// The base places the children in rows (see BxLayoutConditions).
        /// </summary>
        public virtual int Layout(int left, int top, int width)
        {
            return LayoutChildren(left, top, width);
        }

        protected int LayoutChildren(int left, int top, int width)
        {
            int y = top;
            List<BxUIComponent> row = new List<BxUIComponent>();
            foreach (BxUIComponent child in myChildren)
            {
                if (child.LayoutConditions.AutoplaceNewItems && row.Count > 0)
                    y = LayoutRow(row, left, y, width);
                row.Add(child);
                if (child.LayoutConditions.LastInRow)
                    y = LayoutRow(row, left, y, width);
            }
            if (row.Count > 0)
                y = LayoutRow(row, left, y, width);
            return y - top;
        }

        private static int LayoutRow(List<BxUIComponent> row, int left, int top, int width)
        {
            int spacing = 0;
            foreach (BxUIComponent c in row)
                spacing = Math.Max(spacing, c.LayoutConditions.Spacing);
            int each = (width - spacing * (row.Count - 1)) / row.Count;
            int height = 0;
            int x = left;
            foreach (BxUIComponent c in row)
            {
                height = Math.Max(height, c.Layout(x, top, each));
                x += each + spacing;
            }
            row.Clear();
            return top + height + spacing;
        }
    }
}
