using System;

namespace BxLib
{
    /// <summary>Whether the host may go on with an event; a handler sets Value to false to stop it.</summary>
    public class BxBubbleEvent
    {
        private bool myValue = true;

        public bool Value
        {
            get { return myValue; }
            set { myValue = value; }
        }
    }

    /// <summary>An item or form event of the host, as the framework hands it to a form.</summary>
    public class BxItemEvent
    {
        private readonly SAPbouiCOM.ItemEvent mySBOEvent;

        public BxItemEvent(SAPbouiCOM.ItemEvent inner)
        {
            mySBOEvent = inner;
            BeforeAction = inner.BeforeAction;
            ActionSuccess = inner.ActionSuccess;
            ItemUID = inner.ItemUID;
            ColUID = inner.ColUID;
            Row = inner.Row;
            EventType = inner.EventType;
            FormUID = inner.FormUID;
            FormTypeEx = inner.FormTypeEx;
            FormMode = (BxFormMode)inner.FormMode;
            CharPressed = inner.CharPressed;
            Modifiers = inner.Modifiers;
            InnerEvent = inner.InnerEvent;
            ItemChanged = inner.ItemChanged;
        }

        public SAPbouiCOM.ItemEvent SBOEvent { get { return mySBOEvent; } }
        public bool BeforeAction { get; private set; }
        public bool ActionSuccess { get; private set; }
        public string ItemUID { get; private set; }
        public string ColUID { get; private set; }
        public int Row { get; private set; }
        public SAPbouiCOM.BoEventTypes EventType { get; private set; }
        public string FormUID { get; private set; }
        public string FormTypeEx { get; private set; }
        public BxFormMode FormMode { get; private set; }
        public int CharPressed { get; private set; }
        public SAPbouiCOM.BoModifiersEnum Modifiers { get; private set; }
        public bool InnerEvent { get; private set; }
        public bool ItemChanged { get; private set; }
        /// <summary>True when the framework replays the event later (EventDelayer).</summary>
        public bool Delayed { get; set; }
    }

    /// <summary>A menu event of the host.</summary>
    public class BxMenuEvent
    {
        public BxMenuEvent(SAPbouiCOM.MenuEvent inner)
        {
            MenuUID = inner.MenuUID;
            BeforeAction = inner.BeforeAction;
            InnerEvent = inner.InnerEvent;
        }

        public BxMenuEvent(string menuUID, bool beforeAction)
        {
            MenuUID = menuUID;
            BeforeAction = beforeAction;
        }

        public string MenuUID { get; private set; }
        public bool BeforeAction { get; private set; }
        public bool InnerEvent { get; private set; }
    }

    /// <summary>A form data event (add, update, delete, load of the form's business object).</summary>
    public class BxBusinessObjectInfo
    {
        public BxBusinessObjectInfo(SAPbouiCOM.BusinessObjectInfo inner)
        {
            FormUID = inner.FormUID;
            FormTypeEx = inner.FormTypeEx;
            EventType = inner.EventType;
            BeforeAction = inner.BeforeAction;
            ActionSuccess = inner.ActionSuccess;
            ObjectKey = inner.ObjectKey;
            Type = inner.Type;
        }

        public string FormUID { get; private set; }
        public string FormTypeEx { get; private set; }
        public SAPbouiCOM.BoEventTypes EventType { get; private set; }
        public bool BeforeAction { get; private set; }
        public bool ActionSuccess { get; private set; }
        public string ObjectKey { get; private set; }
        public string Type { get; private set; }
        /// <summary>The host's object type of the record (for example 202, production orders); 0 for an add-on's own object type.</summary>
        public SAPbobsCOM.BoObjectTypes SBOBusinessObjectCode
        {
            get
            {
                int code;
                return int.TryParse(Type, out code) ? (SAPbobsCOM.BoObjectTypes)code : 0;
            }
        }
    }

    /// <summary>The element dropped on a drag-and-relate entry: a value and where it came from.</summary>
    public class BxEventData
    {
        public BxEventData(string tableName, string dataSourceAlias, string value)
        {
            TableName = tableName;
            DataSourceAlias = dataSourceAlias;
            Value = value;
        }

        public string TableName { get; private set; }
        public string DataSourceAlias { get; private set; }
        public string Value { get; private set; }

        public override string ToString()
        {
            return TableName + "." + DataSourceAlias + "=" + Value;
        }
    }
}

namespace BxLib
{
    /// <summary>A print or print-preview of a form's document; ToString gives the key of the printed document.</summary>
    public class BxPrintEvent
    {
        public BxPrintEvent(string formUID, bool beforeAction, string objectKey)
        {
            FormUID = formUID;
            BeforeAction = beforeAction;
            ObjectKey = objectKey;
        }

        public string FormUID { get; private set; }
        public bool BeforeAction { get; private set; }
        public string ObjectKey { get; private set; }

        public override string ToString()
        {
            return ObjectKey;
        }
    }
}
