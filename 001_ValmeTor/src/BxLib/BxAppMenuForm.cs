using System;
using System.Collections.Generic;

namespace BxLib
{
    /// <summary>
    /// The add-on's drag-and-relate form: one button per drag-and-relate entry of the add-on and a value field.
    /// Pressing an entry hands the value (as the dropped element) to the application's OnDragAndRelateEvent.
    /// </summary>
    public class BxAppMenuForm : BxFormUI
    {
        public const string FORM_TYPE = "BXAPPMNU";
        public const string VALUE_UID = "BXDARVAL";

        private BxLabeledItem myValue;

        public BxAppMenuForm(BxApplication app)
            : base(app, BxFormBorderStyle.fbs_Sizable, FORM_TYPE, app.LongAddonName, 300, 120 + 20 * app.DragAndRelateEntries.Count, 1, null, null)
        {
        }

        public override void InitializeComponent()
        {
            BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 1, true));
            myValue = box.AddLabeledEditText("Value", VALUE_UID);
            foreach (KeyValuePair<string, string> entry in App.DragAndRelateEntries)
                AddButton(entry.Value, entry.Key);
            base.InitializeComponent();
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction && App.DragAndRelateEntries.ContainsKey(eventData.ItemUID))
                App.OnDragAndRelateEvent(eventData.ItemUID, new BxEventData("", VALUE_UID, myValue.ValueAsString));
        }

        /// <summary>Brings the drag-and-relate form to the front.</summary>
        public void ActivateDragAndRelateMenu()
        {
            SBOForm.Select();
        }
    }
}
