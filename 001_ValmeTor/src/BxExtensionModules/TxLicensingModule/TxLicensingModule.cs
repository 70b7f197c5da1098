/*
 * Answers licence questions for the current client user and lists the licences asked about so far
 * in an administration form. Initialize captures the company database and user name from the
 * client. Until then both are empty strings, and every store call passes whatever is held. Each
 * CheckLicenseForCurrentUser answer is remembered by licence code, and those codes are exactly
 * what the form lists. The form's Assign button asks the store for the selected licence, re-checks
 * it and refills the rows.
 */
using System;
using System.Collections.Generic;
using BxLib;

namespace BxExtensionModules.TxLicensingModule
{
    /// <summary>
    /// The operations the application calls on a licensing module; TxLicensingModule implements
    /// them against TxLicenseStore.
    /// </summary>
    public interface TxILicensingModule
    {
        void Initialize(BxApplication app);
        void CheckIfNoLicenseAssignedAndWarn(BxApplication app);
        bool CheckLicenseForCurrentUser(BxApplication app, string licenseCode);
        void OpenAdministrationForm(BxApplication app);
    }

    /// <summary>
    /// Checks the add-on's licences for the current user against the licence store and
    /// keeps the licence administration form.
    /// </summary>
    public class TxLicensingModule : TxILicensingModule
    {
        /// <summary>From this day on the licences are checked.</summary>
        public static readonly DateTime GlobalLicensingStartDate = new DateTime(2009, 1, 1);
        /// <summary>From this day on a user without any licence is warned at the start.</summary>
        public static readonly DateTime GlobalLicensingSunriseDate = new DateTime(2009, 7, 1);

        public const string ADMINISTRATION_FORM_TYPE = "TxLicAdm";

        private readonly object myConnectionParams;
        private readonly TxLicenseStore myStore = new TxLicenseStore();
        /// <summary>
        /// The latest answer per licence code, in default string order, so the form lists codes
        /// sorted. It is read and written only under a lock on itself.
        /// </summary>
        private readonly SortedDictionary<string, bool> myCheckedLicenses = new SortedDictionary<string, bool>();
        private string myCompany = "";
        private string myUserCode = "";

        /// <summary>connectionParams: the application's database connection parameters.</summary>
        public TxLicensingModule(object connectionParams)
        {
            myConnectionParams = connectionParams;
        }

        public void Initialize(BxApplication app)
        {
            // Without a client connection the company and user stay empty, and the store is asked
            // with empty strings.
            if (app.SBOApplication != null)
            {
                myCompany = app.SBOApplication.Company.DatabaseName;
                myUserCode = app.SBOApplication.Company.UserName;
            }
        }

        public void CheckIfNoLicenseAssignedAndWarn(BxApplication app)
        {
            // Warns when the store lists no licence at all for this user, regardless of which
            // codes have been checked.
            if (myStore.GetAssignedLicenses(myCompany, myUserCode).Count == 0)
                app.MessageBox(BxPPSLocalization.L.DontHaveLicenseForThisFunctionFormat(app.LongAddonName));
        }

        public bool CheckLicenseForCurrentUser(BxApplication app, string licenseCode)
        {
            bool licensed = myStore.IsLicenseAssigned(myCompany, myUserCode, licenseCode);
            // A repeated check overwrites the earlier answer, so the form always shows the latest
            // result per code.
            lock (myCheckedLicenses)
                myCheckedLicenses[licenseCode] = licensed;
            return licensed;
        }

        /// <summary>
        /// Opens the licence administration form on the client: every licence the add-on asked for,
        /// whether the current user holds it, and an Assign button that asks the store for the selected one.
        /// </summary>
        public void OpenAdministrationForm(BxApplication app)
        {
            SAPbouiCOM.Forms forms = app.SBOApplication.Forms;
            // The UID is fixed, so reopening refills the form already open instead of adding a
            // second one.
            string uid = ADMINISTRATION_FORM_TYPE + "1";
            foreach (SAPbouiCOM.Form open in forms)
            {
                if (open.UniqueID == uid)
                {
                    FillAdministrationForm(open);
                    return;
                }
            }
            SAPbouiCOM.Form form = forms.Add(uid, ADMINISTRATION_FORM_TYPE, 0);
            form.Title = TxLocalization.F.BXLicenseAdministration;
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)form.Items.Add("lic", SAPbouiCOM.BoFormItemTypes.it_MATRIX).Specific;
            matrix.Columns.Add("code", SAPbouiCOM.BoFormItemTypes.it_EDIT);
            matrix.Columns.Add("user", SAPbouiCOM.BoFormItemTypes.it_EDIT);
            matrix.Columns.Add("state", SAPbouiCOM.BoFormItemTypes.it_EDIT);
            ((SAPbouiCOM.Button)form.Items.Add("assign", SAPbouiCOM.BoFormItemTypes.it_BUTTON).Specific).Caption = "Assign";
            form.Items.Add("msg", SAPbouiCOM.BoFormItemTypes.it_STATIC);
            FillAdministrationForm(form);
            // the handler serves every later opening of the form too, so it is added once
            if (myAdministrationApp == null)
                app.SBOApplication.ItemEvent += AdministrationForm_ItemEvent;
            // Kept for the event handler, which has no other way to reach the application. A later
            // call with another application redirects the handler to it.
            myAdministrationApp = app;
        }

        private BxApplication myAdministrationApp;

        private void FillAdministrationForm(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)form.Items.Item("lic").Specific;
            List<KeyValuePair<string, bool>> rows;
            lock (myCheckedLicenses)
                rows = new List<KeyValuePair<string, bool>>(myCheckedLicenses);
            // Rebuilt from a copy taken under the lock, so the matrix holds exactly the codes
            // checked so far. Matrix rows count from 1, hence i + 1 below.
            matrix.Clear();
            matrix.AddRow(rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                ((SAPbouiCOM.EditText)matrix.GetCellSpecific("code", i + 1)).Value = rows[i].Key;
                ((SAPbouiCOM.EditText)matrix.GetCellSpecific("user", i + 1)).Value = myUserCode;
                ((SAPbouiCOM.EditText)matrix.GetCellSpecific("state", i + 1)).Value = rows[i].Value ? "Assigned" : "Not licensed";
            }
        }

        private void AdministrationForm_ItemEvent(string FormUID, ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Only the after-action press of the Assign button on a form of this type is handled;
            // everything else passes through with BubbleEvent true.
            if (pVal.FormTypeEx != ADMINISTRATION_FORM_TYPE || pVal.BeforeAction || pVal.EventType != SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED || pVal.ItemUID != "assign")
                return;
            SAPbouiCOM.Form form = myAdministrationApp.SBOApplication.Forms.Item(FormUID);
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)form.Items.Item("lic").Specific;
            // With no selection, or any value below 1, the first row is used. An empty matrix
            // (RowCount 0) makes the press do nothing.
            int row = matrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
            if (row < 1)
                row = 1;
            if (row > matrix.RowCount)
                return;
            string code = ((SAPbouiCOM.EditText)matrix.GetCellSpecific("code", row)).Value;
            string refusal;
            bool assigned = myStore.AssignLicense(myCompany, myUserCode, code, out refusal);
            // Re-checks the code, so the remembered answer and the refilled matrix reflect the
            // store after the request.
            CheckLicenseForCurrentUser(myAdministrationApp, code);
            FillAdministrationForm(form);
            // On success the message shows the licence code in green; otherwise it shows the
            // store's refusal as an error.
            string text = assigned ? code : refusal;
            ((SAPbouiCOM.StaticText)form.Items.Item("msg").Specific).Caption = text;
            if (assigned)
                myAdministrationApp.ShowGreenText(text);
            else
                myAdministrationApp.ShowErrorText(text);
        }
    }
}
