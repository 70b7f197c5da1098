/*
 * Builds and fills the read-only grid of missing-capacity rows and handles its link clicks. The
 * grid gets one column per data-table field, plus text columns that show a date and a time joined
 * into one value; the raw date and time columns stay hidden. Load must run before any row is
 * copied, because it opens the formatter service that CopyFromDataRowNew uses for those joined
 * values. For each row, CopyFromDataRowNew also looks up the production order status and joins the
 * work center codes of the row's info lines. Link clicks on the order, feature and resource
 * columns open the matching forms instead of letting SBO handle them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BxLib;
using BxLibCore;
using BxDALinterfaces;
using SAPbouiCOM;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework.Generic;
using ValmeTor.BusinessObjects;
using ValmeTor.BusinessServiceFramework.MRP;

using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets.DataObjects.BxPPSDataObject;

using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Grid zobrazující položky plánu seřazené dle časové osy.
    /// </summary>
    public class Grd_MissingCapacityReport : BxPPSGridDA
    {
        #region Konstanty
        /// <summary>
        /// UID tohoto typu gridu.
        /// </summary>
        public const string UID_GrdMissingCapacityReport = "MISCRP";
        #endregion

        /// <summary>
        /// Příznak zobrazení pro konkrétní výrobní příkaz.
        /// </summary>
        protected bool myForSingleProductionOrder;

        #region Atributy
        /// <summary>
        /// Kept so that the resource link can read the resource type from the form's data table,
        /// using the grid row index as the table index.
        /// </summary>
        private Frm_MissingCapacityReport myParentForm;

        #region Unique identifikátory gridu
        /// <summary>
        /// Each of these four columns holds text made from a date column and a time column of the
        /// row; the source columns themselves are added hidden.
        /// </summary>
        protected const string UID_FromDateTimeColumn = "XFROMDT";
        protected const string UID_ToDateTimeColumn = "XTODT";
        protected const string UID_ScheduleDateTimeColumn = "XSCHDT";
        protected const string UID_ProductionOrderDueDateTimeColumn = "XPRODT";
        /// <summary>
        /// ID sloupce zdroje.
        /// </summary>
        public const string UID_ResourceColumn = "XRES";
        /// <summary>
        /// The parent form reads this column with the same literal and compares its text to a
        /// status name.
        /// </summary>
        public const string UID_ProductionOrderStatus = "XPROT";
        #endregion

        #region Sloupce Data Row
        /// <summary>
        /// These columns are kept as fields because later code changes their visibility or uses
        /// their UniqueID when it writes a cell or checks which link was clicked.
        /// </summary>
        protected BxGridColumn myCodeColumn;
        protected BxGridColumn myProductionOrderDocNumberColumn;
        protected BxGridColumn myAllocationStrategyColumn;
        protected BxGridColumn myFromDateTimeColumn;
        protected BxGridColumn myToDateTimeColumn;
        protected BxGridColumn myScheduleDateTimeColumn;
        protected BxGridColumn myProductionOrderDueDateTimeColumn;
        protected BxGridColumn myProductCodeColumn;
        protected BxGridColumn myProductNameColumn;
        protected BxGridColumn myResourceTypeColumn;
        protected BxGridColumn myResourceColumn;
        protected BxGridColumn myProductionOrderStatusColumn;
        #endregion

        /// <summary>
        /// Datová tabulka s daty pro grid.
        /// </summary>
        protected BxPPSDataSet.MissingCapacityReportDataTable myMissingCapacities;

        /// <summary>
        /// Servis pro konverzi SAP hodnot.
        /// </summary>
        protected BxSBOValueFormaterService mySBOValueFormatterService;
        #endregion
        #region Konstruktory
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="app">aplikace</param>
        /// <param name="parent">parent</param>
        /// <param name="layoutConditions">layoutConditions</param>
        /// <param name="rows">rows</param>
        /// <param name="forSingleProductionOrder">příznak zobrazení pro konkrétní výrobní příkaz</param>
        /// <param name="parentForm">rodičovský formulář</param>
        public Grd_MissingCapacityReport(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows, bool forSingleProductionOrder, Frm_MissingCapacityReport parentForm) :
                 base(app, parent, layoutConditions, UID_GrdMissingCapacityReport, rows, false, new object[] { forSingleProductionOrder, parentForm })
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The array comes from the constructor: index 0 is the single-order flag and index 1
            // is the parent form.
            object[] instanceParamArrayCasted = (object[])instanceParam; // casting na object[]

            myForSingleProductionOrder = (bool)instanceParamArrayCasted[0];
            myParentForm = (Frm_MissingCapacityReport)instanceParamArrayCasted[1];

            base.PreInitialize(instanceParam);
        }

        #endregion
        #region Metody
        /// <summary>
        /// Inicializuje komponentu.
        /// </summary>
        public override void InitializeComponent()
        {
            BxPPSDataSet.MissingCapacityReportDataTable table = BxPPSDataSet.Me.NewMissingCapacityReportDataTable();

            myCodeColumn = AddColumnForDataColumn(table.CodeColumn, BoLinkedObject.lf_None);
            myCodeColumn.Visible = false;
            myProductionOrderDocNumberColumn = AddColumnForDataColumnProdOrderDocNum(table.ProductionOrderDocNumberColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen);
            myProductionOrderStatusColumn = AddColumn(L.ProductionOrderStatus, UID_ProductionOrderStatus,BoGridColumnType.gct_EditText,BoFieldsType.ft_AlphaNumeric,30,BoLinkedObject.lf_None);
            myProductCodeColumn = AddColumnForDataColumn(table.ProductCodeColumn, BoLinkedObject.lf_Items);
            myProductNameColumn = AddColumnForDataColumn(table.ProductNameColumn, BoLinkedObject.lf_UserDefinedObject);
            AddColumnForDataColumn(table.ProductionOrderDocLineColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.ProductionOrderDueDateColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.ProductionOrderDueTimeColumn, BoLinkedObject.lf_None);
            myProductionOrderDueDateTimeColumn = AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(table.ProductionOrderDueDateColumn, true), UID_ProductionOrderDueDateTimeColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_UserDefinedObject);
            myAllocationStrategyColumn = AddColumnForDataColumn(table.AllocationStrategyColumn, BoLinkedObject.lf_None);
            myAllocationStrategyColumn.ComboDisplayDescription = true;
            AddColumnForDataColumn(table.OperationCodeColumn, BoLinkedObject.lf_Items);
            AddColumnForDataColumn(table.OperationNameColumn, BoLinkedObject.lf_None);
            myFromDateTimeColumn = AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(table.FromDateColumn, true), UID_FromDateTimeColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_UserDefinedObject);
            AddColumnForDataColumn(table.FromDateColumn, BoLinkedObject.lf_None).Visible = false;
            AddColumnForDataColumn(table.FromTimeColumn, BoLinkedObject.lf_None).Visible = false;
            myToDateTimeColumn = AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(table.ToDateColumn, true), UID_ToDateTimeColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_UserDefinedObject);
            AddColumnForDataColumn(table.ToDateColumn, BoLinkedObject.lf_None).Visible = false;
            AddColumnForDataColumn(table.ToTimeColumn, BoLinkedObject.lf_None).Visible = false;
            myResourceTypeColumn = AddColumnForDataColumn(table.ResourceTypeColumn, BoLinkedObject.lf_None);
            myResourceTypeColumn.ComboDisplayDescription = true;
            AddColumnForDataColumn(table.FeatureColumn, BoLinkedObject.lf_Items);
            myResourceColumn = AddColumn(L.Resource, UID_ResourceColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 64000, BoLinkedObject.lf_Items);
            AddColumnForDataColumn(table.ActiveHoursTotalColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.ScannedHoursTotalColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.AllocatedHoursTotalColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.FreeHoursTotalColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.EstimatedCapacityNeededHoursColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.MissingCapacityHoursColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.PlannedQuantityColumn, BoLinkedObject.lf_None);
            AddColumnForDataColumn(table.PossibleQuantityColumn, BoLinkedObject.lf_None).Visible = false;
            AddColumnForDataColumn(table.MRPScenarioCodeColumn, BoLinkedObject.lf_None);
            myScheduleDateTimeColumn = AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(table.ScheduleDateColumn, true), UID_ScheduleDateTimeColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 30, BoLinkedObject.lf_UserDefinedObject);
            AddColumnForDataColumn(table.ScheduleDateColumn, BoLinkedObject.lf_None).Visible = false;
            AddColumnForDataColumn(table.ScheduleTimeColumn, BoLinkedObject.lf_None).Visible = false;

            Editable = false; // grid není editovatelný

            base.InitializeComponent();
        }

        /// <summary>
        /// Obsluhuje událost načtení gridu.
        /// </summary>
        /// <param name="form">rodičovský formulář</param>
        public override void OnLoadCompleted(BxFormUI form)
        {
            // The base load runs first. The column mapping is then built from a new empty table,
            // which only supplies the column layout.
            base.OnLoadCompleted(form);
            CalculateDataColumnMappings(BxPPSDataSet.Me.NewMissingCapacityReportDataTable());
            // Visibility is applied after loading, so it overrides whatever the base load set.
            SetFieldsVisibilityAndEditability();
        }

        /// <summary>
        /// Na základě toho, zda jde či nejde o report pro konkrétní výrobní příkaz nastavuje editovatelnost a viditelnost sloupců.
        /// </summary>
        public void SetFieldsVisibilityAndEditability()
        {
            // In the single-order view, the order and product columns are hidden; every other
            // column keeps its default visibility.
            if (myForSingleProductionOrder)
            {
                myProductionOrderDocNumberColumn.Visible = false;
                myProductionOrderStatusColumn.Visible = false;
                myAllocationStrategyColumn.Visible = false;
                myProductionOrderDueDateTimeColumn.Visible = false;
                myProductCodeColumn.Visible = false;
                myProductNameColumn.Visible = false;
            }

            // Editability is set to false again here, as it already was in InitializeComponent.
            Editable = false; // grid není editovatelný
        }

        /// <summary>
        /// Kopíruje hodnoty z daného řádku tabulky s daty do daného řadku gridu.
        /// </summary>
        /// <param name="rowNumber">číslo řadku <b>BxGrid</b>u</param>
        /// <param name="row">Řádek tabulky s daty</param>
        /// <param name="setDefaultIfDBNull">Příznak kopírování dat řádku do buňky gridu</param>
        protected override void CopyFromDataRowNew(DataRow row, int rowNumber, bool setDefaultIfDBNull)
        {
            // The cast only works for rows of the missing-capacity table. A WorkCenterGroup type
            // is rewritten on the data row itself, so the parent form's table keeps WorkCenter
            // from then on.
            BxPPSDataSet.MissingCapacityReportRow theRow = (BxPPSDataSet.MissingCapacityReportRow)row; // casting na konkretni radek tabulky s daty

            // hrozná nehezkost, ale obchází se tím přednastavování místa
            if(theRow.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenterGroup)
                theRow.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;

            // The base copy runs after that rewrite, so the grid shows WorkCenter for these rows.
            base.CopyFromDataRowNew(row, rowNumber, setDefaultIfDBNull);

            // konverze pro datové typy datum a čas
            SetValueString(rowNumber, myFromDateTimeColumn.UniqueID, mySBOValueFormatterService.DateTimeToString(theRow.FromDate, theRow.FromTime));
            // This depends on mySBOValueFormatterService, which is only assigned in Load.
            SetValueString(rowNumber, myToDateTimeColumn.UniqueID, mySBOValueFormatterService.DateTimeToString(theRow.ToDate, theRow.ToTime));
            SetValueString(rowNumber, myProductionOrderDueDateTimeColumn.UniqueID, mySBOValueFormatterService.DateTimeToString(theRow.ProductionOrderDueDate, theRow.ProductionOrderDueTime));
            SetValueString(rowNumber, myScheduleDateTimeColumn.UniqueID, mySBOValueFormatterService.DateTimeToString(theRow.ScheduleDate, theRow.ScheduleTime));
            // Each copied row does one production order lookup by its doc entry.
            ProductionOrdersObjectRow prodOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, theRow.ProductionOrderDocEntry);
            // If no order is found for the doc entry, the status cell is not written and stays
            // empty.
            if (prodOrderRow != null)
            {
                // The enum member name is written, because the parent form matches the cell text
                // against a status name.
                SetValueString(rowNumber, myProductionOrderStatusColumn.UniqueID, prodOrderRow.ProductionOrderStatusSBO.ToString());
            }
            
            // načtení resource lines
            List<string> missingCapInfoCodes = new List<string>();
            // When a row has no info lines, the list stays empty and the resource cell becomes an
            // empty string. Duplicate codes are kept, in line order.
            if (theRow.MissingCapacityInfoLines != null)
            {
                foreach (BxPPSDataSet.MissingCapacityInfoRow infoRow in theRow.MissingCapacityInfoLines)
                {
                    missingCapInfoCodes.Add(infoRow.WorkCenterCode);
                }
            }
            // The codes are joined with ", "; the resource link opens the first code.
            SetValueString(rowNumber, myResourceColumn.UniqueID, String.Join(", ", missingCapInfoCodes.ToArray()));
        }

        /// <summary>
        /// Naplní grid položkami s daty.
        /// </summary>
        /// <param name="missingCapacities">datová tabulka s daty</param>
        public void Load(BxPPSDataSet.MissingCapacityReportDataTable missingCapacities)
        {
            // The formatter is opened anew on every Load call, before any row is copied.
            mySBOValueFormatterService = App.ServiceManager.OpenBxSBOValueFormater();
            LoadFromDataTableNew(missingCapacities, true, true);
            // Columns are resized only after all rows are filled.
            AutoResizeColumnsAndSetRowHeadersWidth();
        }
        
        /// <summary>
        /// Obsluha metody pro LINK události (stisknutí tlačítka, které vede do jiné obrazovky).
        /// </summary>
        /// <param name="eventData">data události</param>
        /// <param name="bubbleEvent">bublina události; po návratu z metody je potřeba získat její stav (v metodě je nastaven na false; není potřeba ho měnit)</param>
        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
        {
            // pre-událost
            if (eventData.BeforeAction)
            {
                // A Row of 0 or more excludes clicks on the header. The three column checks are
                // exclusive: the first match wins.
                if ((eventData.Row >= 0) && (eventData.ColUID == myProductionOrderDocNumberColumn.UniqueID))
                {
                    int docEntry = GetValueInt(eventData.ColUID, eventData.Row);
                    // A value of zero or less means the order is only recommended and does not
                    // exist as a document, so it cannot be opened.
                    if (docEntry <= 0)
                    {
                        // není hotový PR, nejde otevřít
                        App.ShowBlueText(BxPPSLocalization.L.RecommendedProductionOrdersCantBeOpened);
                        // Setting this stops SBO's own link handling only in the case where the
                        // order cannot be opened.
                        bubbleEvent.Value = false; // nedávat tuto událost do SBO
                    }
                }
                else
                    if ((eventData.Row >= 0) && (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MissingCapacityReport.FeatureColumn)))
                    {
                        // The cell value is the feature code, and it is passed as-is to the
                        // resource feature form.
                        string missingCapacityCode = GetValueString(eventData.ColUID, eventData.Row);

                        App.ServiceManager.UIFactory.NewFrm_ResourceFeature(missingCapacityCode);

                        // vypnout událost pro SBO
                        bubbleEvent.Value = false;
                    }
                    else
                        if ((eventData.Row >= 0) && (eventData.ColUID == UID_ResourceColumn))
                        {
                            // This assumes grid row N matches table row N, which holds because the
                            // grid is loaded in table order.
                            BxPPSDataSet.VVOperationResourceTypeEnum resourceType = myParentForm.MissingCapacities[eventData.Row].ResourceType;
                            // The split separator must equal the join separator used when the cell
                            // was written. An empty cell gives one empty string at index 0.
                            string missingCapacityResCode = GetValueString(eventData.ColUID, eventData.Row).Split(new string[] { ", " }, StringSplitOptions.None)[0];

                            // WorkCenterGroup never reaches this switch, because copying already
                            // changed it to WorkCenter. Any other unlisted type opens nothing, but
                            // the event is still cancelled below.
                            switch (resourceType)
                            {
                                case (BxPPSDataSet.VVOperationResourceTypeEnum.Constraint):
                                    App.ServiceManager.UIFactory.NewFrm_Constraint(missingCapacityResCode);
                                    break;
                                case (BxPPSDataSet.VVOperationResourceTypeEnum.Employee):
                                    App.ServiceManager.UIFactory.NewFrm_EmpResource(missingCapacityResCode);
                                    break;
                                case (BxPPSDataSet.VVOperationResourceTypeEnum.Tool):
                                    App.ServiceManager.UIFactory.NewFrm_Tool(missingCapacityResCode);
                                    break;
                                case (BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter):
                                    App.ServiceManager.UIFactory.NewFrm_WorkCenter(missingCapacityResCode);
                                    break;
                                default:
                                    break;
                            }

                            // vypnout událost pro SBO
                            bubbleEvent.Value = false;
                        }
            }

            // The base handler runs in every case, whether the event was cancelled or not.
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
        }
        #endregion
    }
}
