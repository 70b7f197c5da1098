using System;

namespace BxLib
{
    public class BxForm : BxFormUI
    {
        public BxForm(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, int boxStacks, string udo, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {
        }

        public BxForm(BxApplication app, SAPbouiCOM.Form frm)
            : base(app, frm, null)
        {
        }

        public BxForm(BxApplication app, SAPbouiCOM.Form frm, object instanceParam)
            : base(app, frm, instanceParam)
        {
        }

        /// <summary>Before the host adds the form's record: ValidateFormData; OnAddNewDbRecord follows the press of
        /// button 1 that added it (the production order form stores its routing for the key of the added order).</summary>
        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Add(eventData, bubbleEvent);
            if (eventData.BeforeAction)
                StoreRecord(eventData, bubbleEvent, false);
            else if (eventData.ActionSuccess)
                myStoredRecord = eventData;
        }

        /// <summary>Before the host updates the form's record: ValidateFormData; OnUpdateDbRecord follows the press of
        /// button 1 that updated it.</summary>
        public override void FormDataEvent_Update(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Update(eventData, bubbleEvent);
            if (eventData.BeforeAction)
                StoreRecord(eventData, bubbleEvent, true);
            else if (eventData.ActionSuccess)
                myStoredRecord = eventData;
        }

        private BxBusinessObjectInfo myStoredRecord;

        public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnAddButtonPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction && eventData.ActionSuccess && myStoredRecord != null)
                OnAddNewDbRecord(new BxUTObject(this, myStoredRecord), bubbleEvent);
            myStoredRecord = null;
        }

        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction && eventData.ActionSuccess && myStoredRecord != null)
                OnUpdateDbRecord(new BxUTObject(this, myStoredRecord), bubbleEvent);
            myStoredRecord = null;
        }

        private void StoreRecord(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent, bool forUpdate)
        {
            if (!bubbleEvent.Value)
                return;
            BxUTObject bo = new BxUTObject(this, eventData);
            try
            {
                ValidateFormData(bo, forUpdate);
            }
            catch (BxValidationException ex)
            {
                DisplayValidationException(ex);
                bubbleEvent.Value = false;
            }
            catch (Exception)
            {
                bubbleEvent.Value = false;
                throw;
            }
        }

        /// <summary>Checks the record before it is stored; an exception stops the store (a BxValidationException with its message
        /// on the status bar, any other as the application shows an exception).</summary>
        public virtual void ValidateFormData(BxUTObject boToValidate, bool forUpdate)
        {
        }

        public virtual void OnAddNewDbRecord(BxUTObject boToAdd, BxBubbleEvent bubbleEvent)
        {
        }

        public virtual void OnUpdateDbRecord(BxUTObject boToUpdate, BxBubbleEvent bubbleEvent)
        {
        }
    }

    /// <summary>The record a form is about to store: the form, the object type and the record's key (the host's XML key).</summary>
    public class BxUTObject
    {
        public BxUTObject(BxFormUI form, BxBusinessObjectInfo info)
        {
            Form = form;
            ObjectType = info.Type;
            ObjectKey = info.ObjectKey;
        }

        public BxFormUI Form { get; private set; }
        public string ObjectType { get; private set; }
        public string ObjectKey { get; private set; }
    }
}
