/*
 * A base form for viewing data over a date range, with subclasses supplying the content through
 * empty virtual hooks. InitializeComponent builds the layout in a fixed order: items above, the
 * From/To date fields, items below, the main element, then the Refresh and Close buttons. After
 * load, the stored range is written into the date fields and RefreshMainElement runs once. Each
 * Refresh press parses the fields back into the stored range and runs RefreshMainElement again.
 */
using System;

using SAPbouiCOM;

using BxLib;
using BxLibCore;
using BxPPSLocalization;

namespace ValmeTor.UISupport
{
    public class BxPPSDateRangeViewerForm :
        BxPPSForm
    {
        #region Constants

        protected const string UID_RefreshButton = "Rfrsh";
        protected const string UID_CloseButton = "ClsB";

        protected const string UID_FromDate = "FrmDt";
        protected const string UID_ToDate = "TDt";

        #endregion

        #region Member Variables

        /// <summary>
        /// Holds the range that is applied. It is written into the fields on load and replaced from
        /// the fields on each Refresh, so RefreshMainElement overrides should read the range from
        /// here.
        /// </summary>
        protected DateTime myDateFrom, myDateTo;

        protected BxLabeledItem myDateFromItem;
        protected BxLabeledItem myDateToItem;

        #endregion

        #region Constructors

        public BxPPSDateRangeViewerForm(BxApplication app, string formType,
            string caption, int width, int height)
            : base(app, formType,
            caption, width, height, 2, null, null)
        {
        }

        public BxPPSDateRangeViewerForm(BxApplication app, string formType,
            string caption, int width, int height, object instanceParam)
            : this(app, formType,
            caption, width, height, false, instanceParam)
        {
        }

        public BxPPSDateRangeViewerForm(BxApplication app, string formType,
            string caption, int width, int height, bool maximized, object instanceParam)
            : base(app, formType,
            caption, width, height, 2, null, maximized, instanceParam)
        {
        }

        #endregion

        #region Creation of SBO Form

        protected virtual void AddMainElement()
        {
        }

        protected virtual void AddAboveBoxes(BxItemBox boxLeft, BxItemBox boxRight)
        {
        }

        protected virtual void AddBelowBoxes(BxItemBox boxLeft, BxItemBox boxRight)
        {
        }

        /// <summary>
        /// Both boxes are created before any hook runs, so AddAboveBoxes and AddBelowBoxes can
        /// place items on either side. The date fields always sit in the right box, between the two
        /// hooks.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox boxLeft = new BxItemBox(App, this,
                new BxLayoutConditions(1, true, 5, false));
            BxItemBox boxRight = new BxItemBox(App, this,
                new BxLayoutConditions(1, false, 5, false));

            AddAboveBoxes(boxLeft, boxRight);

            myDateFromItem = boxRight.AddLabeledEditText(BxPPSLocalization.L.FromDate,
                UID_FromDate, 64, BxLinkedObject.None,
                UID_FromDate, null, BxDataType.Date, 11);
            myDateFromItem.DataEntryItem.AffectsFormMode = false;
            myDateToItem = boxRight.AddLabeledEditText(BxPPSLocalization.L.ToDate,
                UID_ToDate, 64, BxLinkedObject.None,
                UID_ToDate, null, BxDataType.Date, 11);
            myDateToItem.DataEntryItem.AffectsFormMode = false;

            AddBelowBoxes(boxLeft, boxRight);

            AddMainElement();

            AddButton(BxPPSLocalization.L.Refresh, UID_RefreshButton);
            AddButton(BxPPSLocalization.L.Close, UID_CloseButton);

        }

        #endregion

        #region Load Completed (incl. Events and Data Sources)

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            EnableAddModeMenu = false;
            EnableNavigationButtons = false;

            // This runs before AfterLoadCompleted triggers the first RefreshMainElement, so the
            // first refresh uses the same range the fields display.
            myDateFromItem.DataEntryAsEditText.Value = BxCoreUtility.DateToString(myDateFrom);
            myDateToItem.DataEntryAsEditText.Value = BxCoreUtility.DateToString(myDateTo);

            SupportedModes = 0;
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            RefreshMainElement();
        }

        #endregion

        #region Event Handlers

        protected virtual void OnRefreshButtonPressed()
        {
            // The range is parsed before refreshing, so RefreshMainElement sees the dates as
            // currently typed rather than the values from load.
            myDateFrom = BxCoreUtility.DateParse(myDateFromItem.DataEntryAsEditText.Value);
            myDateTo = BxCoreUtility.DateParse(myDateToItem.DataEntryAsEditText.Value);

            string oldTitle = SBOForm.Title;
            // The title gets a suffix while the refresh runs. The old title is kept so the suffix
            // can be removed afterwards.
            SBOForm.Title += BxPPSLocalization.L.Refreshing;

            Item refresh = SBOFormItems.Item(UID_RefreshButton);
            refresh.Enabled = false;
            // The finally block re-enables the button and restores the title even if
            // RefreshMainElement throws. Disabling the button blocks a second press while a
            // refresh is running.
            try
            {
                RefreshMainElement();
            }
            finally
            {
                refresh.Enabled = true;
                SBOForm.Title = oldTitle;
            }
        }

        protected virtual void RefreshMainElement()
        {
        }

        public override void ItemEvent_ItemPressed(
            BxItemEvent eventData,
            BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            // The two button checks are independent, so a single event can match at most one of
            // the buttons.
            if (IsButtonPressedEvent(eventData, UID_CloseButton))
            {
                Close();
            }

            if (IsButtonPressedEvent(eventData, UID_RefreshButton))
                OnRefreshButtonPressed();
        }

        #endregion
    }
}
