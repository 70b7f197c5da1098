/*
 * Snapshots a UI API progress bar event. The constructor copies the event type, the before-action
 * flag and the success flag into fields, so the values can be kept in lists and read through
 * read-only properties after the handler that received the event has returned.
 */
namespace TXTesterLibrary
{
    public class BxProgressBarEvent
    {
        private bool myActionSuccess;
        private bool myBeforeAction;
        private SAPbouiCOM.BoProgressBarEventTypes myEventType;

        public BxProgressBarEvent(SAPbouiCOM.ProgressBarEvent ev)
        {
            myActionSuccess = ev.ActionSuccess;
            myBeforeAction = ev.BeforeAction;
            myEventType = ev.EventType;
        }

        public SAPbouiCOM.BoProgressBarEventTypes EventType
        {
            get { return myEventType; }
        }
        public bool BeforeAction
        {
            get { return myBeforeAction; }
        }
        public bool ActionSuccess
        {
            get { return myActionSuccess; }
        }

        /// <summary>
        /// Booleans print as True or False, giving for example
        /// {EventType=...,BeforeAction=True,ActionSuccess=False}.
        /// </summary>
        public override string ToString()
        {
            return "{EventType=" + myEventType + ",BeforeAction=" + myBeforeAction + ",ActionSuccess=" + myActionSuccess + "}";
        }
    }
}
