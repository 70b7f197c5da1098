using System;

namespace BxLib
{
    /// <summary>
    /// An error the user caused and can mend (the message says what to change); the add-on shows
    /// the message instead of an error report.
    /// </summary>
    public class BxUserException : Exception
    {
        public BxUserException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Data that does not pass a check before it is saved. It names the form and the item whose
    /// value is wrong when the check knows them (null otherwise), so the form can put the cursor
    /// there.
    /// </summary>
    public class BxValidationException : BxUserException
    {
        public BxValidationException(BxApplication app, BxFormUI form, string itemUID, string message)
            : base(message)
        {
            App = app;
            Form = form;
            ItemUID = itemUID;
        }

        /// <summary>A check of the business services (no client application at hand).</summary>
        public BxValidationException(BxIDIApplication app, BxFormUI form, string itemUID, string message)
            : this((BxApplication)null, form, itemUID, message)
        {
        }

        public BxApplication App { get; private set; }
        public BxFormUI Form { get; private set; }
        public string ItemUID { get; private set; }
    }
}
