using System;
using System.Collections.Generic;

namespace BxLib
{
    public enum BxEventTypes
    {
        ItemEvent,
        Item,
        PoForm_CFLSelection,
    }

    /// <summary>
    /// Holds item events that a form cannot handle now (its host form is not selected) and hands them to the
    /// form again, marked Delayed, once the form is selected. Runs on the add-on's message loop: the
    /// loop of the thread that made the delayer (BxApplication.Connect), whatever thread an event comes on.
    /// </summary>
    public class BxEventDelayer
    {
        private class DelayedEvent
        {
            public BxEventTypes Type;
            public bool BeforeAction;
            public string FormTypeEx;
            public BxItemEvent EventData;
            public int Attempts;
        }

        private const int MAX_ATTEMPTS = 50;

        private readonly BxApplication myApplication;
        private readonly Queue<DelayedEvent> myEvents = new Queue<DelayedEvent>();
        private readonly System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();
        private readonly System.Windows.Forms.Control myLoop = new System.Windows.Forms.Control();

        public BxEventDelayer(BxApplication app)
        {
            myApplication = app;
            IntPtr handle = myLoop.Handle;
            myTimer.Interval = 100;
            myTimer.Tick += delegate { ReplayEvents(); };
        }

        public void Add(BxEventTypes type, bool beforeAction, string formTypeEx, BxItemEvent eventData)
        {
            myLoop.BeginInvoke((System.Windows.Forms.MethodInvoker)delegate
            {
                myEvents.Enqueue(new DelayedEvent { Type = type, BeforeAction = beforeAction, FormTypeEx = formTypeEx, EventData = eventData });
                myTimer.Start();
            });
        }

        /// <summary>Hands each waiting event to its form if the form is selected now; events of closed forms, or waiting too long, are dropped.</summary>
        public void ReplayEvents()
        {
            int count = myEvents.Count;
            for (int i = 0; i < count; i++)
            {
                DelayedEvent delayed = myEvents.Dequeue();
                BxFormUI form = myApplication.GetBxFormByID(delayed.EventData.FormUID);
                if (form == null || form.SBOForm.TypeEx != delayed.FormTypeEx || ++delayed.Attempts > MAX_ATTEMPTS)
                    continue;
                if (!form.SBOForm.Selected)
                {
                    myEvents.Enqueue(delayed);
                    continue;
                }
                delayed.EventData.Delayed = true;
                try
                {
                    form.ItemEventHandler(delayed.EventData, new BxBubbleEvent());
                }
                catch (Exception ex)
                {
                    myApplication.HandleException(ex);
                }
            }
            if (myEvents.Count == 0)
                myTimer.Stop();
        }
    }
}
