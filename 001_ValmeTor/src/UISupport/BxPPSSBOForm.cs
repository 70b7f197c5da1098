/*
 * Provides base classes and helpers for SAP Business One client forms that the application wraps
 * or builds. BxPPSSBOForm and BxPPSSBOFormDA wrap an existing SAPbouiCOM.Form. They capture the
 * client's own title when initialized and add a localized suffix to it again after mode changes
 * and navigation. BxPPSSBOForm can also clean up item properties and MRP scenario data tied to a
 * sales quotation DocEntry. BxPPSSBOFormDA moves values between a current DataRow, the form's
 * DBDataSources, its UserDataSources and the user-defined-fields form. BxPPSMatrixForm,
 * BxPPSStatusDisplaySimple and BxPPSTimeUoMComboEditText are separate helpers for a matrix form,
 * progress reporting and a time-unit combo box.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Data;

using SAPbouiCOM;
using SAPbobsCOM;

using BxLib;
using BxLibCore;
using BxDALDataObjects;
using BxDALforSBODIAPI;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using ValmeTor.BusinessServiceFramework;

using ValmeTor.BusinessPartnerModuleSupport;
using ValmeTor.ActionSupport;

using BxPPSBLLModules;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.UISupport
{
    /// <summary>
    /// Wraps an existing SAPbouiCOM.Form, keeps a suffixed caption on it and offers sales-quotation
    /// cleanup for documents opened from a quotation.
    /// </summary>
    public class BxPPSSBOForm : BxForm
    {
        /// <summary>
        /// Returns the license tokens this form requires; subclasses override it to require other
        /// tokens.
        /// </summary>
        protected virtual string[] GetLicenseTokenList()
        {
            return new string[] { "BXPPSBasic" };
        }

        #region Code for SBO-Forms
        /// <summary>
        /// The captured title plus the localized suffix; before InitializeComponent runs the prefix
        /// is null, and C# string concatenation then yields the suffix alone.
        /// </summary>
        public virtual string FormCaption
        {
            get { return myInitialSBOFormTitle + BxPPSLocalization.L.ExtendedByMelnomexBX; }
        }

        /// <summary>
        /// The client's title before the suffix was added; it must be read before the first title
        /// change, or FormCaption would contain the suffix twice.
        /// </summary>
        protected string myInitialSBOFormTitle;

        /// <summary>
        /// Captures the title first, rewrites it only if it differs from FormCaption, and only then
        /// lets the base initialize the form.
        /// </summary>
        public override void InitializeComponent()
        {
            myInitialSBOFormTitle = SBOForm.Title;

            if (SBOForm.Title != FormCaption)
                SBOForm.Title = FormCaption;

            base.InitializeComponent();
        }

        #region needed for extending sbo titles for bxppsdataauthorization
        /// <summary>
        /// After each navigation action the title is compared with FormCaption and rewritten if it
        /// differs; the before-action pass only forwards to the base.
        /// </summary>
        protected override void HandleNavigationEvents(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                if (SBOForm.Title != FormCaption)
                    SBOForm.Title =
                        FormCaption;

            base.HandleNavigationEvents(eventData, bubbleEvent);
        }

        /// <summary>
        /// Same title restore as for navigation, done after the form has switched to find mode.
        /// </summary>
        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                if (SBOForm.Title != FormCaption)
                    SBOForm.Title =
                        FormCaption;

            base.MenuEvent_FindMode(eventData, bubbleEvent);
        }

        /// <summary>
        /// Same title restore as for navigation, done after the form has switched to add mode.
        /// </summary>
        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                if (SBOForm.Title != FormCaption)
                    SBOForm.Title =
                        FormCaption;

            base.MenuEvent_AddMode(eventData, bubbleEvent);
        }
        #endregion
        #endregion

        #region Some more handy stuff

        /// <summary>
        /// Typed access to the application; the cast throws if the form was created with a
        /// BxApplication of another type.
        /// </summary>
        public ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        public BxPPSServiceManager ServiceManager
        {
            get { return App.ServiceManager; }
        }

        /// <summary>
        /// Set by another form's ItemEvent_ComboSelect when this form is opened from that form's
        /// Copy-From combo; otherwise it stays null.
        /// </summary>
        protected BxPPSSBOForm myParentForm;

        protected void SetParentForm(BxPPSSBOForm parentForm)
        {
            myParentForm = parentForm;
        }

        #endregion

        #region constructor
        public BxPPSSBOForm(BxApplication app, SAPbouiCOM.Form frm) : base(app, frm) { }
        public BxPPSSBOForm(BxApplication app, SAPbouiCOM.Form frm, object instanceParam) : base(app, frm, instanceParam) { }
        #endregion

        /// <summary>
        /// DocEntry of the related sales quotation; zero or a negative value makes both quotation
        /// cleanup methods do nothing.
        /// </summary>
        public int SalesQuotationDocEntry { get; set; }

        /// <summary>
        /// True only for the four form type IDs listed; any other ID, including null, gives false.
        /// </summary>
        protected bool IsSalesQuotationTargetDocument(string formTypeID)
        {
            return 
                formTypeID == "139" ||
                formTypeID == "140" ||
                formTypeID == "133" ||
                formTypeID == "60091"
                ;
        }

        /// <summary>
        /// Does nothing unless both SalesQuotationDocEntry and the configured property number are
        /// positive. Otherwise it collects item codes from the quotation lines and from each line's
        /// recursive product tree. It then sets that item property to No on every collected item
        /// through the DI API.
        /// </summary>
        protected void DeselectQuoteItemPropertyX()
        {
            if (SalesQuotationDocEntry > 0 && App.ServiceManager.ConfigService.CSQuoteItemPropertyNumber > 0)
            {
                // Contains keeps each code once, in first-seen order; e.g. line A with tree {C}
                // and line B with tree {C, D} give A, C, B, D, so each item is updated once.
                List<string> itemCodeList = new List<string>();

                BxPPSDataSet.SalesQuotations_LinesDataTable quotationLines = App.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesQueryForDocEntry(App.DBConnectionParams, SalesQuotationDocEntry);

                foreach (BxPPSDataSet.SalesQuotations_LinesRow quotationLine in quotationLines)
                {
                    if (!itemCodeList.Contains(quotationLine.ItemCodeSBO))
                        itemCodeList.Add(quotationLine.ItemCodeSBO);

                    BxPPSDataObjectSet.ProductTrees_LinesObjectList productTreeLines = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreesLineQueryByProductCodeRecursive(App.DBConnectionParams, quotationLine.ItemCodeSBO);

                    foreach (BxPPSDataObjectSet.ProductTrees_LinesObjectRow productTreeLine in productTreeLines)
                    {
                        if (!itemCodeList.Contains(productTreeLine.ItemCodeSBO))
                            itemCodeList.Add(productTreeLine.ItemCodeSBO);
                    }
                }

                foreach (string itemCode in itemCodeList)
                {
                    // A fresh Items object is taken per code and released by the using block, also
                    // on the continue path.
                    using (COMObjRef<SAPbobsCOM.Items> itemObj = new COMObjRef<SAPbobsCOM.Items>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oItems))
                    {
                        // An item that is missing or fails to update is reported to the user and
                        // the remaining items are still processed.
                        if (!itemObj.Obj.GetByKey(itemCode))
                        {
                            App.ShowErrorText(itemCode + ": " + App.DICompany._DICompany.GetLastErrorDescription());
                            continue;
                        }

                        // Update returns 0 on success in the DI API; any other value is reported
                        // with the company's last error, and the loop goes on to the next item.
                        itemObj.Obj.Properties[App.ServiceManager.ConfigService.CSQuoteItemPropertyNumber] = SAPbobsCOM.BoYesNoEnum.tNO;

                        if (itemObj.Obj.Update() != 0)
                            App.ShowErrorText(itemCode + ": " + App.DICompany._DICompany.GetLastErrorDescription());
                    }
                }
            }
        }

        /// <summary>
        /// Finds the quotation's MTO scenario, clears scenario data from its lines, and then
        /// deletes the scenario row together with its references.
        /// </summary>
        protected void RemoveSalesQuotationRecommendationData()
        {
            if (SalesQuotationDocEntry > 0)
            {
                BxPPSDataSet.SalesQuotations_LinesDataTable quotationLines = App.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesQueryForDocEntry(App.DBConnectionParams, SalesQuotationDocEntry);

                string scenarioCode = null;

                // Only the first line with a non-empty MTOScenario is used; scenarios on later
                // lines are not looked at.
                foreach (BxPPSDataSet.SalesQuotations_LinesRow quotationLine in quotationLines)
                {
                    if (string.IsNullOrEmpty(scenarioCode) && !string.IsNullOrEmpty(quotationLine.MTOScenario))
                    {
                        scenarioCode = quotationLine.MTOScenario;
                        break;
                    }
                }

                // Runs even when no scenario code was found; the deletion below uses the code
                // captured above, not the lines' state after this call.
                App.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesRemoveScenario(App.DBConnectionParams, SalesQuotationDocEntry);

                if (!string.IsNullOrEmpty(scenarioCode))
                {
                    BxPPSDataSet.MRPScenarioRow scenario = App.BusinessTransactions.MRPScenario_GetByScenarioCode(App.DBConnectionParams, scenarioCode);

                    // A scenario code without a matching scenario row is skipped without a
                    // message; a failed deletion shows errText and the method returns normally.
                    if (scenario != null)
                    {
                        string errText;
                        if (!App.BusinessTransactions.MRPScenario_DeleteScenarioAndReferences(App.DBConnectionParams, scenario.AbsoluteEntrySBO, out errText, true))
                        {
                            App.ShowErrorText(errText);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Item UID compared against the item of combo-select events to detect use of the Copy-From
        /// combo.
        /// </summary>
        protected const string UID_BUTTONCOPYFROM = "10000330";

        /// <summary>
        /// After a selection in the Copy-From combo, the form that is now active is checked. When
        /// its TypeID is "10022", it is cast to BxPPSSBOForm and given this form as its parent, so
        /// that form must be wrapped by this class or a subclass. Before-action events and other
        /// items only pass to the base.
        /// </summary>
        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            BxFormUI newForm = App.GetActiveForm();

            if (eventData.ItemUID == UID_BUTTONCOPYFROM && eventData.BeforeAction == false)
                if (newForm != null && newForm.TypeID == "10022")
                    ((BxPPSSBOForm)newForm).SetParentForm(this);

            base.ItemEvent_ComboSelect(eventData, bubbleEvent);
        }
    }

    /// <summary>
    /// A form built from a type ID, caption and size with no automatic window sizing; the two null
    /// arguments are forwarded unchanged.
    /// </summary>
    public class BxPPSMatrixForm : BxPPSForm
    {
        public BxPPSMatrixForm(BxApplication app, string typeID, string caption, int width, int height)
            : base(app, typeID, caption, width, height, (int)BoAutoWindowSize.af_NONE, null, null)
        {

        }

        /// <summary>
        /// Adds buttons with UIDs "1" and "2" before the base initialization runs.
        /// </summary>
        public override void InitializeComponent()
        {
            AddButton(null, "1");
            AddButton(null, "2");

            base.InitializeComponent();
        }

        /// <summary>
        /// After the base load completes, it enables the matrix add-row and delete-row menus and
        /// disables the add-mode and find-mode menus. It then calls FindFirstOrLastRecord(true).
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            EnableMatrixAddRowMenu = true;
            EnableMatrixDeleteRowMenu = true;
            EnableAddModeMenu = false;
            EnableFindModeMenu = false;

            FindFirstOrLastRecord(true);
        }
    }

    /// <summary>
    /// Wraps an existing client form around a myCurrentDataRow whose values are mirrored into
    /// UserDataSources, DBDataSources and the UDF form, and keeps a suffixed title.
    /// </summary>
    public class BxPPSSBOFormDA : BxPPSFormDA
    {
        public ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        /// <summary>
        /// Defaults to true; nothing in this class sets it to false.
        /// </summary>
        protected bool myLicenseOK = true;

        protected bool LicenseOK
        {
            get { return myLicenseOK; }
        }

        protected virtual string[] GetLicenseTokenList()
        {
            return new string[] { "BXPPSBasic" };
        }

        #region constructor
        public BxPPSSBOFormDA(BxApplication app, SAPbouiCOM.Form frm) : base(app, frm, null) { }
        public BxPPSSBOFormDA(BxApplication app, SAPbouiCOM.Form frm, object instanceParam) : base(app, frm, instanceParam) { }
        #endregion

        #region Code for SBO-Forms
        public override string FormCaption
        {
            get { return myInitialSBOFormTitle + BxPPSLocalization.L.ExtendedByMelnomexBX; }
        }

        protected string myInitialSBOFormTitle;

        public override void InitializeComponent()
        {
            myInitialSBOFormTitle = SBOForm.Title;

            if (SBOForm.Title != FormCaption)
                SBOForm.Title = FormCaption;

            base.InitializeComponent();

        }

        #region needed for extending sbo titles for bxppsdataauthorization
        /// <summary>
        /// When the title differs from FormCaption, the suffix is appended to the current title
        /// instead of the title being replaced by FormCaption.
        /// </summary>
        protected override void HandleNavigationEvents(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                if (SBOForm.Title != FormCaption)
                    SBOForm.Title =
                        SBOForm.Title + BxPPSLocalization.L.ExtendedByMelnomexBX;

            base.HandleNavigationEvents(eventData, bubbleEvent);
        }

        /// <summary>
        /// After find mode is entered, the title is adjusted, the base handler runs, and then all
        /// BxPPS user data sources are emptied.
        /// </summary>
        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                if (SBOForm.Title != FormCaption)
                    SBOForm.Title =
                        SBOForm.Title + BxPPSLocalization.L.ExtendedByMelnomexBX;

            base.MenuEvent_FindMode(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
                EmptyAllBxPPSUserDataSources();
        }

        /// <summary>
        /// Same sequence as find mode: adjust the title, run the base handler, then empty the user
        /// data sources.
        /// </summary>
        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                if (SBOForm.Title != FormCaption)
                    SBOForm.Title =
                        SBOForm.Title + BxPPSLocalization.L.ExtendedByMelnomexBX;

            base.MenuEvent_AddMode(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
                EmptyAllBxPPSUserDataSources();
        }

        /// <summary>
        /// Joins the tokens with ", " into a localized message; with the default list the message
        /// names "BXPPSBasic" alone.
        /// </summary>
        protected void ShowFunctionLicenseErrorMessage()
        {
            App.ShowErrorText(BxPPSLocalization.L.DontHaveLicenseForThisFunctionFormat(string.Join(", ", GetLicenseTokenList())));
        }

        #endregion

        /// <summary>
        /// Applies the same suffix rule after a form data load event; the before-action pass goes
        /// only to the base.
        /// </summary>
        public override void FormDataEvent_Load(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
                if (SBOForm.Title != FormCaption)
                    SBOForm.Title =
                        SBOForm.Title + BxPPSLocalization.L.ExtendedByMelnomexBX;

            base.FormDataEvent_Load(eventData, bubbleEvent);
        }
        #endregion

        #region Some more handy stuff

        public BxPPSServiceManager ServiceManager
        {
            get { return App.ServiceManager; }
        }

        /// <summary>
        /// Since sbo's DBDataSource allows reading of strings only, this method provides an easier access to 
        /// the values of such data sources.
        /// </summary>
        /// <param name="col">DataColumn to identify the value</param>
        /// <returns>trimmed string value</returns>
        public string GetDBDataColumnValueAsString(DataColumn col)
        {
            // Only offset 0 of the data source is read, and TrimEnd strips trailing spaces only,
            // so leading spaces stay.
            DBDataSource dbDataSource = SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(col.Table));
            return dbDataSource.GetValue(BxCoreUtility.DBColumnName(col), 0).TrimEnd();
        }

        /// <summary>
        /// load data from sbo form's DBDataSources into myCurrentDataRow
        /// </summary>
        protected void LoadDataFromFormDSIntoCurrentDataRow()
        {
            // Throws when no current row exists. Otherwise it copies only transient columns, each
            // read from offset 0 of the DBDataSource named after the row's table and trimmed on
            // both sides.
            if (myCurrentDataRow != null)
            {
                foreach (DataColumn col in myCurrentDataRow.Table.Columns)
                {
                    string sboStringValue = null;
                    if (BxCoreUtility.IsTransientColumn(col))
                        try
                        {
                            // Any exception for a column is swallowed, and the loop moves on to
                            // the next column.
                            sboStringValue = SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(myCurrentDataRow.Table)).GetValue(BxCoreUtility.DBColumnName(col), 0).Trim();
                            BxCoreUtility.SetValueForDSString(myCurrentDataRow, col, sboStringValue);
                        }
                        catch (Exception)
                        {
                        }
                }
            }
            else
                throw new Exception(BxPPSLocalization.L.MyCurrentDataRowIsNull);
        }

        /// <summary>
        /// Subclasses must override this to create myCurrentDataRow; OnAddButtonPressed calls it
        /// when no row exists, and this base version throws.
        /// </summary>
        protected virtual void InstanciateNewCurrentDataRow()
        {
            throw new Exception(BxPPSLocalization.L.InstanciateNewCurrentDataRowNeedsToBeOverridden);
        }

        /// <summary>
        /// Public access to FindUserDataSource, used by CopyCurrentDataRowToUDFForm for its
        /// per-column lookup.
        /// </summary>
        public UserDataSource _GetUDSForName(string name)
        {
            return FindUserDataSource(name);
        }

        /// <summary>
        /// A null uds is ignored, and myCurrentDataRow is read without a null check, so callers
        /// must set it first. Empty values become IntToString(0) for long-number sources and
        /// DoubleToString(0.0) for quantity sources. Other types get the string as is.
        /// </summary>
        protected void SetUDSFieldValueFromCurrentDataRow(UserDataSource uds, DataColumn col)
        {
            if (uds != null)
            {
                string value = BxCoreUtility.ToString(myCurrentDataRow[col.ColumnName]);

                if (uds.DataType == BoDataType.dt_LONG_NUMBER && BxUIComponentBase.IsEmpty(value))
                    value = BxCoreUtility.IntToString(0);
                else if (uds.DataType == BoDataType.dt_QUANTITY && BxUIComponentBase.IsEmpty(value))
                    value = BxCoreUtility.DoubleToString(0.0);

                try
                {
                    uds.ValueEx = value;
                }
                catch (Exception ex)
                {
                    // Wraps the failure with the value, UID, data type and length, and keeps the
                    // original exception as inner exception.
                    throw new Exception(BxPPSLocalization.L.CannotSetValueToUDSOfTypeFormat(value, uds.UID, uds.DataType, uds.Length), ex);
                }
            }
        }

        /// <summary>
        /// Writes each row value to the UserDataSource that has the column's normalized name; a
        /// null current row does nothing, whereas LoadDataFromFormDSIntoCurrentDataRow throws in
        /// that case.
        /// </summary>
        public void LoadUDSValuesFromCurrentDataRow()
        {
            if (myCurrentDataRow != null)
            {
                foreach (DataColumn col in myCurrentDataRow.Table.Columns)
                {
                    UserDataSource uds = FindUserDataSource(BxCoreUtility.GetNormalizedColumnName(col));

                    if (uds != null)
                        SetUDSFieldValueFromCurrentDataRow(uds, col);
                }
            }
        }

        /// <summary>
        /// The reverse of LoadUDSValuesFromCurrentDataRow: each matching source is read through the
        /// getter for its data type and stored in the row column.
        /// </summary>
        public void SaveUDSValuesIntoCurrentDataRow()
        {
            if (myCurrentDataRow != null)
            {
                foreach (DataColumn col in myCurrentDataRow.Table.Columns)
                {
                    UserDataSource uds = FindUserDataSource(BxCoreUtility.GetNormalizedColumnName(col));

                    if (uds != null)
                    {
                        // A source of any other data type throws, and columns handled earlier in
                        // this loop are already written to the row.
                        if (uds.DataType == BoDataType.dt_SHORT_TEXT ||
                        uds.DataType == BoDataType.dt_LONG_TEXT)
                            myCurrentDataRow[col.ColumnName] =
                                GetUDSStringValue(col);
                        else if (uds.DataType == BoDataType.dt_LONG_NUMBER)
                            myCurrentDataRow[col.ColumnName] =
                                GetUDSIntValue(col);
                        else if (uds.DataType == BoDataType.dt_SHORT_NUMBER)
                            myCurrentDataRow[col.ColumnName] =
                                GetUDSShortValue(col);
                        else if (uds.DataType == BoDataType.dt_DATE)
                            myCurrentDataRow[col.ColumnName] =
                                GetUDSDateTimeValue(col);
                        else if (uds.DataType == BoDataType.dt_QUANTITY)
                            myCurrentDataRow[col.ColumnName] =
                                GetUDSDecimalValue(col);
                        else
                            throw new Exception(BxPPSLocalization.L.UDSHasUnhandledDatatypeFormat(uds.UID, uds.DataType.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// copies the current data row values to the UDF form editboxes
        /// </summary>
        protected void CopyCurrentDataRowToUDFForm()
        {
            // Unlike the UDS loaders, this method throws on a null row.
            if (myCurrentDataRow == null)
                throw new Exception(BxPPSLocalization.L.MyCurrentDataRowIsNull);

            // These defaults let RestoreUDFFormState run in the finally block even if
            // OpenUDFFormAllCategories throws before setting them.
            bool prevCatListWantVisible = false;
            string prevCurrentCategory = null;

            try
            {
                // Shows all UDF categories and returns the previous list visibility and category,
                // which the finally block uses to restore them.
                OpenUDFFormAllCategories(out prevCatListWantVisible, out prevCurrentCategory);

                // Both forms stay frozen while fields are set; the finally block unfreezes this
                // form, then the UDF form, then restores the UDF state, on success or exception.
                if (UDFForm != null)
                    UDFForm.Freeze(true);

                Freeze();

                foreach (DataColumn col in myCurrentDataRow.Table.Columns)
                {
                    // SBO and transient columns are skipped. A remaining column is written only if
                    // a UserDataSource with its normalized name exists, but the value goes to the
                    // UDF form field, and the source's data type only selects the zero default.
                    if (BxCoreUtility.IsSBOColumn(col) == false &&
                        BxCoreUtility.IsTransientColumn(col) == false)
                    {
                        UserDataSource uds = _GetUDSForName(BxCoreUtility.GetNormalizedColumnName(col));

                        if (uds != null)
                        {
                            object value = myCurrentDataRow[col.ColumnName];
                            // A database null is DBNull.Value rather than null, so it is not
                            // filtered by this check and is passed to BxCoreUtility.ToString.
                            if (value != null)
                            {
                                string sboStringValue = BxCoreUtility.ToString(myCurrentDataRow[col.ColumnName]);

                                if (uds.DataType == BoDataType.dt_LONG_NUMBER && BxUIComponentBase.IsEmpty(sboStringValue))
                                    sboStringValue = BxCoreUtility.IntToString(0);
                                else if (uds.DataType == BoDataType.dt_QUANTITY && BxUIComponentBase.IsEmpty(sboStringValue))
                                    sboStringValue = BxCoreUtility.DoubleToString(0.0);

                                // The field is addressed by the table's DB name and the raw
                                // ColumnName, not by the normalized name used for the lookup.
                                SetFieldValueInUDFForm(BxCoreUtility.DBTableName(myCurrentDataRow.Table), col.ColumnName, sboStringValue);
                            }
                        }
                    }
                }
            }
            finally
            {
                UnFreeze();

                if (UDFForm != null)
                    UDFForm.Freeze(false);

                RestoreUDFFormState(prevCatListWantVisible, prevCurrentCategory);
            }
        }
        #endregion

        /// <summary>
        /// The base handler runs first on both passes. Before the add, the method sets
        /// myUpdatingInProgress, calls PressTab and creates a current row if none exists. After a
        /// successful add, it empties the user data sources only while bubbleEvent.Value is true,
        /// then redraws the screen.
        /// </summary>
        public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnAddButtonPressed(eventData, bubbleEvent);

            try
            {
                if (eventData.BeforeAction)
                {
                    myUpdatingInProgress = true;

                    PressTab();

                    if (myCurrentDataRow == null)
                        InstanciateNewCurrentDataRow();
                }
                else
                {
                    if (eventData.ActionSuccess)
                    {
                        myUpdatingInProgress = true;

                        if (bubbleEvent.Value == true)
                            EmptyAllBxPPSUserDataSources();

                        RedrawScreen();
                    }
                }
            }
            finally
            {
                // Resets the flag on every path, including exceptions, so it is true only while
                // this handler runs.
                myUpdatingInProgress = false;
            }
        }
    }

    #region status text
    /// <summary>
    /// Forwards status messages from BLL operations to the client's progress bar and status texts;
    /// step texts pass through the given delegate first.
    /// </summary>
    public class BxPPSStatusDisplaySimple
    {
        protected ValmeTor myApp;
        protected string myStartText;
        protected BxPPSStatusTextDelegate myStatusText;

        public BxPPSStatusDisplaySimple(ValmeTor app, string startText, BxPPSStatusTextDelegate statusText)
        {
            myApp = app;
            myStartText = startText;
            myStatusText = statusText;
        }

        /// <summary>
        /// BeginOperation stops any running bar and starts a new one with steps + 1 positions,
        /// advancing it once right away. For example, steps = 4 gives 5 positions with 1 already
        /// used, leaving 4 for OperationStep calls. A step with steps = 0 only changes the text.
        /// </summary>
        public virtual void StatusDisplayParam(BxPPSBLLModule.BxPPSStatusDisplayMessageType msgType, string text, int steps)
        {
            switch (msgType)
            {
                case BxPPSBLLModule.BxPPSStatusDisplayMessageType.BeginOperation:
                    if (!myApp.IsProgressbarStopped)
                        myApp.StopProgressBar();

                    myApp.StartProgressBar(myStartText, steps + 1, true);
                    myApp.IncrementProgressBar();
                    break;

                case BxPPSBLLModule.BxPPSStatusDisplayMessageType.OperationStep:
                    // Failures while updating the step text or the bar go only to debug output, so
                    // the reported operation is not interrupted.
                    try
                    {
                        myApp.ShowProgressbarText(myStatusText(text));
                        if (steps != 0)
                            myApp.IncrementProgressBar();
                    }
                    catch (Exception ex)
                    {
                        myApp.DebugWriteLine("NonFatal exception workaround 1 " + ex.ToString());
                    }
                    break;

                // EndOperation stops the bar, ErrorMessage and SimpleMessage become error and
                // green texts, and any other message type is ignored.
                case BxPPSBLLModule.BxPPSStatusDisplayMessageType.EndOperation:
                    myApp.StopProgressBar();
                    break;

                case BxPPSBLLModule.BxPPSStatusDisplayMessageType.ErrorMessage:
                    myApp.ShowErrorText(text);
                    break;

                case BxPPSBLLModule.BxPPSStatusDisplayMessageType.SimpleMessage:
                    myApp.ShowGreenText(text);
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds a labeled field for a DataColumn whose value selector is a combo box listing time
    /// units, optionally bound to a user data source.
    /// </summary>
    public class BxPPSTimeUoMComboEditText
    {
        protected BxLabeledItem myItem;

        public BxLabeledItem Item
        {
            get { return myItem; }
        }

        public ComboBox ComboBox
        {
            get { return myItem.ValueSelectorAsComboBox; }
        }

        /// <summary>
        /// Passes a null selector column, so the combo box is not bound to a user data source.
        /// </summary>
        public BxPPSTimeUoMComboEditText(ValmeTor app, BxItemBox parent, DataColumn editColumn, bool displayValue) :
            this(app, parent, editColumn, displayValue, null) { }

        public BxPPSTimeUoMComboEditText(ValmeTor app, BxItemBox parent, DataColumn editColumn, bool displayValue, DataColumn valueSelectorColumn)
        {
            BxLabeledItem edYears = null;

            BxPPSDataSet.TimeUnitsDataTable timeUnits = app.BLLModulesManager.GetUnitConversionModule().TimeUnits;

            string valueSelectorColumnUID = valueSelectorColumn == null ? null : BxCoreUtility.GetNormalizedColumnName(valueSelectorColumn);

            // The flags are 4 | 8, plus 32 when displayValue is true, e.g. 44 for true and 12 for
            // false; the selector UID is null when no selector column is given.
            edYears = parent.AddLabeledItemForDataTableColumn(
                    editColumn,
                    (uint)((displayValue ? 32 : 0) | 4 | 8),
                    BxLinkedObject.None, null, false, false, true, null, null, false,
                    valueSelectorColumnUID);

            if (valueSelectorColumn != null)
            {
                // The source is created only when the form was not loaded from an SRF definition;
                // the combo box is bound to a source of that name in both cases.
                if (parent.ContainerForm.LoadedFromSRF == false)
                {
                    parent.ContainerForm.CreateUserDataSource(BxCoreUtility.GetNormalizedColumnName(valueSelectorColumn),
                        TxUtility.GetBxDataTypeForDataColumn(valueSelectorColumn),
                        BxCoreUtility.GetDataColumnMaxLength(valueSelectorColumn));
                }

                edYears.ValueSelectorAsComboBox.DataBind.SetBound(true, null, BxCoreUtility.GetNormalizedColumnName(valueSelectorColumn));
            }

            // The count is read once because each Remove at index 0 shortens the list; checking
            // the live Count would stop halfway, e.g. after 2 of 4 values.
            if (edYears.ValueSelectorAsComboBox.ValidValues.Count > 0)
            {
                int count = edYears.ValueSelectorAsComboBox.ValidValues.Count;
                for (int i = 0; i < count; i++)
                    edYears.ValueSelectorAsComboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            // A blank entry comes first so that no time unit can be chosen; then one entry follows
            // per time unit, with Code as value and Name as description.
            edYears.ValueSelectorAsComboBox.ValidValues.Add("", "");

            foreach (BxPPSDataSet.TimeUnitsRow utimeUnitsRow in timeUnits)
                edYears.ValueSelectorAsComboBox.ValidValues.Add(utimeUnitsRow.Code, utimeUnitsRow.Name);

            myItem = edYears;
        }
    }
}
