using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using BxLib;
using BxLibCore;
using BxDALinterfaces;
using SAPbouiCOM;
using ValmeTor.BusinessObjects;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework.Generic;
using ValmeTor.BusinessServiceFramework.MRP;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Formulář zobrazující seznam chybějících kapacit.
    /// </summary>
    public class Frm_MissingCapacityReport : BxPPSFormUI
    {
        /// <summary>
        /// Kód typu formuláře.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSMCCR";

        /// <summary>
        /// Datová tabulka s daty pro grid.
        /// </summary>
        protected BxPPSDataSet.MissingCapacityReportDataTable myMissingCapacities;
        /// <summary>
        /// Statistiky kalkulace plánu.
        /// </summary>
        protected BxPPSMRPStatistics myMRPStats;
        /// <summary>
        /// Příznak zobrazení pro konkrétní výrobní příkaz.
        /// </summary>
        protected bool myForSingleProductionOrder;

        /// <summary>
        /// Grid zobrazující položky plánu seřazené dle časové osy.
        /// </summary>
        protected Grd_MissingCapacityReport myGrid;

        /// <summary>
        /// UID tlačítka pro job scheduling.
        /// </summary>
        protected const string UID_JobSchedulingButton = "BXPPSJSB";

        /// <summary>
        /// Kód MRP scénáře kterého se tento report týká. Pokud je prázdný, jde o scénář Nová.
        /// </summary>
        private string myScenario;

        /// <summary>
        /// Datový set s daty.
        /// </summary>
        public BxPPSDataSet.MissingCapacityReportDataTable MissingCapacities
        {
            get { return myMissingCapacities; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="app">aplikace</param>
        /// <param name="mrpStats">statistiky plánovacího běhu</param>
        /// <param name="forSingleProductionOrder">příznak zobrazení pro konkrétní výrobní příkaz</param>
        public Frm_MissingCapacityReport(BxApplication app, BxPPSMRPStatistics mrpStats, bool forSingleProductionOrder) :
                base(app, BxFormBorderStyle.Sizable, FORM_TYPE_CODE, L.MissingCapacityReport, 950, 500, 2, null, new object[] { mrpStats, forSingleProductionOrder })
        {
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="app">aplikace</param>
        /// <param name="missingCapacityReportList">list s chybějícími kapacitami</param>
        /// <param name="forSingleProductionOrder">příznak zobrazení pro konkrétní výrobní příkaz</param>
        public Frm_MissingCapacityReport(BxApplication app, MissingCapacityReportObjectList missingCapacityReportList, bool forSingleProductionOrder) :
                base(app, BxFormBorderStyle.Sizable, FORM_TYPE_CODE, L.MissingCapacityReport, 950, 500, 2, null, new object[] { missingCapacityReportList, forSingleProductionOrder })
        {
        }

        /// <summary>
        /// The base constructor receives a two-element array: index 0 is either the planning-run
        /// statistics or a ready report list, index 1 is the single-production-order flag. Both
        /// constructors build it in that order, so changing either must keep the layout.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            // This cast throws if the instance parameter is not an object array.
            object[] instanceParamArrayCasted = (object[])instanceParam; // casting na object[]

            // zpracování parametru obsahujícího statistiky kalkulace
            if (instanceParamArrayCasted[0] is BxPPSMRPStatistics)
            {
                myMRPStats = (BxPPSMRPStatistics)instanceParamArrayCasted[0];

                // Both branches fill a new table with all properties, so the grid and the chart
                // button always read the same table, whatever the source.
                myMissingCapacities = BxPPSDataSet.Me.NewMissingCapacityReportDataTable();
                myMRPStats.GetMissingCapacity().SaveToDataTableWithAllProperties(myMissingCapacities);
            }
            // parametr je buď statistika kalkulace nebo list s daty získaný z SP plánovače
            else
            {
                // A null statistics field marks that the data came from the ready list rather than
                // from a planning run.
                myMRPStats = null;
                myMissingCapacities = BxPPSDataSet.Me.NewMissingCapacityReportDataTable();

                // The "as" cast gives null for any other type, and the next line would then throw;
                // only the two constructor argument types are expected here.
                MissingCapacityReportObjectList list = instanceParamArrayCasted[0] as MissingCapacityReportObjectList;
                list.SaveToDataTableWithAllProperties(myMissingCapacities);
            }

            // The scenario is taken from the first row only, so all rows are assumed to belong to
            // one scenario. With an empty table it stays null, which the later checks treat as
            // empty.
            if(myMissingCapacities.Count > 0)
                myScenario = myMissingCapacities[0].MRPScenarioCode;

            // The unboxing cast requires index 1 to be a boxed bool; anything else throws.
            myForSingleProductionOrder = (bool)instanceParamArrayCasted[1];

            // The fields must be set before the base call, because the base goes on to build the
            // components and the grid reads the flag.
            base.PreInitialize(instanceParam);
        }
        
        /// <summary>
        /// Inicializuje nový grid který je součástí formuláře.
        /// </summary>
        public override void InitializeComponent()
        {
            myGrid = new Grd_MissingCapacityReport(App, this, new BxLayoutConditions(BxLayoutPosition.Left, true, 5, false), 25, myForSingleProductionOrder, this);
            myGrid.SelectionMode = BoMatrixSelect.ms_Single; // jediný řádek ve vybraných

            // do formuláře OK
            AddOKButton();

            // do formuláře přidáno tlačítko pro otevření GANTTu
            AddButton(L.JobSchedulingControlPanel, UID_JobSchedulingButton);
            
            base.InitializeComponent();
        }

        /// <summary>
        /// Obsluhuje stisknutí tlačítek z item eventu.
        /// </summary>
        /// <param name="eventData">data události</param>
        /// <param name="bubbleEvent">bublina události</param>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // akce na post
            if (bubbleEvent.Value && (!eventData.BeforeAction))
            {
                // obsluha události kliku na tlačítku pro zobrazení job scheduling control panelu
                if (eventData.ItemUID == UID_JobSchedulingButton)
                {
                    // získání počátku a konce nejranějšího / nejpozdějšího intervalu chybějících kapacit
                    Dictionary<GalnoVik.GalnoVikResourceType, Dictionary<string, List<string>>> jobSchedulingSelection = new Dictionary<GalnoVik.GalnoVikResourceType, Dictionary<string, List<string>>>();

                    // Selection mode is single, so normally one row at most; the loops still
                    // handle any count.
                    SelectedRows selectedRows = myGrid.AsGridRows.SelectedRows;
                    if((selectedRows != null) && (selectedRows.Count > 0))
                    {
                        // The bounds start inverted so that the first row always replaces them.
                        // For rows 8:00–10:00 and 9:00–12:00 the result is 8:00–12:00.
                        DateTime jobSchedulingPanelFromDateTime = DateTime.MaxValue;
                        DateTime jobSchedulingPanelToDateTime = DateTime.MinValue;

                        foreach(int i in selectedRows)
                        {
                            // The grid row index is used directly as the table index. This holds
                            // only while the grid shows the table rows in their original order,
                            // without sorting or filtering.
                            BxPPSDataSet.MissingCapacityReportRow row = myMissingCapacities[i];

                            DateTime fromDateTime = BxCoreUtility.JoinDateTimeComposite(row.FromDate, row.FromTime);
                            if(fromDateTime < jobSchedulingPanelFromDateTime)
                                jobSchedulingPanelFromDateTime = fromDateTime;

                            DateTime toDateTime = BxCoreUtility.JoinDateTimeComposite(row.ToDate, row.ToTime);
                            if(toDateTime > jobSchedulingPanelToDateTime)
                                jobSchedulingPanelToDateTime = toDateTime;
                        }

                        // Without a scenario the chart starts with released and planned orders,
                        // otherwise with the scenario. The loop below can only change this
                        // starting value.
                        GalnoVik.GalnoVikParameters.QueryTypes jobSchedulingPanelQueryTypes = (BxCoreUtility.IsEmpty(myScenario) ? GalnoVik.GalnoVikParameters.QueryTypes.ReleasedAndPlanned : GalnoVik.GalnoVikParameters.QueryTypes.Recommendations);

                        // selectované řádky v gridu s chybějícími kapacitama
                        foreach (int rowIndex in selectedRows)
                        {
                            // pokud nemá nějaký výrobní příkaz už DocEntry atribut nastavený, tento příkaz byl vypočten jako doporučený
                            if (jobSchedulingPanelQueryTypes != GalnoVik.GalnoVikParameters.QueryTypes.Recommendations)
                            {
                                // A negative DocEntry marks a recommended order. Once any selected
                                // row has one, the query switches to recommendations and the loop
                                // does not check the type again.
                                int docEntry = myMissingCapacities[rowIndex].ProductionOrderDocEntry;
                                if (docEntry < 0)
                                    jobSchedulingPanelQueryTypes = GalnoVik.GalnoVikParameters.QueryTypes.Recommendations;
                                else
                                {
                                    // kontrola stavu výrobního příkazu
                                    if (jobSchedulingPanelQueryTypes != GalnoVik.GalnoVikParameters.QueryTypes.ReleasedAndPlanned)
                                    {
                                        // This must equal the status column UID in the grid; it is
                                        // repeated here as a literal.
                                        const string UID_REPORT_COL_PROT = "XPROT";

                                        // The cell holds the status name written by the grid. It
                                        // stays empty when the order was not found, so that row
                                        // never changes the query type.
                                        string resourceStatus = myGrid.GetValueString(UID_REPORT_COL_PROT, rowIndex);
                                        if(resourceStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Planned.ToString()) // hledáme dohromady zelené
                                            jobSchedulingPanelQueryTypes = GalnoVik.GalnoVikParameters.QueryTypes.ReleasedAndPlanned;
                                    }
                                }
                            }

                            // The resource cell is a comma-separated list of work-center codes, so
                            // one entry can hold several codes.
                            string resourceCode = myGrid.GetValueString(Grd_MissingCapacityReport.UID_ResourceColumn, rowIndex);
                            string headerCode = myGrid.GetValueString(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MissingCapacityReport.FeatureColumn), rowIndex);

                            // Work-center groups were already rewritten to work centers when the
                            // row was copied, so the resource type read here is never a group.
                            BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myGrid.GetValueInt(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MissingCapacityReport.ResourceTypeColumn), rowIndex));
                            GalnoVik.GalnoVikResourceType ganttResourceType = GalnoVik.GalnoVikContainer.GetGanttResourceType(resourceType);

                            // kontrola a vkládání do kolekce filtorovacích parametrů Job Scheduling controlu
                            Dictionary<string, List<String>> ganttResourceTypeItems;
                            // This builds the chart filter as a tree: resource type, then header
                            // (the feature code), then distinct non-empty resource codes.
                            if(!jobSchedulingSelection.TryGetValue(ganttResourceType, out ganttResourceTypeItems)) // pokud jsme ještě nenarazili na daný záhlaví Job Sch controlu
                            {
                                // daný typ tady neexistuje, přidáme
                                ganttResourceTypeItems = new Dictionary<string,List<string>>();
                                jobSchedulingSelection.Add(ganttResourceType, ganttResourceTypeItems);
                            }

                            // Rows with an empty feature code still get a header entry, under the
                            // empty key.
                            List<string> ganttHeaderItems;
                            if(!ganttResourceTypeItems.TryGetValue(headerCode, out ganttHeaderItems)) // pokud jsme ještě na daný prvek záhlaví v daném typu nenarazili
                            {
                                // typ tady existuje, přidáme prvek záhlaví
                                ganttHeaderItems = new List<string>();
                                ganttResourceTypeItems.Add(headerCode, ganttHeaderItems);
                            }

                            // vkládání kódu do filtru Job Sch controlu
                            foreach(string code in (resourceCode ?? string.Empty).Split(','))
                            {
                                string trimmedCode = code.Trim();
                                if(!ganttHeaderItems.Contains(trimmedCode) && (!BxCoreUtility.IsEmpty(trimmedCode)))
                                    ganttHeaderItems.Add(trimmedCode);
                            }

                        } // foreach selected row of Report Grid

                        // otevření job sched control panel rovnou z nabízených
                        GalnoVik.GalnoVikParameters jschdParams = new 
                            GalnoVik.GalnoVikParameters(App,
                                                            jobSchedulingPanelFromDateTime.AddDays(-1),
                                                            jobSchedulingPanelToDateTime.AddDays(1),
                                                            jobSchedulingPanelQueryTypes, false, myScenario, null,
                                                            jobSchedulingSelection);

                        // Creating the form opens it; the returned object is not kept.
                        new TxUserControlForm<GalnoVik.GalnoVikContainer>(App, BxFormBorderStyle.Sizable, "BXPJSCP", L.JobSchedulingControlPanel, 640, 500, jschdParams);
                    }
                    else
                        App.ShowBlueText(L.NoRowSelected);
                }
            }

            // The base handler runs for both pre and post events and for every button, including
            // OK.
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// Nastavuje datovou tabulku gridu po dokončení načtení formuláře (před jeho zobrazením uživateli).
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            // This runs only when a scenario is set, and that only happens when the table has at
            // least one row, so index 0 exists.
            if(!BxCoreUtility.IsEmpty(myScenario))
                SBOForm.Title += "   " + L.MRPScenario + ": " + myMissingCapacities[0].MRPScenarioCode;

            // The grid binds to the same table instance the form uses, which keeps row indices
            // lined up between them.
            myGrid.Load(myMissingCapacities);
            base.AfterLoadCompleted();
        }
    }
}
