using System;
using System.Collections.Generic;

namespace BxLib
{
    /// <summary>
    /// Where a component goes in its parent's layout. Components are placed in rows from top to
    /// bottom: an expanding (autoplaced) component starts a new row, a full-page one closes it;
    /// the components of a row share its width. A box lays its items out in RowItemCount columns
    /// and is at least Rows item rows high.
    /// </summary>
    public enum BxLayoutCondition
    {
        HorizontalTakeProportionally,
    }

    /// <summary>A component showing rows (a grid or a matrix).</summary>
    public interface BxMultiRowUIItem
    {
        int RowCount { get; }
    }

    /// <summary>How a box places its items: side by side along the x axis, or one under the other.</summary>
    public enum ItemBoxLayoutOrientation
    {
        AlonAbscissa,
        AlonOrdinate,
    }

    public class BxLayoutConditions
    {
        public const int Spacing = 5;

        /// <param name="rowItemCount">Columns of items in the component.</param>
        /// <param name="expand">The component starts a new row below the ones before it.</param>
        /// <param name="rows">Height in item rows (BxUIComponent.RowHeight each), at least.</param>
        /// <param name="fullPage">The component takes the rest of its row; the row ends after it.</param>
        public BxLayoutConditions(int rowItemCount, bool expand, int rows, bool fullPage = false)
        {
            RowItemCount = rowItemCount;
            AutoplaceNewItems = expand;
            Rows = rows;
            LastInRow = fullPage;
        }

        public BxLayoutConditions(int rowItemCount, bool autoplaceNewItems = true, int forceNumberPerRow = 1)
            : this(rowItemCount, autoplaceNewItems, forceNumberPerRow, false)
        {
        }

        /// <summary>The form mode some forms pass as the column count (fm_OK_MODE: one column).</summary>
        public BxLayoutConditions(SAPbouiCOM.BoFormMode rowItemCount, bool expand = true, int rows = 1, bool fullPage = false)
            : this((int)rowItemCount, expand, rows, fullPage)
        {
        }

        public BxLayoutConditions(BxItemVerticalStyle style, bool expand, int rows, bool fullPage = false)
            : this(BxLayoutHeight.FillRemaining, expand, rows, fullPage)
        {
        }

        public BxLayoutConditions(BxLayoutPosition position, bool expand, int rows, bool fullPage = false)
            : this(1, expand, rows, fullPage)
        {
        }

        /// <summary>The layout in panel terms: column, new row, height in rows, rest of the row.</summary>
        public BxLayoutConditions(bool newRow, int panelColumn, int percentualWidth, bool percentualHeight)
            : this(panelColumn, newRow, percentualWidth, percentualHeight)
        {
        }

        /// <summary>The layout in grid terms: columns and rows spanned.</summary>
        public BxLayoutConditions(bool newRow, int colSpan, int rowSpan)
            : this(colSpan, newRow, rowSpan, false)
        {
        }

        /// <param name="topLayoutModeDefault">The component keeps the default layout of the top of the form; that is the only one here.</param>
        public BxLayoutConditions(int rowItemCount, bool expand, bool topLayoutModeDefault)
            : this(rowItemCount, expand, 1, false)
        {
        }

        /// <summary>A component whose height is given by a rule (BxLayoutHeight), not by a number of rows.</summary>
        /// <summary>A box whose items go in one row (AlonAbscissa) or one under the other (AlonOrdinate).</summary>
        public BxLayoutConditions(ItemBoxLayoutOrientation orientation, bool expand, int rows, bool fullPage = false)
            : this(1, expand, rows, fullPage)
        {
            Orientation = orientation;
        }

        public BxLayoutConditions(BxItemBoxOrientationEnum orientation, bool expand, int rows, bool fullPage = false)
            : this(orientation == BxItemBoxOrientationEnum.Horizontal ? ItemBoxLayoutOrientation.AlonAbscissa : ItemBoxLayoutOrientation.AlonOrdinate, expand, rows, fullPage)
        {
        }

        /// <summary>HorizontalTakeProportionally: the component shares the row's width with the others in it.</summary>
        public BxLayoutConditions(BxLayoutCondition condition)
            : this(1, true, 1, false)
        {
        }

        public BxLayoutConditions(BxLayoutHeight height, bool expand, int rows, bool fullPage = false)
            : this(1, expand, rows, fullPage)
        {
            HeightRule = height;
        }

        public int RowItemCount { get; private set; }
        public bool AutoplaceNewItems { get; private set; }
        public int Rows { get; private set; }
        public bool LastInRow { get; private set; }
        public BxLayoutHeight? HeightRule { get; private set; }
        public ItemBoxLayoutOrientation Orientation { get; private set; } = ItemBoxLayoutOrientation.AlonOrdinate;
    }

    /// <summary>Helpers every UI component shares.</summary>
    public class BxUIComponentBase
    {
        /// <summary>True for null, empty and blank texts (a field nobody filled in).</summary>
        public static bool IsEmpty(string value)
        {
            return value == null || value.Trim().Length == 0;
        }

        /// <summary>An int is empty when it holds the null integer (BxCoreUtility.NULL_Int).</summary>
        public static bool IsEmpty(int value)
        {
            return BxLibCore.BxCoreUtility.IsEmpty(value);
        }

        /// <summary>A quantity is empty when it is zero (nothing entered).</summary>
        public static bool IsEmpty(decimal value)
        {
            return value == 0m;
        }

        /// <summary>A date is empty when it holds no date (the null or the minimal date).</summary>
        public static bool IsEmpty(DateTime value)
        {
            return BxLibCore.BxCoreUtility.IsNullDate(value);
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
        public SAPbouiCOM.Form SBOForm { get { return ContainerForm.SBOForm; } }
        public SAPbouiCOM.Items SBOFormItems { get { return ContainerForm.SBOFormItems; } }
        public SAPbouiCOM.ChooseFromListCollection SBOFormChooseFromLists { get { return ContainerForm.SBOFormChooseFromLists; } }

        /// <summary>The form the component is on, for derived components that hide ContainerForm with a narrower type.</summary>
        protected BxFormUI myContainerForm { get { return ContainerForm; } }

        public virtual BxFormUI ContainerForm
        {
            get { return myParent == null ? null : myParent.ContainerForm; }
        }

        /// <summary>The pane level the component's items are shown on (0: every pane).</summary>
        public virtual int PaneLevel
        {
            get { return myParent == null ? 0 : myParent.PaneLevel; }
        }

        /// <summary>Called by the form, for each of its components, when the form has finished loading.</summary>
        public virtual void OnLoadCompleted(BxFormUI form)
        {
        }

        internal void NotifyLoadCompleted(BxFormUI form)
        {
            foreach (BxUIComponent child in myChildren)
            {
                child.OnLoadCompleted(form);
                child.NotifyLoadCompleted(form);
            }
        }

        /// <summary>Adds an item of the given type to the host form, on this component's pane; a form created from its SRF file has it already.</summary>
        protected SAPbouiCOM.Item AddSBOItem(string uid, SAPbouiCOM.BoFormItemTypes type)
        {
            BxFormUI form = ContainerForm;
            if (form == null || form.SBOForm == null)
                throw new InvalidOperationException("The component " + GetType().Name + " is not on a form.");
            SAPbouiCOM.Item item = form.CreatedFromSRFFile ? form.SBOForm.Items.Item(uid) : form.SBOForm.Items.Add(uid, type);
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
                int rows = myLayoutConditions.Rows > 0 ? myLayoutConditions.Rows : 1;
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
            int spacing = BxLayoutConditions.Spacing;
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
