/*
 * Builds a client form that lists the translation-customization rows of the current UI culture and
 * writes edited texts back through the module. The constructor fills myRows and the matrix in the
 * same order, so matrix row i + 1 belongs to myRows[i], and Save relies on that pairing. The form
 * hooks the client's item events in its constructor and unhooks them when it unloads. Save writes
 * the changed rows, then has the application reload its customized translations.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BxLib;

namespace BxExtensionModules.TxTranslationCustomizationModule
{
    /// <summary>
    /// A form on the client listing the translation-customization rows of the current language
    /// (string table, key, shipped text, text); the texts are edited in the matrix and written by Save.
    /// </summary>
    public class TxTranslationCustomizationForm
    {
        public const string FORM_TYPE = "TxTrCust";

        private readonly BxApplication myApplication;
        private readonly TxTranslationCustomizationModule myModule;
        private readonly SAPbouiCOM.Form myForm;
        private readonly List<TxTranslationCustomizationModule.Row> myRows = new List<TxTranslationCustomizationModule.Row>();

        public TxTranslationCustomizationForm(BxApplication app, TxTranslationCustomizationModule module)
        {
            myApplication = app;
            myModule = module;
            // A random eight-hex-digit suffix gives each instance its own UID. Several of these
            // forms can then be open at once, and each handler recognises its own form by that
            // UID.
            myForm = app.SBOApplication.Forms.Add(FORM_TYPE + Guid.NewGuid().ToString("N").Substring(0, 8), FORM_TYPE, 0);
            myForm.Title = TxLocalization.F.TranslationCustomization;
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)myForm.Items.Add("rows", SAPbouiCOM.BoFormItemTypes.it_MATRIX).Specific;
            foreach (string column in new[] { "table", "key", "original", "text" })
                matrix.Columns.Add(column, SAPbouiCOM.BoFormItemTypes.it_EDIT);
            ((SAPbouiCOM.Button)myForm.Items.Add("save", SAPbouiCOM.BoFormItemTypes.it_BUTTON).Specific).Caption = "Save";

            // the rows of the client's language (the thread that handles the menu need not have its culture)
            app.ChangeCultureInfo();
            string culture = Thread.CurrentThread.CurrentUICulture.Name;
            // Example: with UI culture de-DE, rows for de-DE and for neutral de are listed, but
            // rows for de-AT are not.
            foreach (TxTranslationCustomizationModule.Row row in module.GetAllRows())
                if (row.Culture == culture || (culture.StartsWith(row.Culture + "-")))
                    myRows.Add(row);
            matrix.AddRow(myRows.Count);
            for (int i = 0; i < myRows.Count; i++)
            {
                ((SAPbouiCOM.EditText)matrix.GetCellSpecific("table", i + 1)).Value = myRows[i].StringTable;
                ((SAPbouiCOM.EditText)matrix.GetCellSpecific("key", i + 1)).Value = myRows[i].Key;
                ((SAPbouiCOM.EditText)matrix.GetCellSpecific("original", i + 1)).Value = myRows[i].OriginalText;
                ((SAPbouiCOM.EditText)matrix.GetCellSpecific("text", i + 1)).Value = myRows[i].Text;
            }
            // Each form instance adds its own handler, and each handler ignores events from other
            // forms.
            app.SBOApplication.ItemEvent += SBOApplication_ItemEvent;
        }

        private void SBOApplication_ItemEvent(string FormUID, ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Only after-action events are handled, so the unload is acted on once the form is
            // actually going away.
            if (FormUID != myForm.UniqueID || pVal.BeforeAction)
                return;
            // Unsubscribing on unload stops the client's event list from holding the closed form
            // and calling its handler again.
            if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_FORM_UNLOAD)
                myApplication.SBOApplication.ItemEvent -= SBOApplication_ItemEvent;
            else if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED && pVal.ItemUID == "save")
                Save();
        }

        private void Save()
        {
            // Sets the thread's culture again, as the constructor does, because the confirmation
            // below names the current UI culture.
            myApplication.ChangeCultureInfo();
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)myForm.Items.Item("rows").Specific;
            List<TxTranslationCustomizationModule.Row> changed = new List<TxTranslationCustomizationModule.Row>();
            for (int i = 0; i < myRows.Count; i++)
            {
                string text = ((SAPbouiCOM.EditText)matrix.GetCellSpecific("text", i + 1)).Value;
                // Only texts that differ from the loaded text are collected. Editing a text and
                // then restoring it writes nothing for that row.
                if (text != myRows[i].Text)
                {
                    // Updated in place so that a second Save compares against what was already
                    // saved.
                    myRows[i].Text = text;
                    changed.Add(myRows[i]);
                }
            }
            myModule.UpdateRows(changed);
            // Runs only after UpdateRows has written the table file.
            myApplication.LoadAllCustomizedTranslationCustomizations();
            myApplication.ShowGreenText(TxLocalization.F.TranslationFilesReloadedFormat(Thread.CurrentThread.CurrentUICulture.Name));
        }
    }
}
