/*
 * Extends the sales quotation system form with an MRP date field and a check control, and runs MRP
 * checks and MTO scenario calculations for the quotation's lines. InitializeComponentExtended adds
 * these controls unless the form already holds an item with the MRP date UID; in that case a flag
 * turns off every handler below that touches the date or the check control. Pressing the check
 * control does one of two things: it runs a plain MRP check and writes the returned date, or, with
 * advanced recommendation on, it gathers scenarios and opens the simulation parameters form.
 * OnMRPCalculateButtonPressed then rebuilds the scenario, stores the recommendations and writes
 * MRP dates and colors back into the matrix. Cancel and close capture the scenario before the
 * action and delete it afterwards if the quotation is no longer open. The readers that build MRP
 * input skip typed rows and rows without an item or a positive quantity, and use only the marked
 * rows when any row is marked.
 */
using System;
using System.Collections.Generic;

using BxLib;
using BxLibCore;

using SAPbobsCOM;

using BxPPSDataSets;

using MRPScenarioRow = BxPPSDataSets.BxPPSDataSet.MRPScenarioRow;
using SalesQuotationsRow = BxPPSDataSets.BxPPSDataSet.SalesQuotationsRow;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Wraps the system form whose type is FORM_TYPE_CODE, using the item lookup, data sources and
    /// event hooks it inherits from BxPPSSBOForm.
    /// </summary>
    public class SBOFrm_SalesQuotation : global::ValmeTor.UISupport.BxPPSSBOForm
    {
        public const string FORM_TYPE_CODE = "149";

        /// <summary>
        /// Same string as UID_ITEM, but this names a form item while UID_ITEM names a matrix
        /// column, so they are looked up in different collections.
        /// </summary>
        protected const string UID_OKBUTTON = "1";
        /// <summary>
        /// Copy-to combo; ItemEvent_ComboSelect reacts to it after the selection completes.
        /// </summary>
        protected const string UID_BUTTONCOPYTO = "10000329";
        /// <summary>
        /// Edit text added by InitializeComponentExtended, whose presence before that method runs
        /// means the date is handled elsewhere.
        /// </summary>
        protected const string UID_MRPDATE = "BXPPS100";
        /// <summary>
        /// Picture or image button placed to the right of the MRP date; pressing it starts
        /// OnMRPCheckButtonPressed.
        /// </summary>
        protected const string UID_MRPCHECK = "BXPPS101";
        /// <summary>
        /// Date user data source bound to the MRP date edit text; the code reads and writes the
        /// date only through this source.
        /// </summary>
        protected const string UID_MRPDATEDATASOURCE = "DSMRPDT";
        protected const string UID_POSTINGDATE = "10";
        /// <summary>
        /// Rows whose combo in this column has a non-empty selection are skipped by the matrix
        /// loops, so only rows without a type are read as item lines.
        /// </summary>
        protected const string UID_TYPE = "257";
        protected const string UID_WAREHOUSE = "24";
        protected const string UID_ITEM = "1";
        protected const string UID_QUANTITY = "11";
        /// <summary>
        /// Line number column, used for order references and matched against the document line of
        /// each recommendation.
        /// </summary>
        protected const string UID_LINE = "110";
        /// <summary>
        /// UID of the document lines matrix that the Matrix property resolves.
        /// </summary>
        protected const string UID_Matrix = "38";
        /// <summary>
        /// Combo parsed as a boolean; when any considered row is true, only those rows feed the MRP
        /// input, otherwise all of them do.
        /// </summary>
        protected const string COL_MRPMARK = "U_BXPMRPMrk";
        /// <summary>
        /// Scenario column, kept non-editable except while OnMRPCalculateButtonPressed writes the
        /// new scenario code into it.
        /// </summary>
        protected const string COL_SCENARIO = "U_BXPMTOSc";
        /// <summary>
        /// The begin and end date and time columns are cleared and refilled by UpdateMTODates, each
        /// as a date cell plus a time cell.
        /// </summary>
        protected const string COL_MRPBEGINDATE = "U_BXPMRPBDt";
        protected const string COL_MRPBEGINTIME = "U_BXPMRPBTm";
        protected const string COL_MRPENDDATE = "U_BXPMRPEDt";
        protected const string COL_MRPENDTIME = "U_BXPMRPETm";
        /// <summary>
        /// Delivery date and time cells are colored together by UpdateMTODates, as are the
        /// ready-for-delivery pair below.
        /// </summary>
        protected const string COL_DELIVERYDATE = "25";
        protected const string COL_DELIVERYTIME = "U_BXPDelTm";
        protected const string COL_READYFORDELIVERYDATE = "U_BXPRdDDt";
        protected const string COL_READYFORDELIVERYTIME = "U_BXPRdDTm";

        /// <summary>
        /// Menu UID added to the goto menu in OnLoadCompleted and answered in MenuEventHandler.
        /// </summary>
        public const string MENU_CalculateSalesQuotation = "BXCSQ";

        /// <summary>
        /// Written as ForeColor on date cells; UpdateMTODates uses a literal 0 for the normal
        /// state, the same value as RGB_BLACK.
        /// </summary>
        protected const int RGB_BLACK = 0x000000;
        protected const int RGB_RED = 0x000ff;

        /// <summary>
        /// Filled on first use of the Matrix property and reused afterwards.
        /// </summary>
        protected SAPbouiCOM.Matrix myMatrixCached;
        /// <summary>
        /// Scenario code taken from the matrix or passed in by a calculation; it is excluded from
        /// the scenario query and is the scenario deleted on recalculation, cancel or close.
        /// </summary>
        protected string myScenarioCode;
        /// <summary>
        /// Whether quotation-owned simulated scenarios are deleted and rerun in
        /// OnMRPCalculateButtonPressed; handed to the simulation parameters form with the current
        /// value.
        /// </summary>
        protected bool myRerunMRP;
        /// <summary>
        /// Each pair holds a scenario row and whether it is marked as simulated; rebuilt on every
        /// check press with the flags carried over by scenario code.
        /// </summary>
        protected List<KeyValuePair<MRPScenarioRow, bool>> mySimScenarioCodes;
        /// <summary>
        /// Document entry captured before a cancel or close so SalesQuotationCanceledOrClosed can
        /// look the quotation up afterwards.
        /// </summary>
        protected int mySalesQuotationDocEntry;

        /// <summary>
        /// Copy of the advanced recommendation setting taken at initialization;
        /// OnMRPCheckButtonPressed reads the setting from the config service directly.
        /// </summary>
        protected bool myAdvancedRecommendation = false;

        /// <summary>
        /// True when the MRP date item already existed at initialization; every MRP date handler
        /// checks this flag and does nothing while it is set.
        /// </summary>
        protected bool myOtherBXAddOnAlreadyHandlingMRPDate = false;

        public SBOFrm_SalesQuotation(BxApplication app, SAPbouiCOM.Form form) : base(app, form) { }

        /// <summary>
        /// The UDF field is added before base.PreInitialize runs, so it is already in the list
        /// during that call.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            myUIDsToDisableAndNotUsedInUDFForm.Add("U_BXPUndon");
            base.PreInitialize(instanceParam);
        }

        /// <summary>
        /// Opens a progress bar with 10 steps and freezes the form while the extra controls are
        /// built. On failure the bar is stopped and the error rethrown with its message; on success
        /// the bar stays open until OnLoadCompleted. UnFreeze runs in both cases, and
        /// base.InitializeComponent is reached only when no exception escaped.
        /// </summary>
        public override void InitializeComponent()
        {
            try
            {
                App.StartProgressBar(BxPPSLocalization.L.ConstructingExtendedSalesQuotationForm, 10);
                Freeze();
                InitializeComponentExtended();
            }
            catch (Exception exc)
            {
                App.StopProgressBar();
                throw new Exception(exc.Message, exc);
            }
            finally
            {
                UnFreeze();
            }
            base.InitializeComponent();
        }

        /// <summary>
        /// Closes the progress bar opened in InitializeComponent and adds the calculate entry to
        /// the goto menu once the form has finished loading.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            App.StopProgressBar();
            base.OnLoadCompleted();

            AddToGotoMenuOnSBOSystemForm(MENU_CalculateSalesQuotation, BxPPSLocalization.L.CalculateSalesQuotation);
        }

        /// <summary>
        /// Copies panes, position and size. The argument order is target then source, which is the
        /// reverse of CopyItemPropertiesPaneParams.
        /// </summary>
        private void CopyItemProperties(SAPbouiCOM.Item targetItem, SAPbouiCOM.Item sourceItem)
        {
            targetItem.FromPane = sourceItem.FromPane;
            targetItem.ToPane = sourceItem.ToPane;
            targetItem.Left = sourceItem.Left;
            targetItem.Top = sourceItem.Top;
            targetItem.Height = sourceItem.Height;
            targetItem.Width = sourceItem.Width;
        }

        /// <summary>
        /// Copies only the pane range, so the new item shows on the same folder panes as the source
        /// item; source comes first here.
        /// </summary>
        private void CopyItemPropertiesPaneParams(SAPbouiCOM.Item sourceItem, SAPbouiCOM.Item targetItem)
        {
            targetItem.FromPane = sourceItem.FromPane;
            targetItem.ToPane = sourceItem.ToPane;
        }
        
        /// <summary>
        /// Builds the MRP date label, edit text and check control under the two reference items and
        /// resets the scenario state. The early return leaves the scenario fields at their
        /// defaults, which is why the event handlers check myOtherBXAddOnAlreadyHandlingMRPDate
        /// before using them.
        /// </summary>
        private void InitializeComponentExtended()
        {
            myAdvancedRecommendation = this.ServiceManager.ConfigService.MTOAdvRecommendation;
            myOtherBXAddOnAlreadyHandlingMRPDate = false;

            // These two existing items only anchor position and width; the label goes under the
            // first and the edit text under the second.
            SAPbouiCOM.Item refPostingDate = SBOFormItems.Item("30");
            SAPbouiCOM.Item refSalesQuotationNumber = SBOFormItems.Item("29");

            if (FindItem(UID_MRPDATE) != null)
            {
                //Another BXAddOn already handling MRPDate
                //Make no modifications and return
                myOtherBXAddOnAlreadyHandlingMRPDate = true;
                return;
            }

            // Inclusão do Label "Data MRP" na Cotação de venda
            SAPbouiCOM.Item mrpDateStaticText = AddStaticText(refPostingDate.Left, refPostingDate.Top + 2 * refPostingDate.Height + 2, BxPPSLocalization.L.MRPDate, refPostingDate.Width);
            // Made 15 narrower than the anchor to leave room for the check control placed right
            // after its right edge.
            SAPbouiCOM.Item mrpDate = AddEditText(refSalesQuotationNumber.Left, refSalesQuotationNumber.Top + 2 * refSalesQuotationNumber.Height + 2, refSalesQuotationNumber.Width - 15, UID_MRPDATE);
            // The date source has to exist before the edit text can be bound to it on the next
            // line.
            SBOFormUserDataSources.Add(UID_MRPDATEDATASOURCE, SAPbouiCOM.BoDataType.dt_DATE, 18);
            ((SAPbouiCOM.EditText)mrpDate.Specific).DataBind.SetBound(true, null, UID_MRPDATEDATASOURCE);
            mrpDateStaticText.LinkTo = UID_MRPDATE;
            CopyItemPropertiesPaneParams(refSalesQuotationNumber, mrpDateStaticText);
            CopyItemPropertiesPaneParams(refSalesQuotationNumber, mrpDate);
            // The date is shown but never typed in; it is disabled now and kept non-editable in
            // every form mode, so only code sets it.
            mrpDate.Enabled = false;
            mrpDate.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, (int)SAPbouiCOM.BoAutoFormMode.afm_All, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

            // display da imagem chamando o button de recalculo da cotação
            if (App.DBConnectionParams.SBOVersion >= BoSuppSysInfo.ssiSAPBusinessOne90)
            {
                var mrpCheck = SBOFormItems.Add(UID_MRPCHECK, SAPbouiCOM.BoFormItemTypes.it_PICTURE);
                mrpCheck.Width = 16;
                mrpCheck.Height = 16;
                mrpCheck.Top = mrpDate.Top - 1;
                mrpCheck.Left = mrpDate.Left + mrpDate.Width;
                CopyItemPropertiesPaneParams(refSalesQuotationNumber, mrpCheck);
                ((SAPbouiCOM.PictureBox)mrpCheck.Specific).Picture = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, "CFL88.bmp");
                // Linking to the date item ties the control to the MRP date field, as the label is
                // linked above.
                mrpCheck.LinkTo = UID_MRPDATE;
            }
            else
            {
                SAPbouiCOM.Item mrpCheck = SBOFormItems.Add(UID_MRPCHECK, SAPbouiCOM.BoFormItemTypes.it_BUTTON);
                mrpCheck.Width = 15;
                mrpCheck.Height = mrpDate.Height;
                mrpCheck.Top = mrpDate.Top;
                mrpCheck.Left = mrpDate.Left + mrpDate.Width;
                CopyItemPropertiesPaneParams(refSalesQuotationNumber, mrpCheck);
                ((SAPbouiCOM.Button)mrpCheck.Specific).Type = SAPbouiCOM.BoButtonTypes.bt_Image;
                ((SAPbouiCOM.Button)mrpCheck.Specific).Image = "SALESMAN";
                mrpCheck.LinkTo = UID_MRPDATE;
            }
            // Starts each form with no scenario, an empty simulation list and no rerun, so the
            // first check press carries no old simulated flags.
            myScenarioCode = null;
            mySimScenarioCodes = new List<KeyValuePair<MRPScenarioRow, bool>>();
            myRerunMRP = false;

            // inibi edição do campo area de texto no grid de itens
            ((SAPbouiCOM.Column)((SAPbouiCOM.Matrix)Matrix).Columns.Item(COL_SCENARIO)).Editable = false;
        }

        /// <summary>
        /// Resolves the matrix item on first access and caches its specific object; every later
        /// call returns the cached instance.
        /// </summary>
        protected SAPbouiCOM.Matrix Matrix { get { if (myMatrixCached == null) myMatrixCached = (SAPbouiCOM.Matrix)FindItem(UID_Matrix).Specific; return myMatrixCached; } }

        /// <summary>
        /// Parses the bound data source value into a date. Any failure reading the source is
        /// rethrown with a message naming the source. If the source lookup returns null,
        /// DateTime.MinValue is returned as the empty date.
        /// </summary>
        private DateTime GetMRPDateValue()
        {
            try
            {
                SAPbouiCOM.UserDataSource mrpDateDataSource = SBOFormUserDataSources.Item(UID_MRPDATEDATASOURCE);
                if (mrpDateDataSource != null)
                    return BxCoreUtility.DateParse(mrpDateDataSource.ValueEx);

            }
            catch (Exception exc)
            {
                throw new Exception(BxPPSLocalization.L.NoUserDataSourceFoundForFormat(UID_MRPDATEDATASOURCE), exc);
            }
            return DateTime.MinValue; //System nao aceita NULL, apenas em datas
        }

        /// <summary>
        /// Writes the date through the bound data source, formatted by BxCoreUtility.DateToString;
        /// failures are rethrown with the source name as in GetMRPDateValue.
        /// </summary>
        private void SetMRPDateValue(DateTime date)
        {
            try
            {
                SAPbouiCOM.UserDataSource mrpDateDataSource = SBOFormUserDataSources.Item(UID_MRPDATEDATASOURCE);
                if (mrpDateDataSource != null)
                    mrpDateDataSource.ValueEx = BxCoreUtility.DateToString(date);
            }
            catch (Exception exc)
            {
                throw new Exception(BxPPSLocalization.L.NoUserDataSourceFoundForFormat(UID_MRPDATEDATASOURCE), exc);
            }
        }

        /// <summary>
        /// Returns the first non-empty scenario code found among untyped rows, scanning from row 1;
        /// returns null when the matrix has no rows or no row carries a scenario.
        /// </summary>
        private string GetScenarioCode()
        {
            for (int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
            {
                // A null Selected means no type is chosen, which counts as empty and keeps the
                // row.
                string columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                if (!BxUIComponentBase.IsEmpty(columnType))
                {
                    continue;
                }
                string scenario = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_SCENARIO, iRow)).Value;
                if (!BxUIComponentBase.IsEmpty(scenario))
                    return scenario;
            }
            return null;
        }


        /// <summary>
        /// Builds the plain MRP check input from the matrix. Every entry shares the quotation's
        /// start date from the DB data source, a due date of tomorrow and the production order
        /// allocation strategy. The first pass only finds out whether any row is marked, and the
        /// second pass builds the entries.
        /// </summary>
        private List<global::ValmeTor.BusinessServiceFramework.BxPPSBSMRP.MRPCheckItemEntry> GetItemListForMRPCheck()
        {
            DateTime startDate = BxCoreUtility.DateParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSet.Me.SalesQuotations), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesQuotations.StartDateColumn)));
            DateTime dueDate = DateTime.Today.AddDays(1);

            List<global::ValmeTor.BusinessServiceFramework.BxPPSBSMRP.MRPCheckItemEntry> entries = new List<global::ValmeTor.BusinessServiceFramework.BxPPSBSMRP.MRPCheckItemEntry>();

            // Apenas linhas marcadas, caso existe alguma
            bool someRecommendationMarked = false;
            // First pass: sets the flag as soon as one untyped row has its MRP mark true; nothing
            // is collected yet.
            for(int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
            {
                string columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                if (!BxUIComponentBase.IsEmpty(columnType))
                {
                    continue;
                }
                if (BxCoreUtility.BoolParse(((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_MRPMARK, iRow)).Selected.Value))
                {
                    someRecommendationMarked = true;
                }
            }
            // Second pass: filters the rows and builds one entry per row that remains.
            for(int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
            {
                string columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                if (!BxUIComponentBase.IsEmpty(columnType))
                {
                    continue;
                }
                string itemCode = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_ITEM, iRow)).Value;
                decimal quantity = BxCoreUtility.DecimalParse(((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_QUANTITY, iRow)).Value);
                string warehouse = null;
                // The warehouse is read only when its column is visible; otherwise it stays null.
                if (((SAPbouiCOM.Column)((SAPbouiCOM.Matrix)Matrix).Columns.Item(UID_WAREHOUSE)).Visible)
                    warehouse = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_WAREHOUSE, iRow)).Value;

                // Rows with no item or a quantity of zero or less are skipped, so a blank trailing
                // row never reaches MRP.
                if (BxUIComponentBase.IsEmpty(itemCode) || quantity <= 0.0M)
                {
                    // Linha Fantasma!?
                    continue;
                }
                
                // With rows 1 to 3 and only row 2 marked, only row 2 becomes an entry; with none
                // marked, all three do.
                if (!someRecommendationMarked || BxCoreUtility.BoolParse(((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_MRPMARK, iRow)).Selected.Value))
                {
                    global::ValmeTor.BusinessServiceFramework.BxPPSBSMRP.MRPCheckItemEntry entry = new global::ValmeTor.BusinessServiceFramework.BxPPSBSMRP.MRPCheckItemEntry();
                    entry.ItemCode = itemCode;
                    entry.Quantity = quantity;
                    // An empty warehouse cell is passed as null instead of an empty string.
                    entry.Warehouse = BxUIComponentBase.IsEmpty(warehouse) ? null : warehouse;
                    entry.DueDate = dueDate;
                    entry.StartDate = startDate;
                    entry.AllocationStrategy = BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.ProductionOrder;
                    entries.Add(entry);
                }
            }
            return entries;
        }
        /// <summary>
        /// Builds sales quotation line references for the MTO scenario run, using the same type,
        /// ghost row and mark filters as GetItemListForMRPCheck.
        /// </summary>
        private List<BxPPSBOImplementations.BxOrderReference> GetOrderListForMRPCheck()
        {
            List<BxPPSBOImplementations.BxOrderReference> entries = new List<BxPPSBOImplementations.BxOrderReference>();

            // Reads the document entry from row 0 of the header data source; for a quotation
            // without a positive entry the method returns an empty list.
            int docEntry = BxCoreUtility.IntParse(SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(BxPPSDataSet.Me.SalesQuotations)).GetValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesQuotations.DocEntrySBOColumn), 0));
            if (docEntry > 0)
            {
                //Apenas linhas marcadas, caso existe alguma
                bool someRecommendationMarked = false;
                for(int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
                {
                    string columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                    if (!BxUIComponentBase.IsEmpty(columnType))
                    {
                        continue;
                    }
                    if (BxCoreUtility.BoolParse(((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_MRPMARK, iRow)).Selected.Value))
                        someRecommendationMarked = true;
                }
                for(int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
                {
                    string columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                    if (!BxUIComponentBase.IsEmpty(columnType))
                    {
                        continue;
                    }
                    string itemCode = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_ITEM, iRow)).Value;
                    decimal quantity = BxCoreUtility.DecimalParse(((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_QUANTITY, iRow)).Value);
                    if (BxUIComponentBase.IsEmpty(itemCode) || quantity <= 0.0M)
                    {
                        // Linha Fantasma!?
                        continue;
                    }
                    if (!someRecommendationMarked || BxCoreUtility.BoolParse(((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_MRPMARK, iRow)).Selected.Value))
                    {
                        // The reference takes the line number from the line column, not the matrix
                        // row index, so it names the stored document line.
                        int lineNum = BxCoreUtility.IntParse(((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_LINE, iRow)).Value);
                        entries.Add(new BxPPSBOImplementations.BxOrderReference(BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.SalesQuotation, docEntry, lineNum));
                    }
                }
            }
            return entries;
        }
        /// <summary>
        /// Decides whether the considered rows agree on a scheduling direction. A row that has a
        /// parseable delivery date or ready-for-delivery date counts as dated, and any row without
        /// one sets isForward. Returns true only when at least one row was considered and all of
        /// them are dated or all of them are undated.
        /// </summary>
        private bool GetDirectionForMRPCheck(out bool isForward)
        {
            isForward = false;
            bool haveRecommendationsWithDates = false;

            // Verificar se existe alguma recomendação marcada, neste caso ignorar as demais que não foram marcadas
            bool someRecommendationMarked = false;
            for (int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
            {
                var columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                if (!BxUIComponentBase.IsEmpty(columnType))
                    continue;

                if (BxCoreUtility.BoolParse(((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_MRPMARK, iRow)).Selected.Value))
                {
                    someRecommendationMarked = true;
                }
            }
            for(int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
            {
                var columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                if (!BxUIComponentBase.IsEmpty(columnType))
                    continue;
                string itemCode = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_ITEM, iRow)).Value;
                decimal quantity = BxCoreUtility.DecimalParse(((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_QUANTITY, iRow)).Value);
                if (BxUIComponentBase.IsEmpty(itemCode) || quantity <= 0.0M) // Linha Fantasma!?
                    continue;
                if (!someRecommendationMarked || BxCoreUtility.BoolParse(((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_MRPMARK, iRow)).Selected.Value))
                {
                    string deliveryDate = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_DELIVERYDATE, iRow)).Value;
                    string readyForDeliveryDate = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_READYFORDELIVERYDATE, iRow)).Value;
                    // The first half holds when the delivery date is non-empty and parseable; the
                    // second when the ready-for-delivery date is.
                    if (!(BxCoreUtility.IsEmpty(deliveryDate) || !BxCoreUtility.DateParseable(deliveryDate)) ||
                        (!BxCoreUtility.IsEmpty(readyForDeliveryDate) && BxCoreUtility.DateParseable(readyForDeliveryDate)))
                    {
                        haveRecommendationsWithDates = true;
                    }
                    else
                    {
                        // One undated row is enough to set isForward, even when other rows are
                        // dated.
                        isForward = true;
                    }
                }
            }

            // Two dated rows and one undated row leave both flags true, so false is returned; with
            // no considered rows both stay false and false is returned too.
            if (isForward == haveRecommendationsWithDates)
                return false;

            return true;
        }

        /// <summary>
        /// Runs only for an open quotation in OK mode and shows a message for any other state. With
        /// advanced recommendation it checks the direction, collects candidate scenarios and opens
        /// the simulation parameters form. Without it, it runs the plain MRP check and writes the
        /// returned date into the MRP date.
        /// </summary>
        private void OnMRPCheckButtonPressed()
        {
            if (FormMode == BxFormMode.fm_OK_MODE)
            {
                string docStatus = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSet.Me.SalesQuotations), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesQuotations.DocStatusColumn));
                // Compares the raw status value from the data source with the string form of the
                // open status.
                if (docStatus == BxPPSDataSet.VVSalesOrderStatus.ToString(BxPPSDataSet.VVSalesOrderStatusEnum.Open))
                {
                    if (ServiceManager.ConfigService.MTOAdvRecommendation)
                    {
                        bool isForward;
                        // A quotation whose rows mix dated and undated lines, or that has no
                        // usable lines, gets the one-direction message and no scenario form.
                        if (GetDirectionForMRPCheck(out isForward))
                        {
                            // The current scenario is read again so it can be left out of the
                            // scenarios offered for simulation.
                            myScenarioCode = GetScenarioCode();

                            // With a scenario code the query starts as a not-equal clause on it;
                            // without one it starts as null and the string concatenation below
                            // treats that as empty.
                            string where = myScenarioCode != null ? BxCoreUtility.ClauseNE(BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn, myScenarioCode) : null;

                            BxPPSDataSet.VVMRPSimulationTypeEnum simType = ServiceManager.ConfigService.SQSimulationType;
                            // MTOOnly adds the MTO filter; QuotationsOnly adds both the MTO and
                            // quotation filters. For example, with a scenario code and
                            // QuotationsOnly the result is the not-equal clause, AND, the MTO
                            // clause, AND, the quotation clause. Any other type leaves the clause
                            // unchanged.
                            if (simType == BxPPSDataSet.VVMRPSimulationTypeEnum.MTOOnly)
                            {
                                if (!String.IsNullOrEmpty(where))
                                {
                                    where += " AND ";
                                }
                                where += BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.IsMTOColumn, true);
                            }
                            else if (simType == BxPPSDataSet.VVMRPSimulationTypeEnum.QuotationsOnly)
                            {
                                if (!String.IsNullOrEmpty(where))
                                {
                                    where += " AND ";
                                }
                                where += BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.IsMTOColumn, true)
                                    + " AND "
                                    + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.IsQuotationColumn, true);
                            }

                            BxPPSDataSet.MRPScenarioDataTable mrpScenariotable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioQuery(App.DBConnectionParams, where);

                            // Indexes the previous list by scenario code so simulated flags
                            // survive a new query; a code present twice in the previous list would
                            // make Dictionary.Add throw.
                            Dictionary<string, KeyValuePair<MRPScenarioRow, bool>> oldSimScenarioCodes = new Dictionary<string, KeyValuePair<MRPScenarioRow, bool>>();
                            foreach (KeyValuePair<MRPScenarioRow, bool> simScenarioCode in mySimScenarioCodes)
                            {
                                oldSimScenarioCodes.Add(simScenarioCode.Key.MRPScenarioCodeSBO, simScenarioCode);
                            }

                            // Scenarios no longer returned by the query drop out, and newly
                            // returned ones start with a simulated flag of false.
                            mySimScenarioCodes = new List<KeyValuePair<MRPScenarioRow, bool>>();
                            foreach (MRPScenarioRow mrpScenarioRow in mrpScenariotable)
                            {
                                bool simulated = false;

                                if (oldSimScenarioCodes.ContainsKey(mrpScenarioRow.MRPScenarioCodeSBO))
                                    simulated = oldSimScenarioCodes[mrpScenarioRow.MRPScenarioCodeSBO].Value;

                                KeyValuePair<MRPScenarioRow, bool> simScenarioCode =
                                    new KeyValuePair<MRPScenarioRow, bool>(mrpScenarioRow, simulated);

                                mySimScenarioCodes.Add(simScenarioCode);
                            }

                            // The new list, the scenario code and the rerun flag are handed to the
                            // parameters form, and this form is disabled while it is open.
                            DisableForServerForm(App.ServiceManager.UIFactory.NewFrm_Frm_SQSimulationParameters(myScenarioCode, mySimScenarioCodes, myRerunMRP, this));
                        }
                        else
                        {
                            App.ShowBlueText(BxPPSLocalization.L.SalesQuotationMustHaveOneDirection);
                        }
                    }
                    else
                    {
                        // Stays at the null date when the matrix has no usable lines, so an empty
                        // MRP date is still written below.
                        DateTime requestedDate = BxCoreUtility.NULL_Date;

                        // Obtem linhas da SalesQuotation
                        List<global::ValmeTor.BusinessServiceFramework.BxPPSBSMRP.MRPCheckItemEntry> entries = GetItemListForMRPCheck();
                        global::ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics mrpStatistics = null;
                        if (entries.Count == 0)
                        {
                            App.ShowErrorText(BxPPSLocalization.L.MRPCheckNeeds1OrMoreItemsInMatrix);
                        }
                        else
                        {
                            // Statistics are collected only when the allocator reasoning option is
                            // on, and the allocation report opens only in that case.
                            if (App.ReasoningProdOrderAllocator)
                                mrpStatistics = new global::ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics(App.DIApplication, true);

                            // The check fills requestedDate through its out parameter; the entries
                            // are not used after this call.
                            ServiceManager.OpenBxPPSBSMRP().RunMRPCheckWithProgressBar(App, entries, out requestedDate, null);
                        }

                        // RequestedDate já é sempre maior ou igual ao InventoryChangesStartDate
                        SetMRPDateValue(requestedDate);

                        if (mrpStatistics != null)
                            App.ServiceManager.UIFactory.NewFrm_AllocationReport(mrpStatistics.GetAllLogEntries());
                    }
                }
                else
                    App.ShowBlueText(BxPPSLocalization.L.SalesQuotationIsClosed);
            }
            else
                App.ShowBlueText(BxPPSLocalization.L.MustBeInOKModeToCalculate);
        }

        /// <summary>
        /// Rebuilds the MTO scenario for this quotation from the given scenario code and simulation
        /// choices. The arguments replace the state that OnMRPCheckButtonPressed handed to the
        /// simulation parameters form. Any exception is wrapped in the cannot-create-scenario
        /// message. The finally block puts the scenario column back to non-editable even when the
        /// call fails.
        /// </summary>
        public void OnMRPCalculateButtonPressed(bool show, string scenarioCode, List<KeyValuePair<MRPScenarioRow, bool>> simScenarioCodes, bool rerunMRP)
        {
            try
            {

                // Stored first, so a later check press reopens the parameters form with these
                // choices.
                myScenarioCode = scenarioCode;
                mySimScenarioCodes = simScenarioCodes;
                myRerunMRP = rerunMRP;

                //Updates new scenario
                for (int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
                {
                    string columnType = ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected != null ? ((SAPbouiCOM.ComboBox)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_TYPE, iRow)).Selected.Value : null;
                    if (!BxUIComponentBase.IsEmpty(columnType))
                    {
                        continue;
                    }
                    string itemCode = ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(UID_ITEM, iRow)).Value;
                    if (BxCoreUtility.IsEmpty(itemCode))
                    {
                        //Ghost Row
                        continue;
                    }
                    // The column has to be made editable before a cell can be written; only rows
                    // holding a different code are touched.
                    if (((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_SCENARIO, iRow)).Value != scenarioCode)
                    {
                        ((SAPbouiCOM.Column)((SAPbouiCOM.Matrix)Matrix).Columns.Item(COL_SCENARIO)).Editable = true;
                        ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)Matrix).GetCellSpecific(COL_SCENARIO, iRow)).Value = scenarioCode;
                    }
                }

                // Everything after this needs the PPS add-on; without it only the matrix scenario
                // cells change and an error is shown.
                if (App.IsPPSAddOnRunning)
                {
                    //Delete old scenario
                    MRPScenarioRow mrpScenarioRow = App.BusinessTransactions.MRPScenario_GetByScenarioCode(App.DBConnectionParams, scenarioCode);
                    // The existing scenario with this code and its references are deleted before
                    // the recalculation recreates it; a delete failure is shown and the run goes
                    // on.
                    if (mrpScenarioRow != null)
                    {
                        string errMsg = null;
                        if (!App.BusinessTransactions.MRPScenario_DeleteScenarioAndReferences(App.DBConnectionParams, mrpScenarioRow.AbsoluteEntrySBO, out errMsg, true))
                        {
                            App.ShowErrorText(errMsg);
                        }
                    }
                    //Deleteing Auxiliary scenarios
                    if (myRerunMRP)
                    {
                        // With rerun on, every simulated scenario owned by a quotation is deleted
                        // too, ahead of the rerun loop below.
                        foreach (KeyValuePair<MRPScenarioRow, bool> simScenarios in simScenarioCodes)
                        {
                            if (simScenarios.Value) //Simulated
                            {
                                if (simScenarios.Key.IsQuotation) //Owned by a quotation
                                {
                                    mrpScenarioRow = App.BusinessTransactions.MRPScenario_GetByScenarioCode(App.DBConnectionParams, simScenarios.Key.MRPScenarioCodeSBO);
                                    if (mrpScenarioRow != null)
                                    {
                                        string errMsg = null;
                                        if (!App.BusinessTransactions.MRPScenario_DeleteScenarioAndReferences(App.DBConnectionParams, mrpScenarioRow.AbsoluteEntrySBO, out errMsg, true))
                                        {
                                            App.ShowErrorText(errMsg);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //Calculates new start date
                    DateTime inventoryChangesStartDate = BxCoreUtility.DateParse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSet.Me.SalesQuotations), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesQuotations.StartDateColumn)));


                    // Grows as simulated scenarios are processed, so each rerun sees only the
                    // simulated codes before it in the list.
                    List<string> simulatedScenarioCodes = new List<string>();

                    foreach (KeyValuePair<MRPScenarioRow, bool> simScenarios in simScenarioCodes)
                    {
						if (simScenarios.Value)
						{
							// The quotation-owned scenario is rerun against the codes collected so
							// far and is then added itself; for codes A then B, A reruns with none
							// and B reruns with A.
							if (simScenarios.Key.IsQuotation && myRerunMRP)
							{
								// Reexecutar MRP da cotação de origem com os itens que conflitarem com este novo cenário
								App.ServiceManager.OpenBxPPSBSMRP().ReRun_SQScenario(App, simScenarios.Key.MRPScenarioCodeSBO, simulatedScenarioCodes, inventoryChangesStartDate);
							}
							simulatedScenarioCodes.Add(simScenarios.Key.MRPScenarioCodeSBO);
						}
                    }

                    //Retrieving item lines
                    List<BxPPSBOImplementations.BxOrderReference> orderReferences = GetOrderListForMRPCheck();


                    //Calculating Recommendations
                    BxPPSDataSets.BxPPSDataSet recommendationsDsApp = App.ServiceManager.OpenBxPPSBSMRP().Run_MTOScenario(App, scenarioCode, orderReferences, simulatedScenarioCodes, true, inventoryChangesStartDate);

                    //Storing recommendations in the DU
                    BxPPSDataSets.BxPPSDataSet.OrderRecommendationDataTable orderRecommendationTable;
                    // Creates the recommendations from the scenario result; the returned count and
                    // out table drive the date update and the post office value below.
                    int salesOrderRecommendationsCreated = App.BusinessTransactions.OrderRecommendations_CreateFromPPS(App.DBConnectionParams, scenarioCode, recommendationsDsApp, true, out orderRecommendationTable);
                    // The matrix dates are rewritten only when at least one recommendation was
                    // created, so an empty result leaves them unchanged.
                    if (salesOrderRecommendationsCreated > 0)
                    {
                        UpdateMTODates(orderRecommendationTable);
                    }

                    // In update mode the matrix edits above are saved by clicking the form's OK
                    // item.
                    if (SBOForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        FindItem("1").Click();
                    }

                    App.ShowGreenText(BxPPSLocalization.L.QuotationCalculationCompleted);

                    //Open Job scheduling for these recomendations
                    App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_ScenarioAbsEntry = salesOrderRecommendationsCreated;
                    // The post office value is the count returned by
                    // OrderRecommendations_CreateFromPPS; it is set before the menu is activated.
                    App.ActivateMenuItem("4368");

                    if (show)
                    {
                        // The new scenario is added so the control panel shows it alongside the
                        // simulated ones.
                        simulatedScenarioCodes.Add(scenarioCode);

                        // Opens a recommendations view from today to 30 days ahead with the
                        // scenario as both range ends; a start date on or before 1899-12-31 is
                        // passed as DateTime.MinValue.
                        GalnoVik.GalnoVikParameters p = new GalnoVik.GalnoVikParameters(App,
                                                                    DateTime.Today,
                                                                    DateTime.Today.AddDays(30),
                                                                    GalnoVik.GalnoVikParameters.QueryTypes.Recommendations,
                                                                    false,
                                                                    myScenarioCode,
                                                                    myScenarioCode,
                                                                    null,
                                                                    new Int32[] {},
                                                                    GalnoVik.GalnoVikParameters.ProductionOrderAndResourceFilterBehaviors.Union,
                                                                    simulatedScenarioCodes,
                                                                    inventoryChangesStartDate > new DateTime(1899, 12, 31) ? inventoryChangesStartDate : DateTime.MinValue);

						new BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer>((BxLib.BxApplication)App, BxLib.BxFormBorderStyle.FixedSingle, "BXPJSCP", BxPPSLocalization.L.JobSchedulingControlPanel, 640, 500, p);
                    }

                }
                else
                {
                    App.ShowErrorText(@"MTO Add-On cannot work as standalone. PPS Add-On is required.");
                }

            }

            catch (Exception exc)
            {
                throw new Exception(BxPPSLocalization.L.CannotCreateMTOScenario, exc);
            }
            finally
            {
                ((SAPbouiCOM.Column)((SAPbouiCOM.Matrix)Matrix).Columns.Item(COL_SCENARIO)).Editable = false;
            }
        }

        /// <summary>
        /// Rewrites the MRP begin and end cells from the recommendations, colors late delivery
        /// cells and sets the MRP date. All four MRP cells are cleared on every row first, so the
        /// comparisons below only see values written earlier in this same call. For each document
        /// line the earliest begin and the latest due across its recommendations are kept.
        /// </summary>
        private void UpdateMTODates(BxPPSDataSets.BxPPSDataSet.OrderRecommendationDataTable orderRecommendationTable)
        {
            DateTime now = App.GetDateTimeNow();

            // Stays DateTime.MinValue when no row ends with a due date, and that value is what
            // reaches the MRP date then.
            DateTime greatestDate = DateTime.MinValue;

            // Atualizar campos de data da SO
            for (int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
            {
                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINDATE, iRow)).Value = string.Empty;
                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINTIME, iRow)).Value = string.Empty;
                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDDATE, iRow)).Value = string.Empty;
                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDTIME, iRow)).Value = string.Empty;
            }
            foreach (BxPPSDataSets.BxPPSDataSet.OrderRecommendationRow orderRecommendation in orderRecommendationTable)
            {
                DateTime beginDateTime = BxCoreUtility.JoinDateTimeComposite(orderRecommendation.BeginDate, orderRecommendation.BeginTime);
                DateTime dueDateTime = BxCoreUtility.JoinDateTimeComposite(orderRecommendation.DueDateSBO, orderRecommendation.DueTime);

                // A time of 23:59 moves to 00:00 of the next day, so a begin at 23:59 on one day
                // is written as midnight of the day after; due times are treated the same way.
                if (beginDateTime.Hour == 23 && beginDateTime.Minute == 59)
                {
                    beginDateTime = beginDateTime.AddMinutes(1);
                }
                if (dueDateTime.Hour == 23 && dueDateTime.Minute == 59)
                {
                    dueDateTime = dueDateTime.AddMinutes(1);
                }

                int docLine = orderRecommendation.TopOrderDocLine;
                string itemCode = orderRecommendation.ItemCodeSBO;

                // Rows match by line number against the recommendation's document line; a line
                // with several recommendations is visited once per recommendation.
                for (int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
                {
                    int matrixLine = BxCoreUtility.IntParse(((SAPbouiCOM.EditText)Matrix.GetCellSpecific(UID_LINE, iRow)).Value);
                    if (matrixLine == docLine)
                    {
                        //Begin Date
                        bool setBeginDate = true;
                        String existingBeginDateString = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINDATE, iRow)).Value;
                        String existingBeginTimeString = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINTIME, iRow)).Value;
                        if (BxCoreUtility.DateParseable(existingBeginDateString))
                        {
                            DateTime? existingBeginDate = BxCoreUtility.DateParse(existingBeginDateString);
                            BxTime existingBeginTime = BxCoreUtility.TimeParse(existingBeginTimeString);
                            if (existingBeginDate != null && !BxCoreUtility.IsNullDate(existingBeginDate.Value))
                            {
                                DateTime existingBeginDateTime = BxCoreUtility.JoinDateTimeComposite(existingBeginDate.Value, existingBeginTime);

                                // With an existing begin of 06:00 and a new one of 08:00 on the
                                // same day, the 06:00 value stays; only an earlier begin replaces
                                // it.
                                if (beginDateTime >= existingBeginDateTime)
                                {
                                    setBeginDate = false;

                                }
                            }
                        }
                        if (setBeginDate)
                        {
                            ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINDATE, iRow)).Value = BxCoreUtility.DateToString(BxCoreUtility.SplitDateTimeIntoDatePart(beginDateTime));
                            ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINTIME, iRow)).Value = BxCoreUtility.SplitDateTimeIntoTimePart(beginDateTime).SBOInternalFormat;
                        }
                        //Due date
                        bool setDueDate = true;
                        String existingDueDateString = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDDATE, iRow)).Value;
                        String existingDueTimeString = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDTIME, iRow)).Value;
                        if (BxCoreUtility.DateParseable(existingDueDateString))
                        {
                            DateTime? existingDueDate = BxCoreUtility.DateParse(existingDueDateString);
                            BxTime existingDueTime = BxCoreUtility.TimeParse(existingDueTimeString);
                            if (existingDueDate != null && !BxCoreUtility.IsNullDate(existingDueDate.Value))
                            {
                                DateTime existingDueDateTime = BxCoreUtility.JoinDateTimeComposite(existingDueDate.Value, existingDueTime);

                                // The opposite of begin: an existing due is kept unless the new
                                // one is later, so the latest due for the line survives.
                                if (dueDateTime <= existingDueDateTime)
                                {
                                    setDueDate = false;

                                }
                            }
                        }
                        if (setDueDate)
                        {
                            ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDDATE, iRow)).Value = BxCoreUtility.DateToString(BxCoreUtility.SplitDateTimeIntoDatePart(dueDateTime));
                            ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDTIME, iRow)).Value = BxCoreUtility.SplitDateTimeIntoTimePart(dueDateTime).SBOInternalFormat;
                        }
                    }
                }
            }

            // Second pass over all rows: rebuilds start and due from the cells, colors the
            // delivery pairs and tracks the greatest due.
            for (int iRow = 1; iRow <= Matrix.RowCount; ++iRow)
            {
                string _mrpStartDate = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINDATE, iRow)).Value;
                string _mrpStartTime = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPBEGINTIME, iRow)).Value;
                string _mrpDueDate = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDDATE, iRow)).Value;
                string _mrpDueTime = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_MRPENDTIME, iRow)).Value;


                DateTime? mrpStartDateTime = null;
                if (BxCoreUtility.DateParseable(_mrpStartDate))
                {
                    DateTime? mrpStartDate = BxCoreUtility.DateParse(_mrpStartDate);
                    BxTime mrpStartTime = BxCoreUtility.TimeParse(_mrpStartTime);
                    if (mrpStartDate != null && !BxCoreUtility.IsNullDate(mrpStartDate.Value))
                    {
                        mrpStartDateTime = BxCoreUtility.JoinDateTimeComposite(mrpStartDate.Value, mrpStartTime);

                    }
                }

                DateTime? mrpDueDateTime = null;
                if (BxCoreUtility.DateParseable(_mrpDueDate))
                {
                    DateTime? mrpDueDate = BxCoreUtility.DateParse(_mrpDueDate);
                    BxTime mrpDueTime = BxCoreUtility.TimeParse(_mrpDueTime);
                    if (mrpDueDate != null && !BxCoreUtility.IsNullDate(mrpDueDate.Value))
                    {
                        mrpDueDateTime = BxCoreUtility.JoinDateTimeComposite(mrpDueDate.Value, mrpDueTime);
                    }
                }

                // A delivery pair turns red when the MRP due is after the delivery, or when the
                // MRP start is already before now; otherwise its color is set back to 0.
                int deliveryDateForeColor = 0;
                string _deliveryDate = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_DELIVERYDATE, iRow)).Value;
                string _deliveryTime = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_DELIVERYTIME, iRow)).Value;

                if (BxCoreUtility.DateParseable(_deliveryDate))
                {
                    DateTime? deliveryDate = BxCoreUtility.DateParse(_deliveryDate);
                    BxTime deliveryTime = BxCoreUtility.TimeParse(_deliveryTime);
                    if (deliveryDate != null && !BxCoreUtility.IsNullDate(deliveryDate.Value))
                    {
                        DateTime deliveryDateTime = BxCoreUtility.JoinDateTimeComposite(deliveryDate.Value, deliveryTime);
                        // For delivery at 10:00 and an MRP due at 12:00 the same day the cells
                        // turn red; an MRP due at 09:00 with a future start leaves them at 0.
                        if ((mrpDueDateTime != null && (mrpDueDateTime > deliveryDateTime))
                            || (mrpStartDateTime != null && mrpStartDateTime < now))
                        {
                            deliveryDateForeColor = RGB_RED;
                        }
                    }
                }

                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_DELIVERYDATE, iRow)).ForeColor = deliveryDateForeColor;
                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_DELIVERYTIME, iRow)).ForeColor = deliveryDateForeColor;

                int readyForDeliveryForeColor = 0;
                string _readyForDeliveryDate = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_READYFORDELIVERYDATE, iRow)).Value;
                string _readyForDeliveryTime = ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_READYFORDELIVERYTIME, iRow)).Value;

                if (BxCoreUtility.DateParseable(_readyForDeliveryDate))
                {
                    DateTime? readyForDeliveryDate = BxCoreUtility.DateParse(_readyForDeliveryDate);
                    BxTime readyForDeliveryTime = BxCoreUtility.TimeParse(_readyForDeliveryTime);
                    if (readyForDeliveryDate != null && !BxCoreUtility.IsNullDate(readyForDeliveryDate.Value))
                    {
                        DateTime readyForDeliveryDateTime = BxCoreUtility.JoinDateTimeComposite(readyForDeliveryDate.Value, readyForDeliveryTime);
                        if ((mrpDueDateTime != null && (mrpDueDateTime > readyForDeliveryDateTime))
                            || (mrpStartDateTime != null && mrpStartDateTime < now))
                        {
                            readyForDeliveryForeColor = RGB_RED;
                        }
                    }
                }
                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_READYFORDELIVERYDATE, iRow)).ForeColor = readyForDeliveryForeColor;
                ((SAPbouiCOM.EditText)Matrix.GetCellSpecific(COL_READYFORDELIVERYTIME, iRow)).ForeColor = readyForDeliveryForeColor;

                // Tracks the latest due over all rows, giving the date by which every line's
                // production ends.
                if (mrpDueDateTime != null && mrpDueDateTime > greatestDate)
                    greatestDate = (DateTime)mrpDueDateTime;
            }

            // The greatest due replaces whatever the MRP date held before.
            SetMRPDateValue(greatestDate);

        }

        /// <summary>
        /// Captures the document entry and the current scenario while the quotation is still on
        /// screen, before the cancel or close action.
        /// </summary>
        private void CollectScenarioData()
        {
            mySalesQuotationDocEntry = GetSalesQuotationDocEntry();
            myScenarioCode = GetScenarioCode();
        }

        /// <summary>
        /// Deletes the captured scenario with its references, but only when the PPS add-on runs, a
        /// scenario was captured, it still exists and the stored quotation is no longer open. A
        /// cancel or close that did not change the status therefore leaves the scenario in place.
        /// </summary>
        private void SalesQuotationCanceledOrClosed()
        {
            if (App.IsPPSAddOnRunning)
            {
                if (!BxCoreUtility.IsEmpty(myScenarioCode))
                {
                    //Delete old scenario
                    MRPScenarioRow mrpScenarioRow = App.BusinessTransactions.MRPScenario_GetByScenarioCode(App.DBConnectionParams, myScenarioCode);
                    if (mrpScenarioRow != null)
                    {
                        if (mySalesQuotationDocEntry > 0)
                        {
                            SalesQuotationsRow sqRow = App.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsGetByDocEntry(App.DBConnectionParams, mySalesQuotationDocEntry);
                            if (sqRow != null && sqRow.DocumentStatusSBO != BxPPSDataSet.VVSalesOrderStatusEnum.Open)
                            {
                                string errMsg = null;
                                if (!App.BusinessTransactions.MRPScenario_DeleteScenarioAndReferences(App.DBConnectionParams, mrpScenarioRow.AbsoluteEntrySBO, out errMsg, true))
                                {
                                    App.ShowErrorText(errMsg);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Shown when the PPS add-on is not running; nothing is deleted in that case.
                App.ShowErrorText("MTO Add-On cannot work as standalone. Manufacturing Add-On is required.");
            }
        }

        /// <summary>
        /// Reads the document entry from row 0 of the header data source; a quotation without a
        /// parseable entry gives whatever IntParse returns for that value.
        /// </summary>
        private int GetSalesQuotationDocEntry()
        {
            SAPbouiCOM.DBDataSource dbds = SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(BxPPSDataSet.Me.SalesQuotations));
            return BxCoreUtility.IntParse(dbds.GetValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesQuotations.DocEntrySBOColumn), 0));
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
        }
        /// <summary>
        /// The check runs after the press has been handled, and only when this form created the MRP
        /// date controls.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!myOtherBXAddOnAlreadyHandlingMRPDate && !eventData.BeforeAction && eventData.ItemUID == UID_MRPCHECK)
            {
                OnMRPCheckButtonPressed();
            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// Clears the MRP date text so a date calculated for one document state is not shown for
        /// another; the handlers below call it after add, load, update and the add and find modes.
        /// </summary>
        protected virtual void EmptyMRPDate()
        {
            // nova data para recalculo da cotação
            ((SAPbouiCOM.EditText)FindItem(UID_MRPDATE).Specific).Value = "";
        }

        /// <summary>
        /// Runs after a successful add, and only when this form owns the MRP date.
        /// </summary>
        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Add(eventData, bubbleEvent);
            if (!myOtherBXAddOnAlreadyHandlingMRPDate && bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
            }
        }

        public override void FormDataEvent_Load(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Load(eventData, bubbleEvent);
            if (!myOtherBXAddOnAlreadyHandlingMRPDate && bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
            }
        }

        public override void FormDataEvent_Update(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Update(eventData, bubbleEvent);
            if (!myOtherBXAddOnAlreadyHandlingMRPDate && bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
            }
        }

        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_AddMode(eventData, bubbleEvent);
            if (!myOtherBXAddOnAlreadyHandlingMRPDate && bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
            }
        }

        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_FindMode(eventData, bubbleEvent);
            if (!myOtherBXAddOnAlreadyHandlingMRPDate && bubbleEvent.Value && !eventData.BeforeAction)
            {
                EmptyMRPDate();
            }
        }

        /// <summary>
        /// The before-action pass, or an after-action pass that did not succeed, captures the
        /// scenario; the successful after-action pass deletes it using the data captured earlier.
        /// </summary>
        public override void MenuEvent_Cancel(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_Cancel(eventData, bubbleEvent);
            if (!eventData.BeforeAction && bubbleEvent.Value)
            {
                SalesQuotationCanceledOrClosed();
            }
            else
            {
                CollectScenarioData();
            }
        }

        /// <summary>
        /// Same two-phase order as MenuEvent_Cancel: capture in the before-action pass, delete in
        /// the successful after-action pass.
        /// </summary>
        public override void MenuEvent_Close(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_Close(eventData, bubbleEvent);
            if (!eventData.BeforeAction && bubbleEvent.Value)
            {
                SalesQuotationCanceledOrClosed();
            }
            else
            {
                CollectScenarioData();
            }
        }

        /// <summary>
        /// Handles the calculate entry added to the goto menu, only after the action and only in OK
        /// mode; any other mode gets a message.
        /// </summary>
        public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEventHandler(eventData, bubbleEvent);
            if (eventData.MenuUID == MENU_CalculateSalesQuotation && bubbleEvent.Value && !eventData.BeforeAction)
            {
                if (FormMode == BxFormMode.fm_OK_MODE)
                {
                    // Reads the document entry from the header data source and parses it with
                    // int.Parse.
                    int docEntry = int.Parse(GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSet.Me.SalesQuotations), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.DocEntrySBOColumn)));

                    bool docStatus = false;
                    // Loads the quotation through the DI API; the using block releases the COM
                    // object once the status is read.
                    using (BxDALforSBODIAPI.COMObjRef<SAPbobsCOM.Documents> doc = new BxDALforSBODIAPI.COMObjRef<Documents>(App.DICompany._DICompany, BoObjectTypes.oQuotations))
                    {
                        doc.Obj.GetByKey(docEntry);
                        // A cancelled document and a closed one are both refused.
                        docStatus = (doc.Obj.Cancelled == BoYesNoEnum.tYES) || (doc.Obj.DocumentStatus == BoStatus.bost_Close);
                    }

                    if (docStatus)
                        App.MessageBox(BxPPSLocalization.L.CalculationCantBeRunForCancelledOrClosedDocument);
                    else
                    {
                        // The calculation form receives the document entry, and this form is
                        // disabled while it is open.
                        Frm_CalculateSalesQuotation frm = App.ServiceManager.UIFactory.NewFrm_CalculateSalesQuotation(docEntry);
                        DisableForServerForm(frm);
                    }
                }
                else
                    App.ShowBlueText(BxPPSLocalization.L.MustBeInOKModeToCalculate);
            }
        }

        /// <summary>
        /// After a copy-to selection, passes this quotation's document entry to the newly active
        /// form when its type is a target of sales quotations.
        /// </summary>
        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);
            if (eventData.ItemUID == UID_BUTTONCOPYTO && !eventData.BeforeAction)
            {
                BxFormUI form = App.GetActiveForm();
                // The active form is checked for null and for its type before it is cast to
                // BxPPSSBOForm.
                if (form != null && IsSalesQuotationTargetDocument(form.TypeID))
                {
                    int docEntry = GetSalesQuotationDocEntry();
                    ((global::ValmeTor.UISupport.BxPPSSBOForm)form).SalesQuotationDocEntry = docEntry;
                }
            }
        }
    }
}
