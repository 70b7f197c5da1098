/*
 * Places host form items in rows inside the width its parent hands to Layout, and each Layout
 * returns the height it used. BxPushButtonGroup keeps the buttons in call order and picks a width
 * per button at layout time. BxOptionButtonGroup binds all of its check box items to one user data
 * source, so writing the data source selects the option whose ValOn matches, and Selected reads
 * back whichever box is checked. BxUIFactory only keeps the application.
 */
using System;
using System.Collections.Generic;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>Buttons in rows of `columns`, aligned left or right within the component's width.</summary>
    public class BxPushButtonGroup : BxUIComponent
    {
        /// <summary>
        /// A button is never wider than twice this, 130 pixels, however wide the group is.
        /// </summary>
        public const int ButtonWidth = 65;
        public const int BigButtonHeight = 40;

        private readonly int myColumns;
        private readonly HorizontalAlignment myAlignment;
        private readonly List<SAPbouiCOM.Item> myButtons = new List<SAPbouiCOM.Item>();
        /// <summary>
        /// Parallel to myButtons: entry i says whether button i is a high one.
        /// </summary>
        private readonly List<bool> myBig = new List<bool>();

        /// <summary>All the buttons in one row, from the left.</summary>
        public BxPushButtonGroup(BxApplication app, BxUIComponent parent)
            : this(app, parent, int.MaxValue, HorizontalAlignment.Left)
        {
        }

        public BxPushButtonGroup(BxApplication app, BxUIComponent parent, int columns, HorizontalAlignment alignment)
            : base(app, parent, new BxLayoutConditions(1, true, 1, true))
        {
            // Clamped to at least 1, so Layout never divides by zero.
            myColumns = Math.Max(1, columns);
            myAlignment = alignment;
        }

        public SAPbouiCOM.Item Add(string uid, string caption)
        {
            return Add(uid, caption, false);
        }

        /// <summary>A high button (for touch screens).</summary>
        public SAPbouiCOM.Item AddBig(string uid, string caption)
        {
            return Add(uid, caption, true);
        }

        private SAPbouiCOM.Item Add(string uid, string caption, bool big)
        {
            SAPbouiCOM.Item item = AddSBOItem(uid, BoFormItemTypes.it_BUTTON);
            ((SAPbouiCOM.Button)item.Specific).Caption = caption;
            myButtons.Add(item);
            myBig.Add(big);
            return item;
        }

        public override int Layout(int left, int top, int width)
        {
            // There are never more columns than buttons. For example, the single-row constructor
            // (int.MaxValue) with 3 buttons gives 3 columns, and with no buttons gives 1.
            int columns = Math.Min(myColumns, Math.Max(1, myButtons.Count));
            // Buttons share the width minus 5-pixel gaps. For example, width 300 with 3 columns
            // gives (300-10)/3 = 96 each and used = 298, so right alignment starts at left+2.
            int each = Math.Min(ButtonWidth * 2, (width - 5 * (columns - 1)) / columns);
            int used = columns * each + 5 * (columns - 1);
            int x0 = myAlignment == HorizontalAlignment.Right ? left + width - used
                : myAlignment == HorizontalAlignment.Center ? left + (width - used) / 2 : left;
            int y = top;
            int rowHeight = 0;
            for (int i = 0; i < myButtons.Count; i++)
            {
                // A new row starts every columns buttons, moving down by the tallest button of the
                // previous row plus 5.
                if (i > 0 && i % columns == 0)
                {
                    y += rowHeight + 5;
                    rowHeight = 0;
                }
                // A normal button is RowHeight+4 high and a big one is 40.
                int height = myBig[i] ? BigButtonHeight : RowHeight + 4;
                SAPbouiCOM.Item b = myButtons[i];
                b.Left = x0 + (i % columns) * (each + 5);
                b.Top = y;
                b.Width = each;
                b.Height = height;
                rowHeight = Math.Max(rowHeight, height);
            }
            // The height from top to the bottom of the last row; with no buttons this is 0.
            return y + rowHeight - top;
        }
    }

    /// <summary>
    /// Option buttons of which one is selected, in rows of `columns`; each option has a value and a
    /// caption, Selected is the value of the selected one. Each option item is named by its value; all are
    /// bound to the group's data source, which holds the selected value (choosing one clears the others).
    /// </summary>
    public class BxOptionButtonGroup : BxUIComponent
    {
        private readonly int myColumns;
        private readonly string myUID;
        private readonly List<string> myValues = new List<string>();
        private readonly List<SAPbouiCOM.Item> myItems = new List<SAPbouiCOM.Item>();
        private readonly string myDataSourceUID;

        public BxOptionButtonGroup(BxApplication app, BxUIComponent parent, int columns, string uid)
            : base(app, parent, new BxLayoutConditions(1, true, 1, true))
        {
            myColumns = Math.Max(1, columns);
            myUID = uid;
            // The data source's UID is "O" followed by the group UID, and it holds up to 254
            // characters.
            myDataSourceUID = "O" + uid;
            ContainerForm.CreateUserDataSource(myDataSourceUID, BoDataType.dt_SHORT_TEXT, 254);
        }

        public string UniqueID { get { return myUID; } }

        public SAPbouiCOM.Item Add(string value, string caption)
        {
            // The option's value doubles as its item UID on the form.
            SAPbouiCOM.Item item = AddSBOItem(value, BoFormItemTypes.it_CHECK_BOX);
            CheckBox option = (CheckBox)item.Specific;
            // With every box bound to the same data source and ValOn set to its own value, a box
            // shows as checked exactly when the data source holds its value.
            option.DataBind.SetBound(true, "", myDataSourceUID);
            option.Caption = caption;
            option.ValOn = value;
            option.ValOff = value; // pressing the selected option keeps it selected
            myValues.Add(value);
            myItems.Add(item);
            // The first option added becomes the selected one.
            if (myItems.Count == 1)
                Selected = value;
            return item;
        }

        /// <summary>The value of the selected option (null if none).</summary>
        public string Selected
        {
            get
            {
                // Returns the value of the first checked box in Add order.
                for (int i = 0; i < myItems.Count; i++)
                    if (((CheckBox)myItems[i].Specific).Checked)
                        return myValues[i];
                return null;
            }
            set
            {
                // Writes the data source, and the binding updates the boxes; null is stored as an
                // empty string.
                ContainerForm.SBOForm.DataSources.UserDataSources.Item(myDataSourceUID).ValueEx = value ?? "";
            }
        }

        public override int Layout(int left, int top, int width)
        {
            // Each column gets an equal share of the width, and each item is 2 pixels narrower
            // than that. For example, width 300 with 2 columns gives 150 per column and items 148
            // wide.
            int each = width / myColumns;
            for (int i = 0; i < myItems.Count; i++)
            {
                SAPbouiCOM.Item item = myItems[i];
                item.Left = left + (i % myColumns) * each;
                item.Top = top + (i / myColumns) * (RowHeight + RowGap);
                item.Width = each - 2;
                item.Height = RowHeight;
            }
            // The number of rows is rounded up. For example, 5 items in 2 columns take (5+2-1)/2 =
            // 3 rows; no items take a height of 0.
            return ((myItems.Count + myColumns - 1) / myColumns) * (RowHeight + RowGap);
        }
    }

    /// <summary>Makes the application's forms; the add-on's factory adds a NewXxx method per form.</summary>
    public class BxUIFactory : BxService
    {
        private readonly BxApplication myApp;

        public BxUIFactory(BxApplication app)
        {
            myApp = app;
        }

        public BxApplication App { get { return myApp; } }
    }
}
