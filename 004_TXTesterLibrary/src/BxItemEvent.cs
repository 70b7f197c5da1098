/*
 * Takes a snapshot of an SAP Business One UI ItemEvent. The constructor copies the event's values
 * into private fields once, and the read-only properties then return those stored values. ToString
 * formats the same values as one brace-delimited line, and two derived flags classify the event by
 * its column UID and form type.
 */
using System;
using SAPbouiCOM;

namespace TXTesterLibrary
{
    public class BxItemEvent
    {
        private bool myActionSuccess;
        private bool myBeforeAction;
        private int myCharPressed;
        private String myColUID;
        private SAPbouiCOM.BoEventTypes myEventType;
        private SAPbouiCOM.BoFormMode myFormMode;
        private int myFormTypeCount;
        private String myFormTypeEx;
        private String myFormUID;
        private bool myInnerEvent;
        private bool myItemChanged;
        private String myItemUID;
        private SAPbouiCOM.BoModifiersEnum myModifiers;
        private int myPopUpIndicator;
        private int myRow;

        /// <summary>
        /// All fields are filled here from ev, so later reads through the properties never go back
        /// to the event object.
        /// </summary>
        public BxItemEvent(ItemEvent ev)
        {
            myActionSuccess = ev.ActionSuccess;
            myBeforeAction = ev.BeforeAction;
            myCharPressed = ev.CharPressed;
            myColUID = ev.ColUID;
            myEventType = ev.EventType;
            myFormMode = (BoFormMode)ev.FormMode;
            myFormTypeCount = ev.FormTypeCount;
            myFormTypeEx = ev.FormTypeEx;
            myFormUID = ev.FormUID;
            myInnerEvent = ev.InnerEvent;
            myItemChanged = ev.ItemChanged;
            myItemUID = ev.ItemUID;
            myModifiers = ev.Modifiers;
            myPopUpIndicator = ev.PopUpIndicator;
            myRow = ev.Row;
        }

        public String FormTypeEx
        {
            get { return myFormTypeEx; }
        }

        public SAPbouiCOM.BoEventTypes EventType
        {
            get { return myEventType; }
        }

        public String FormUID
        {
            get { return myFormUID; }
        }

        public String ColUID
        {
            get { return myColUID; }
        }

        public String ItemUID
        {
            get { return myItemUID; }
        }

        public int Row
        {
            get { return myRow; }
        }

        public bool BeforeAction
        {
            get { return myBeforeAction; }
        }

        public bool ActionSuccess
        {
            get { return myActionSuccess; }
        }

        public int CharPressed
        {
            get { return myCharPressed; }
        }

        public bool ItemChanged
        {
            get { return myItemChanged; }
        }

        public SAPbouiCOM.BoModifiersEnum Modifiers
        {
            get { return myModifiers; }
        }

        public SAPbouiCOM.BoFormMode FormMode
        {
            get { return myFormMode; }
        }

        /// <summary>
        /// Fields appear in a fixed order, separated by commas with no spaces. Enums print by name
        /// and bools as True or False. A null string field prints as nothing after its '='.
        /// </summary>
        public override String ToString() 
        {
            return "{EventType=" + myEventType +
                    ",FormTypeEx=" + myFormTypeEx +
                    ",FormUID=" + myFormUID +
                    ",ItemUID=" + myItemUID +
                    ",ColUID=" + myColUID +
                    ",Row=" + myRow +
                    ",ItemChanged=" + myItemChanged +
                    ",BeforeAction=" + myBeforeAction +
                    ",ActionSuccess=" + myActionSuccess +
                    ",CharPressed=" + myCharPressed +
                    ",Modifiers=" + myModifiers +
                    ",PopUpIndicator=" + myPopUpIndicator +
                    ",FormMode=" + FormMode + "}";
        }

        /**
         * @return the isRowHeaderEvent
         */
        public bool IsRowHeaderEvent
        {
            // This is an exact, case-sensitive string comparison, so a null ColUID gives false
            // rather than throwing.
            get { return myColUID == "RowsHeader"; }
        }

        /**
         * @return the isUDFFormEvent
         */
        public bool IsUDFFormEvent
        {
            // Only the first character is tested. An empty FormTypeEx throws
            // IndexOutOfRangeException, and a null one throws NullReferenceException.
            get { return myFormTypeEx[0] == '-'; }
        }

        
    }
}
