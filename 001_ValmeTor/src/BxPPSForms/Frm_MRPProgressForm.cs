/*
 * Shows a borderless progress window that plays a Flash movie. Callers drive the movie by sending
 * script text through the flash component: SetFrame jumps to a frame and SetStatusText sets its
 * message. InitializeComponent creates the component and OnLoadCompleted renders it.
 */
using System;
using System.Windows.Forms;
using TxLocalization;
using TxBOImplementations;
using BxLib;
using BxLibCore;
using BxPPSBOImplementations;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    public class Frm_MRPProgressForm : BxFormUI
    {
        protected BxFlashComponent myFlash;
        private int myFrame = 0;

        public Frm_MRPProgressForm(BxApplication app)
            : base(app, BxFormBorderStyle.FixedNoTitleBar, "BXPPSMRPP", BxPPSLocalization.L.MRPProgress, 385, 170, 2, null, null)
        {
        }

        public override void InitializeComponent()
        {
            // position form in the center of screen.
            SBOForm.Left = (base.App.SBOApplication.Desktop.Width - SBOForm.Width) / 2;
            SBOForm.Top = (base.App.SBOApplication.Desktop.Height - 170) / 2;

            myFlash = new BxFlashComponent(base.App, this, new BxLayoutConditions(2, false, 1, false), "TV1", 175);
            myFlash.FlashFilename = "bxppsmrp1.swf";
            myFlash.FlashWidth = 370;
            myFlash.FlashHeight = 170;
            myFlash.FlashBackgroundColor = "#dedfce";
            myFlash.DocumentBackgroundColor = "#dedfce";

            base.InitializeComponent();
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction && eventData.ItemUID == "TEST")
            {
                myFrame++;
                // Cycles through frames 0 to 5. After frame 5 the next press wraps back to 0.
                if (myFrame > 5)
                    myFrame = 0;
                myFlash.ExecuteFlashAction("flashMovie.GotoFrame(" + myFrame + ");");
            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // Rendering waits until the base load step has finished, so the movie is drawn into an
            // already loaded form.
            this.myFlash.Render();
        }

        public void SetFrame(int frame)
        {
            myFlash.ExecuteFlashAction("flashMovie.GotoFrame(" + frame + ");");
        }

        public void SetStatusText(string text)
        {
            // Backslashes are doubled first so that the backslashes added for quotes and line
            // breaks are not doubled again. For example, it's becomes it\'s, which keeps the
            // single-quoted script literal intact.
            string escaped = (text ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
            myFlash.ExecuteFlashAction("flashMovie.SetVariable('/:message','" + escaped + "');");
        }
    }
}
