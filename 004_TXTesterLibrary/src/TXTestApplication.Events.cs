namespace TXTesterLibrary
{
    public partial class TXTestApplication
    {
        /// <summary>
        /// Attaches the item-event and progress-bar handlers to the connected application.
        /// </summary>
        protected virtual void SetupEventHandlers()
        {
            SboApplication.ItemEvent += InternalItemEventHandler;
            SboApplication.ProgressBarEvent += InternalProgressBarEventHandler;
        }

        /// <summary>
        /// Detaches the handlers; does nothing for an application that was never connected.
        /// </summary>
        protected virtual void StopEventHandlers()
        {
            if (SboApplication == null)
                return;
            SboApplication.ItemEvent -= InternalItemEventHandler;
            SboApplication.ProgressBarEvent -= InternalProgressBarEventHandler;
        }
    }
}
