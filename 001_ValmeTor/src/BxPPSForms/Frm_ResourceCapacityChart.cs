/*
 * Draws a Gantt chart of capacity and allocations for work centers, employees, tools and
 * constraints over a date range, with a load percentage for each row. The type, feature and
 * resource fields decide which codes go into myResourceCodesByTypes. RefreshMainElement fills it
 * and then runs InitGant on a worker thread, which rebuilds the chart through InitializeGantt and
 * AddData. AddData has capacity segments created and queried, can merge rows from a copied
 * simulation dataset, and then AddGanttRow draws allocation bars before segment bars, cutting
 * segments where allocations overlap them. Each bar gets an integer key that maps back to its row,
 * so a click can open the related production order or the unavailability form. Production order
 * lookups are cached per allocation code and per document number, and the caches are kept across
 * refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading;
using BxDALforADONET.BxMRP;
using BxDALforSBODIAPI;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using EXGANTTLib;
using SAPbouiCOM;
using Gantt = EXGANTTLib.Gantt;
using TxDataSets;

using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;
using TxLocalization;

using Items = EXGANTTLib.Items;
using DataTable = System.Data.DataTable;
namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Date-range viewer form whose main element is an ActiveX Gantt control. The selection state
    /// and the maps from drawn bars back to rows are held in fields and rebuilt on each refresh.
    /// </summary>
    public class Frm_ResourceCapacityChart: BxPPSDateRangeViewerForm
    {
        /// <summary>
        /// Form type code passed to the base constructor to identify this kind of form.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSRCV2";

        /// <summary>
        /// Narrows the base App to the ValmeTor application type; the cast throws
        /// InvalidCastException if the base holds any other type.
        /// </summary>
        public new ValmeTor App { get { return (ValmeTor)base.App; } }

        /// <summary>
        /// Chains with null parameters, so no default resource, feature or simulation dataset is
        /// applied.
        /// </summary>
        public Frm_ResourceCapacityChart(ValmeTor app)
            : this(app, null)
        {
        }

        /// <summary>
        /// Optional start-up settings given to the constructor: the resource type and the default
        /// resource or feature to preselect, and a simulation dataset whose segments and
        /// allocations are merged into the chart.
        /// </summary>
        public class RCCParameters
        {
            public string MRPScenarioName;
            /// <summary>
            /// Copied in PreInitialize; the form reads and changes the copy, not this instance.
            /// </summary>
            public BxPPSDataSet SimulationDataSet;
            public string DefaultFeature;
            public string DefaultResource;
            public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType;
            public bool SimulatePlannedProductionOrders = false;
        }

        protected BxLabeledItem myItemCodeLabeledItem;
        protected const string UID_ItemCode = "ItemCode";
        /// <summary>
        /// UID of the Gantt ActiveX item created in AddMainElement.
        /// </summary>
        private const string UID_ResVisualizer = "WCCV1";
        #region ResourceSelector UI elements
        private const string UID_ResourceType = "RTFLD";
        /// <summary>
        /// UID of the resource type combo; ItemEvent_ComboSelect compares the event's item UID
        /// against it.
        /// </summary>
        private const string UID_ResType = "BxResTy";
        /// <summary>
        /// UIDs of the resource and feature fields; RefreshMainElement reads their user data
        /// sources to decide what to load.
        /// </summary>
        private const string UID_Resource = "WCFLD";
        private const string UID_Feature = "FTFLD";
        #endregion
        /// <summary>
        /// Column 0 of the chart holds the resource code and column 1 holds the load percentage
        /// that UpdateStatisticColumns writes; the cell colors and captions are set by these
        /// indexes.
        /// </summary>
        protected const string COLID_WC = "WC";
        protected const string COLID_RATIO = "RAT";
        /// <summary>
        /// Resource codes to chart, grouped by type. A type gets a key only when at least one code
        /// was found for it, so readers check ContainsKey before indexing.
        /// </summary>
        protected BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>
            myResourceCodesByTypes;
        protected Gantt myGantt;
        /// <summary>
        /// Wrapper around the ActiveX control; myGantt and myGantItems are taken from it once in
        /// AddMainElement and reused afterwards.
        /// </summary>
        protected ExGantt myGanttActiveXItem;
        protected ExPrint myPrintActiveXItem;
        /// <summary>
        /// Working copy of the simulation dataset, or null when none was given. AddData merges its
        /// segments and allocations and may overwrite empty order numbers in its allocation rows.
        /// </summary>
        protected BxPPSDataSet myDataSet;
        protected BxLabeledItem myResourceType;
        protected BxPPSResourceFeatureFKFieldSet myFeatureFKFieldSet;
        protected BxPPSResourceFKFieldSet myResourceFKFieldSet;
        /// <summary>
        /// Pixels taken off the form height to size the chart; InitializeGantt also uses this value
        /// as the left pane width.
        /// </summary>
        private const int VisualizerHeightSubtractFromForm = 110;
        protected Grd_MaterialAccount myGrd_MaterialAccount;
        private Items myGantItems;
        protected RCCParameters myParameters;
        #region BarDef
        /// <summary>
        /// One bar style: the identifier that GetBarType returns and AddBar references, together
        /// with the shape, packed color and fill pattern that SetupBars registers.
        /// </summary>
        protected class BarDef
        {
            public string Identifier;
            public ShapeBarEnum Shape;
            /// <summary>
            /// Packed by RGB in COLORREF order (red in the low byte), not as a System.Drawing ARGB
            /// value.
            /// </summary>
            public uint Color;
            public PatternEnum Pattern;
            public BarDef(string identifier, ShapeBarEnum shape, Color color, PatternEnum pattern)
            {
                Identifier = identifier;
                Shape = shape;
                Color = RGB(color);
                Pattern = pattern;
            }
        }
        /// <summary>
        /// Every identifier GetBarType returns must appear here, because SetupBars registers only
        /// these bars. A name joins a state prefix with W, E, T or C (work center, employee, tool,
        /// constraint, as chosen in GetBarType) and Ov for overtime. Resource types share colors
        /// and differ by pattern.
        /// </summary>
        protected BarDef[] BarDefinitions = new BarDef[]
        {
            new BarDef("ProdW", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternSolid)
            , new BarDef("ProdWOv", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternBox)
            , new BarDef("RelW", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternSolid)
            , new BarDef("RelWOv", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternBDiagonal)
            , new BarDef("RecoW", ShapeBarEnum.exShapeBarRectangle, Color.Yellow, PatternEnum.exPatternSolid)
            , new BarDef("RecoWOv", ShapeBarEnum.exShapeBarRectangle, Color.YellowGreen, PatternEnum.exPatternBDiagonal)
            , new BarDef("PlanW", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternSolid)
            , new BarDef("PlanWOv", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternBDiagonal)
            , new BarDef("UnavW", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternSolid)
            , new BarDef("UnavWOv", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternBDiagonal)
            , new BarDef("BreakW", ShapeBarEnum.exShapeBarShortArrowLeft, Color.Black, PatternEnum.exPatternDot)
            , new BarDef("ClosW", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternSolid)
            , new BarDef("ClosWOv", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternBDiagonal)
            , new BarDef("ProdE", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternCross)
            , new BarDef("ProdEOv", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternBox)
            , new BarDef("RelE", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternCross)
            , new BarDef("RelEOv", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternCross)
            , new BarDef("RecoE", ShapeBarEnum.exShapeBarRectangle, Color.Yellow, PatternEnum.exPatternCross)
            , new BarDef("RecoEOv", ShapeBarEnum.exShapeBarRectangle, Color.YellowGreen, PatternEnum.exPatternCross)
            , new BarDef("PlanE", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternCross)
            , new BarDef("PlanEOv", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternCross)
            , new BarDef("UnavE", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternCross)
            , new BarDef("UnavEOv", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternCross)
            , new BarDef("BreakE", ShapeBarEnum.exShapeBarShortArrowLeft, Color.Black, PatternEnum.exPatternCross)
            , new BarDef("ClosE", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternCross)
            , new BarDef("ClosEOv", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternCross)
            , new BarDef("ProdT", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternBrick)
            , new BarDef("ProdTOv", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternBox)
            , new BarDef("RelT", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternBrick)
            , new BarDef("RelTOv", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternBrick)
            , new BarDef("RecoT", ShapeBarEnum.exShapeBarRectangle, Color.Yellow, PatternEnum.exPatternBrick)
            , new BarDef("RecoTOv", ShapeBarEnum.exShapeBarRectangle, Color.YellowGreen, PatternEnum.exPatternBrick)
            , new BarDef("PlanT", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternBrick)
            , new BarDef("PlanTOv", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternBrick)
            , new BarDef("UnavT", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternBrick)
            , new BarDef("UnavTOv", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternBrick)
            , new BarDef("BreakT", ShapeBarEnum.exShapeBarShortArrowLeft, Color.Black, PatternEnum.exPatternBrick)
            , new BarDef("ClosT", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternBrick)
            , new BarDef("ClosTOv", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternBrick)
            , new BarDef("ProdC", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternYard)
            , new BarDef("ProdCOv", ShapeBarEnum.exShapeBarRectangle, Color.LightGreen, PatternEnum.exPatternBox)
            , new BarDef("RelC", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternYard)
            , new BarDef("RelCOv", ShapeBarEnum.exShapeBarRectangle, Color.Red, PatternEnum.exPatternYard)
            , new BarDef("RecoC", ShapeBarEnum.exShapeBarRectangle, Color.Yellow, PatternEnum.exPatternYard)
            , new BarDef("RecoCOv", ShapeBarEnum.exShapeBarRectangle, Color.YellowGreen, PatternEnum.exPatternYard)
            , new BarDef("PlanC", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternYard)
            , new BarDef("PlanCOv", ShapeBarEnum.exShapeBarRectangle, Color.Blue, PatternEnum.exPatternYard)
            , new BarDef("UnavC", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternYard)
            , new BarDef("UnavCOv", ShapeBarEnum.exShapeBarRectangle, Color.Purple, PatternEnum.exPatternYard)
            , new BarDef("BreakC", ShapeBarEnum.exShapeBarShortArrowLeft, Color.Black, PatternEnum.exPatternYard)
            , new BarDef("ClosC", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternYard)
            , new BarDef("ClosCOv", ShapeBarEnum.exShapeBarRectangle, Color.Black, PatternEnum.exPatternYard)
        };
        #endregion

        /// <summary>
        /// The window title says Resource or Work Center time diagram depending on the
        /// multi-dimension allocation setting; the form opens at 820 by 500.
        /// </summary>
        public Frm_ResourceCapacityChart(ValmeTor app, RCCParameters par)
            : base(app, FORM_TYPE_CODE
                , app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? BxPPSLocalization.L.ResourceTimeDiagram : BxPPSLocalization.L.WorkCenterTimeDiagram
                , 820, 500, true, par)
        {
        }

        /// <summary>
        /// Copies the simulation dataset with DataSet.Copy, which copies both structure and data,
        /// so changes made while charting never reach the caller's dataset. The production order
        /// caches are then seeded from that copy.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            myParameters = (RCCParameters)instanceParam;
            if (myParameters != null && myParameters.SimulationDataSet != null)
            {
                myDataSet = (BxPPSDataSet)((DataSet)myParameters.SimulationDataSet).Copy();
                if (myDataSet != null)
                    SetCacheFromDataSet();
            }
        }

        /// <summary>
        /// Allocation code to production order document number. Filled from the simulation dataset
        /// and by FindProductionOrder, and never cleared.
        /// </summary>
        protected BxDictionary<string, int> myCachedProdOrderDocNums = new BxDictionary<string, int>();
        /// <summary>
        /// Production order rows keyed by document number, shared by both lookup paths in
        /// FindProductionOrder.
        /// </summary>
        protected BxDictionary<int, BxPPSDataObjectSet.ProductionOrdersObjectRow> myCachedProdOrders = new BxDictionary<int, BxPPSDataObjectSet.ProductionOrdersObjectRow>();

        /// <summary>
        /// Needs myDataSet to be set first. Orders are cached before allocations, so only
        /// allocations whose order exists in the dataset get a code-to-number entry;
        /// FindProductionOrder resolves the rest later.
        /// </summary>
        protected void SetCacheFromDataSet()
        {
            if (myDataSet.ProductionOrders != null)
            {
                foreach (BxPPSDataSet.ProductionOrdersRow row in myDataSet.ProductionOrders)
                {
                    BxPPSDataObjectSet.ProductionOrdersObjectRow objrow = new BxPPSDataObjectSet.ProductionOrdersObjectRow();
                    objrow.LoadFromDataRowWithAllProperties(row);
                    myCachedProdOrders.Add(objrow.DocumentNumberSBO, objrow);
                }
            }

            if (myDataSet.ResourceAllocation != null)
            {
                foreach (BxPPSDataSet.ResourceAllocationRow resalloc in myDataSet.ResourceAllocation)
                {
                    if (myCachedProdOrders.ContainsKey(resalloc.ProductionOrderDocNum))
                    {
                        myCachedProdOrderDocNums.Add(resalloc.Code, resalloc.ProductionOrderDocNum);
                    }
                }
            }
        }


        /// <summary>
        /// Applies the start-up parameters once the UI exists. The resource type comes from the
        /// parameters or defaults to Generic, and a default resource or feature is looked up in
        /// master data and written into its field set.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            if (myParameters != null)
            {
                myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(myParameters.ResourceType);
                if (!BxCoreUtility.IsEmpty(myParameters.DefaultResource))
                    myResourceFKFieldSet.SetValuesForResource(
                        App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, myParameters.DefaultResource, myParameters.ResourceType));
                if (!BxCoreUtility.IsEmpty(myParameters.DefaultFeature))
                    myFeatureFKFieldSet.SetValuesForResourceFeature(
                        App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, myParameters.DefaultFeature));
            }
            else
            {
                myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.Generic);
            }
            // Generic mixes all types, so a single resource or feature cannot be picked and both
            // fields are disabled.
            if (myResourceType.ValueAsInt == BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.Generic))
            {
                SetResourceAndFeatureFieldsEnabled(false);
            }
            else
            {
                SetResourceAndFeatureFieldsEnabled(true);
            }
            // The type combo is visible only with multi-dimension allocation; hiding it also moves
            // the other fields up.
            SetResourceTypeVisible(App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);
            // The base runs last, so the field values and states set above are already in place
            // when it continues.
            base.AfterLoadCompleted();
        }

        /// <summary>
        /// Cleared on the first refresh that loads every resource.
        /// </summary>
        private bool myFirstRefresh = true;
        /// <summary>
        /// Applied as the chart's overview height in InitializeGantt.
        /// </summary>
        private const int DEFAULT_DAYRANGE = 30;
        /// <summary>
        /// Type chosen at the previous combo selection; a different new choice clears the resource
        /// and feature fields.
        /// </summary>
        protected BxPPSDataSet.VVOperationResourceTypeEnum myPreviousResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.Generic;
        protected BxPPSDataSet.WorkCenterDataTable myWorkCenterDummyTable = null;
        /// <summary>
        /// When false, RefreshMainElement skips drawing and FormEvent_FormActivate redraws once the
        /// form is activated.
        /// </summary>
        private bool myIsFormActive = true;

        /// <summary>
        /// The default range starts today and lasts the configured allocation window length in
        /// days. Both dictionaries are created before base.InitializeComponent runs.
        /// </summary>
        public override void InitializeComponent()
        {
            myDateFrom = DateTime.Today.Date;
            myDateTo = DateTime.Today.AddDays(App.ServiceManager.ConfigService.MRP_AllocationWindowDefLength);
            myResourceCodesByTypes = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>();
            myWorkCenterCacheByUnlimited = new BxDictionary<string, bool>();
            base.InitializeComponent();
        }

        /// <summary>
        /// Returns false, so the form is not loaded from an SRF definition.
        /// </summary>
        protected override bool AllowLoadingFromSRF { get { return false; } }

        /// <summary>
        /// Adds the type combo first because both field sets take it as a parameter. The resource
        /// label reads Resource or Work Center depending on the multi-dimension setting.
        /// </summary>
        protected override void AddAboveBoxes(BxItemBox boxLeft, BxItemBox boxRight)
        {
            myResourceType = boxLeft.AddLabeledComboBox(
                    BxPPSLocalization.L.ResourceType, UID_ResType, 0, BxPPSDataSet.VVOperationResourceType.Me);
            myFeatureFKFieldSet = AddResourceFeatureFKFieldSet(boxLeft, myResourceType, UID_Feature, BxPPSLocalization.L.Feature, true);
            myResourceFKFieldSet = AddResourceFKFieldSet(boxLeft, myResourceType, UID_Resource,
                App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? BxPPSLocalization.L.Resource : BxPPSLocalization.L.WorkCenter, true);

            base.AddAboveBoxes(boxLeft, boxRight);
        }

        /// <summary>
        /// Adds a hidden production order field. It serves only as the target UID for the chooser
        /// opened when a click matches several orders, and OnCFLElementsPicked reacts to that UID.
        /// </summary>
        protected override void AddBelowBoxes(BxItemBox boxLeft, BxItemBox boxRight)
        {
            myProdOrderDocEntryToOpen = boxRight.AddLabeledEditText(
                BxPPSLocalization.L.ProductionOrder, UID_ProdOrderDocEntryToOpen, 0, BxLinkedObject.lf_None,
                UID_ProdOrderDocEntryToOpen, null, BxDataType.Default, 11);
            myProdOrderDocEntryToOpen.Visible = false;

            base.AddBelowBoxes(boxLeft, boxRight);
        }

        /// <summary>
        /// Sizes the chart to the form height minus 110 pixels and keeps the control and its item
        /// collection for the rest of the form.
        /// </summary>
        protected override void AddMainElement()
        {
            myGanttActiveXItem = new ExGantt(App, this, new BxLayoutConditions(2, true, 1, false), UID_ResVisualizer, SBOForm.Height - VisualizerHeightSubtractFromForm);
            myGantt = myGanttActiveXItem.Gantt;
            myGantItems = myGantt.Items;
        }

        #region ChooseFromList
        /// <summary>
        /// Limits the feature chooser to features linked to the selected resource, using an IN
        /// subquery on the resource-feature table. With no resource chosen, or for any other field,
        /// the base clause is used.
        /// </summary>
        public override string ResourceFeatureGetWhereClauseForCFL(string editTextUID)
        {
            if (editTextUID == myFeatureFKFieldSet.DataEntryItemUniqueID)
            {
                string clause = "";
                string resCode = myResourceFKFieldSet.ValueAsString;
                if (!IsEmpty(resCode))
                {
                    BxPPSDataSet.IResourceFeatureDataTable resFeatTable = myFeatureFKFieldSet.ResourceFeatureTable;
                    clause += BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ResourceFeature.CodeColumn)
                        + " IN ( SELECT " + BxCoreUtility.DBColumnName(resFeatTable.FeatureColumn) + " FROM "
                        + BxCoreUtility.QDBTableName((System.Data.DataTable)resFeatTable) + " WHERE "
                        + BxCoreUtility.ClauseEQ(resFeatTable.ResourceColumn, resCode) + ")";
                }
                if (!IsEmpty(clause)) return clause;
            }
            return base.ResourceFeatureGetWhereClauseForCFL(editTextUID);
        }
        /// <summary>
        /// Mirror of the feature filter: limits the resource chooser to resources that carry the
        /// selected feature, and falls back to the base clause otherwise.
        /// </summary>
        public override string ResourceGetWhereClauseForCFL(string editTextUID)
        {
            if (editTextUID == myResourceFKFieldSet.DataEntryItemUniqueID)
            {
                string clause = "";
                string resFeatCode = myFeatureFKFieldSet.ValueAsString;
                if (!IsEmpty(resFeatCode))
                {
                    BxPPSDataSet.IResourceDataTable resTable = myResourceFKFieldSet.ResourceTable;
                    BxPPSDataSet.IResourceFeatureDataTable resFeatTable = myFeatureFKFieldSet.ResourceFeatureTable;
                    clause += BxCoreUtility.DBColumnName(resTable.CodeColumn)
                        + " IN ( SELECT " + BxCoreUtility.DBColumnName(resFeatTable.ResourceColumn) + " FROM "
                        + BxCoreUtility.QDBTableName((System.Data.DataTable)resFeatTable) + " WHERE "
                        + BxCoreUtility.ClauseEQ(resFeatTable.FeatureColumn, resFeatCode) + ")";
                }
                if (!IsEmpty(clause)) return clause;
            }
            return base.ResourceGetWhereClauseForCFL(editTextUID);
        }
        #endregion

        /// <summary>
        /// Picks what to load from the two fields. A feature without a resource loads every
        /// resource having that feature, a resource loads only that resource, and neither loads
        /// every resource of the selected type. It then rebuilds the chart on a new thread and
        /// waits with Join, so the call returns only after drawing is done.
        /// </summary>
        protected override void RefreshMainElement()
        {
            bool flag = false;
            string workFeatureCode = GetUDSStringValue(UID_Feature);
            string resourceCode = GetUDSStringValue(UID_Resource);

            if (!BxCoreUtility.IsEmpty(workFeatureCode) && BxCoreUtility.IsEmpty(resourceCode))
            {
                SetParametersForLoadFeature();
            }
            else if (!BxCoreUtility.IsEmpty(resourceCode))
            {
                SetParametersForLoadResource();
            }
            else
            {
                // Both branches load everything; the first such pass also clears myFirstRefresh.
                if (myFirstRefresh)
                {
                    myFirstRefresh = false;
                    flag = true;
                }
                else
                {
                    flag = true;
                }
            }

            if (flag)
                SetParametersForLoadEverything();

            if (myIsFormActive)
            {
                // Errors raised while drawing are handled inside InitGant, so they do not come
                // back through this call.
                Thread thr = new Thread(new ThreadStart(InitGant));
                // The worker takes the caller's UI culture, so localized labels and formats match
                // the form.
                thr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    thr.Start();
                    thr.Join();
                }
                catch (Exception ex)
                {
                    // Reached only if Start or Join throws. A running worker is aborted and the
                    // error is rethrown with the caught exception as its inner exception.
                    if (thr.IsAlive) thr.Abort();
                    throw new Exception(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Worker body. It shows five-step progress on both the add-on and SBO bars: one step here,
        /// two in AddData and two in AddGanttRow. The bars are stopped in finally. Any exception
        /// other than ThreadAbortException goes to App.HandleException, and errors from the handler
        /// are swallowed, because an unhandled exception on a worker thread ends the process.
        /// </summary>
        private void InitGant()
        {
            try
            {
                App.StartProgressBar(BxPPSLocalization.L.Calculating, 5);
                App.StartSBOProgressBar(BxPPSLocalization.L.Calculating, 5, false);
                try
                {
                    App.IncrementProgressBar();
                    App.IncrementSBOProgressBar();
                    InitializeGantt();
                }
                finally
                {
                    App.StopSBOProgressBar();
                    App.StopProgressBar();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (!(ex is ThreadAbortException))
                        App.HandleException(ex);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds the code list from master data. Generic pulls work centers, employees, tools
        /// and constraints; a specific type pulls only its own kind. A type whose query returns no
        /// rows gets no key, e.g. type Tool with three tools gives one key Tool holding three
        /// codes.
        /// </summary>
        protected void SetParametersForLoadEverything()
        {
            myResourceCodesByTypes.Clear();
            BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.WorkCenterDataTable rtable = App.BLLModulesManager.GetMasterDataBLLModule()
                    .WorkCentersQuery(App.DBConnectionParams);
                foreach (BxPPSDataSet.WorkCenterRow row in rtable)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center, new List<string>());
                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center].Add(row.Code);
                }
            }
            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.IResourceDataTable rtable = App.BLLModulesManager.GetMasterDataBLLModule()
                    .ResourcesQuery(App.DBConnectionParams, BxPPSDataSet.VVOperationResourceTypeEnum.Employee, null);
                foreach (BxPPSDataSet.IResourceRow row in rtable.Rows)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Employee))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Employee, new List<string>());
                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Employee].Add(row.Code);
                }
            }
            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Tool
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.IResourceDataTable rtable = App.BLLModulesManager.GetMasterDataBLLModule()
                    .ResourcesQuery(App.DBConnectionParams, BxPPSDataSet.VVOperationResourceTypeEnum.Tool, null);
                foreach (BxPPSDataSet.IResourceRow row in rtable.Rows)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Tool))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Tool, new List<string>());
                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Tool].Add(row.Code);
                }
            }
            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Constraint
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.IResourceDataTable rtable = App.BLLModulesManager.GetMasterDataBLLModule()
                    .ResourcesQuery(App.DBConnectionParams, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, null);
                foreach (BxPPSDataSet.IResourceRow row in rtable.Rows)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Constraint))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, new List<string>());

                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Constraint].Add(row.Code);
                }
            }
        }

        /// <summary>
        /// For Generic the dictionary stays empty, so InitializeGantt skips AddData and the chart
        /// shows no rows. For any other type it holds one key with the single entered code.
        /// </summary>
        private void SetParametersForLoadResource()
        {
            myResourceCodesByTypes.Clear();
            string code = GetUDSStringValue(UID_Resource);

            // A single resource is shown only when the selected resource type is other than
            // Generic.
            BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
            if (resourceType != BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                myResourceCodesByTypes.Add(resourceType, new List<string>());
                myResourceCodesByTypes[resourceType].Add(code);
            }
        }

        /// <summary>
        /// Same structure as SetParametersForLoadEverything, but each type's query is limited to
        /// resources that carry the feature code. Employees come from the resource management
        /// module and the other types from master data.
        /// </summary>
        private void SetParametersForLoadFeature()
        {
            myResourceCodesByTypes.Clear();
            string featCode = GetUDSStringValue(UID_Feature);
            BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);

            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.WorkCenterDataTable rtable = App.BLLModulesManager.GetMasterDataBLLModule()
                    .WorkCentersQueryForFeature(App.DBConnectionParams, featCode);
                foreach (BxPPSDataSet.WorkCenterRow row in rtable)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center, new List<string>());
                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center].Add(row.Code);
                }
            }
            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.EmpResourceDataTable rtable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule()
                    .EmployeesQueryForFeature(App.DBConnectionParams, featCode);
                foreach (BxPPSDataSet.EmpResourceRow row in rtable)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Employee))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Employee, new List<string>());
                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Employee].Add(row.Code);
                }
            }
            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Tool
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.ToolDataTable rtable = App.BLLModulesManager.GetMasterDataBLLModule()
                    .ToolsQueryForFeature(App.DBConnectionParams, featCode);
                foreach (BxPPSDataSet.ToolRow row in rtable.Rows)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Tool))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Tool, new List<string>());
                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Tool].Add(row.Code);
                }
            }
            if (resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Constraint
                || resourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
            {
                BxPPSDataSet.ConstraintDataTable rtable = App.BLLModulesManager.GetMasterDataBLLModule()
                    .ConstraintsQueryForFeature(App.DBConnectionParams, featCode);
                foreach (BxPPSDataSet.ConstraintRow row in rtable.Rows)
                {
                    if (!myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Constraint))
                        myResourceCodesByTypes.Add(BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, new List<string>());

                    myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Constraint].Add(row.Code);
                }
            }
        }

        /// <summary>
        /// Enables or disables both field sets together, so a resource and a feature are always
        /// either both editable or both locked.
        /// </summary>
        protected void SetResourceAndFeatureFieldsEnabled(bool enabled)
        {
            myResourceFKFieldSet.Enable = enabled;
            myFeatureFKFieldSet.Enable = enabled;
        }

        /// <summary>
        /// When hiding, a click first moves focus to the feature field, so the combo does not hold
        /// focus as it disappears. The resource row then takes the feature row's top, and only
        /// after that does the feature row take the combo's top; the reverse order would move both
        /// rows to the same place. Each linked arrow sits two pixels below its field's top.
        /// </summary>
        protected void SetResourceTypeVisible(bool visible)
        {
            if (!visible)
                myFeatureFKFieldSet.DataEntryItem.Click(BoCellClickType.ct_Regular);
            myResourceType.Visible = visible;
            if (!visible)
            {
                Item resFieldItem = myResourceFKFieldSet.DataEntryItem;
                Item rightResFieldItem = myResourceFKFieldSet.RightDataEntryItem;
                Item btnResFieldItem = myResourceFKFieldSet.ChooseFromListButton;
                myResourceFKFieldSet.LabelItem.Top =
                    btnResFieldItem.Top =
                    rightResFieldItem.Top =
                    resFieldItem.Top = myFeatureFKFieldSet.Top;
                myResourceFKFieldSet.LinkedButtonItem.Top = myResourceFKFieldSet.DataEntryItem.Top + 2;

                Item featureFieldItem = myFeatureFKFieldSet.DataEntryItem;
                Item rightFeatureFieldItem = myFeatureFKFieldSet.RightDataEntryItem;
                Item btnFeatureFieldItem = myFeatureFKFieldSet.ChooseFromListButton;
                myFeatureFKFieldSet.LabelItem.Top =
                    btnFeatureFieldItem.Top =
                    rightFeatureFieldItem.Top =
                    featureFieldItem.Top = myResourceType.Top;
                myFeatureFKFieldSet.LinkedButtonItem.Top = myFeatureFKFieldSet.DataEntryItem.Top + 2;
            }
        }

        /// <summary>
        /// Clears both the code and the description of each field set, so no stale selection
        /// remains after a type change.
        /// </summary>
        protected void EmptyResourceAndFeatureFields()
        {
            myResourceFKFieldSet.RightValueAsString = "";
            myResourceFKFieldSet.ValueAsString = "";
            myFeatureFKFieldSet.RightValueAsString = "";
            myFeatureFKFieldSet.ValueAsString = "";
        }

        /// <summary>
        /// Acts only after the selection has been applied, and only for the type combo. Generic
        /// clears and disables the fields; any other type enables them and clears them when it
        /// differs from the previous choice. For example, Employee then Tool clears the fields,
        /// while Tool then Tool keeps them.
        /// </summary>
        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_ResType)
                {
                    BxPPSDataSet.VVOperationResourceTypeEnum enumResourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
                    if (enumResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Generic)
                    {
                        EmptyResourceAndFeatureFields();
                        SetResourceAndFeatureFieldsEnabled(false);
                    }
                    else
                    {
                        //If new resource type is different, we reset value, so item selection can be updated
                        if (myPreviousResourceType != enumResourceType)
                            EmptyResourceAndFeatureFields();
                        SetResourceAndFeatureFieldsEnabled(true);
                    }
                    myPreviousResourceType = enumResourceType;
                }
            }
        }

        #region Calculate colors
        /// <summary>
        /// Packs the color as red + green * 256 + blue * 65536, in COLORREF order; e.g. pure blue
        /// (0,0,255) gives 16711680 and pure red gives 255.
        /// </summary>
        private static uint RGB(byte r, byte g, byte b)
        { return r + g * 0x100u + b * 0x10000u; }
        private static uint RGB(Color c)
        { return RGB(c.R, c.G, c.B); }

        /// <summary>
        /// Maps a bar state to a BarDefinitions identifier. For used bars, the recommended flag is
        /// checked before the allocation type. Free bars are Prod, or Break when not productive,
        /// and the overtime check comes last, so it wins even over Break. A used bar with Blank or
        /// any unlisted allocation type gets an empty string. Example: used, not recommended,
        /// Released, Employee, overtime gives RelEOv.
        /// </summary>
        protected string GetBarType(BxPPSDataSet.VVAllocationTypeEnum allocationType, bool isUsed, bool isProductive, bool isOvertime, bool isRecommended, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            string ret = "";
            if (isUsed)
            {
                if (isRecommended)
                {
                    switch (resourceType)
                    {
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                            if (!isOvertime) ret = "RecoE"; else ret = "RecoEOv"; break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                            if (!isOvertime) ret = "RecoT"; else ret = "RecoTOv"; break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                            if (!isOvertime) ret = "RecoC"; else ret = "RecoCOv"; break;
                        default:
                            if (!isOvertime) ret = "RecoW"; else ret = "RecoWOv"; break;
                    }
                }
                else
                {
                    if (allocationType == BxPPSDataSet.VVAllocationTypeEnum.Released
                        || allocationType == BxPPSDataSet.VVAllocationTypeEnum.Planned_And_Released)
                    {
                        switch (resourceType)
                        {
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                                if (!isOvertime) ret = "RelE"; else ret = "RelEOv"; break;
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                                if (!isOvertime) ret = "RelT"; else ret = "RelTOv"; break;
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                                if (!isOvertime) ret = "RelC"; else ret = "RelCOv"; break;
                            default:
                                if (!isOvertime) ret = "RelW"; else ret = "RelWOv"; break;
                        }
                    }
                    else if (allocationType == BxPPSDataSet.VVAllocationTypeEnum.Confirmed
                        || allocationType == BxPPSDataSet.VVAllocationTypeEnum.Planned)
                    {
                        switch (resourceType)
                        {
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                                if (!isOvertime) ret = "PlanE"; else ret = "PlanEOv"; break;
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                                if (!isOvertime) ret = "PlanT"; else ret = "PlanTOv"; break;
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                                if (!isOvertime) ret = "PlanC"; else ret = "PlanCOv"; break;
                            default:
                                if (!isOvertime) ret = "PlanW"; else ret = "PlanWOv"; break;
                        }
                    }
                    else if (allocationType == BxPPSDataSet.VVAllocationTypeEnum.Unavailable)
                    {
                        switch (resourceType)
                        {
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                                if (!isOvertime) ret = "UnavE"; else ret = "UnavEOv"; break;
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                                if (!isOvertime) ret = "UnavT"; else ret = "UnavTOv"; break;
                            case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                                if (!isOvertime) ret = "UnavC"; else ret = "UnavCOv"; break;
                            default:
                                if (!isOvertime) ret = "UnavW"; else ret = "UnavWOv"; break;
                        }
                    }
                }
            }
            else
            {
                // Free capacity. For example, a non-productive work center slot gives BreakW, but
                // if it is also overtime the result is ProdWOv.
                switch (resourceType)
                {
                    case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                        ret = "ProdE";
                        if (!isProductive) ret = "BreakE";
                        if (isOvertime) ret = "ProdEOv";
                        break;
                    case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                        ret = "ProdT";
                        if (!isProductive) ret = "BreakT";
                        if (isOvertime) ret = "ProdTOv";
                        break;
                    case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                        ret = "ProdC";
                        if (!isProductive) ret = "BreakC";
                        if (isOvertime) ret = "ProdCOv";
                        break;
                    default:
                        ret = "ProdW";
                        if (!isProductive) ret = "BreakW";
                        if (isOvertime) ret = "ProdWOv";
                        break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Works out the type from a segment and writes it back into AllocationTypeTrans. The
        /// statistics and tooltips in DrawResCapacitySegmentRow read that field later, so this must
        /// run before them. A blank type on a segment that is not fully free becomes Released. A
        /// work center whose linked allocation is Unavailable, or another resource type with
        /// untaken unavailability, becomes Unavailable.
        /// </summary>
        protected string GetBarType(BxPPSDataSet.ResourceCapacitySegmentRow seg)
        {
            if (seg.IsAllocationTypeTransEmpty() || seg.AllocationTypeTrans == BxPPSDataSet.VVAllocationTypeEnum.Blank)
            {
                // Fully free means IsFree with Amount equal to MaxAmount; any reduced amount
                // counts as used.
                if (!seg.IsFree || seg.Amount != seg.MaxAmount)
                    seg.AllocationTypeTrans = BxPPSDataSet.VVAllocationTypeEnum.Released;
            }

            BxPPSDataSet.ResourceAllocationRow alloc;

            switch (seg.ResourceType)
            {
                case BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center:
                    if (!BxCoreUtility.IsEmpty(seg.ResourceAllocationCode))
                    {
                        // Depends on myAllocationsOfSegments, which AddData fills before drawing
                        // starts.
                        alloc = myAllocationsOfSegments.FindByCode(seg.ResourceAllocationCode);
                        if (alloc != null
                            && alloc.AllocationType == BxPPSDataSet.VVAllocationTypeEnum.Unavailable)
                        {
                            seg.AllocationTypeTrans = BxPPSDataSet.VVAllocationTypeEnum.Unavailable;
                        }
                    }
                    break;
                case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                    if (seg.UnavailableNotTakenTrans > 0.0m)
                    {
                        seg.AllocationTypeTrans = BxPPSDataSet.VVAllocationTypeEnum.Unavailable;
                    }
                    break;
                default:
                    // Only the four known resource types can be drawn; any other type throws.
                    throw new Exception(
                        BxPPSLocalization.C.ExceptionUnhandledResourceType(seg.ResourceType.ToString()));
            }

            // The used flag repeats the fully-free test above, so a segment that was switched to
            // Released is also drawn as used.
            return GetBarType(seg.AllocationTypeTrans,
                !seg.IsFree || seg.Amount != seg.MaxAmount, seg.IsProductive, seg.IsOvertime, seg.IsRecommendedTrans, seg.ResourceType);
        }
        #endregion

        #region Calculate statistics

        /// <summary>
        /// Statistics for one row: the Gantt item handle, planned and released seconds, and a
        /// sorted list of merged productive normal-time intervals whose total length is the
        /// denominator of the load ratio.
        /// </summary>
        protected class ResourceRowItemData
        {
            public int ID;
            public decimal TotalProductiveNormalSeconds;
            public decimal TotalPlannedSeconds;
            public decimal TotalReleasedSeconds;
            public DateTime DateTimeFrom;
            public DateTime DateTimeTo;
            public List<KeyValuePair<DateTime, DateTime>> FromDateTimeToDateTimeList;
            public FromDateTimeToDateTimeListComparer FromDateTimeToDateTimeListComparerInstance = new FromDateTimeToDateTimeListComparer();
            public ResourceRowItemData(int id)
            {
                ID = id;
                TotalProductiveNormalSeconds = 0;
                TotalPlannedSeconds = 0;
                TotalReleasedSeconds = 0;
                FromDateTimeToDateTimeList = new List<KeyValuePair<DateTime, DateTime>>();
            }

            /// <summary>
            /// Orders intervals by start and then by end. UpdateWorkCenterStatistics depends on
            /// this order when it scans for the first interval at or after a point.
            /// </summary>
            public class FromDateTimeToDateTimeListComparer : IComparer<KeyValuePair<DateTime, DateTime>>
            {
                public int Compare(KeyValuePair<DateTime, DateTime> x, KeyValuePair<DateTime, DateTime> y)
                {
                    if (x.Key < y.Key) return -1;
                    else if (x.Key > y.Key) return 1;
                    else if (x.Value < y.Value) return -1;
                    else if (x.Value > y.Value) return 1;
                    else
                        return 0;
                }
            }
        }

        /// <summary>
        /// Row data for each type and code, created in AddResourceRows. The drawing and statistics
        /// methods index it directly, so every drawn allocation or segment has to belong to a
        /// listed resource.
        /// </summary>
        protected BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, BxDictionary<string, ResourceRowItemData>> myResourceRowItems;
        /// <summary>
        /// Row background for each resource type, applied to both columns of the row.
        /// </summary>
        protected Color ResourceColorWorkCenter
        {
            get { return Color.White; }
        }
        protected Color ResourceColorEmployee
        {
            get { return Color.Azure; }
        }
        protected Color ResourceColorTool
        {
            get { return Color.LemonChiffon; }
        }
        protected Color ResourceColorConstraint
        {
            get { return Color.Lavender; }
        }
        protected Color ResourceColorDefault
        {
            get { return Color.White; }
        }
        /// <summary>
        /// Adds one chart item per code, tinted by its type, and records its handle in
        /// myResourceRowItems. This must run before any bar is drawn, because bars are attached to
        /// rows by that handle.
        /// </summary>
        protected void AddResourceRows()
        {
            myResourceRowItems = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, BxDictionary<string, ResourceRowItemData>>();
            foreach (BxPPSDataSet.VVOperationResourceTypeEnum key in myResourceCodesByTypes.Keys)
            {
                foreach (string resourceCode in myResourceCodesByTypes[key])
                {
                    int gidx = myGantItems.AddItem(resourceCode);
                    Color newColor;
                    switch (key)
                    {
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center:
                            newColor = ResourceColorWorkCenter;
                            break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                            newColor = ResourceColorEmployee;
                            break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                            newColor = ResourceColorTool;
                            break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                            newColor = ResourceColorConstraint;
                            break;
                        default:
                            newColor = ResourceColorDefault;
                            break;
                    }
                    myGantItems.set_CellBackColor(gidx, 0, Convert.ToUInt32(BxCoreUtility.ColorToInt32(newColor)));
                    myGantItems.set_CellBackColor(gidx, 1, Convert.ToUInt32(BxCoreUtility.ColorToInt32(newColor)));
                    if (!myResourceRowItems.ContainsKey(key))
                        myResourceRowItems.Add(key, new BxDictionary<string, ResourceRowItemData>());
                    myResourceRowItems[key].Add(resourceCode, new ResourceRowItemData(gidx));

                    myGantItems.set_SelectableItem(gidx, true);
                }
            }
        }
        /// <summary>
        /// Runs after all bars are drawn. The productive total is summed from the merged interval
        /// list, so overlapping slots count only once, and ratio = round((released + planned) /
        /// productive * 100). Example: 28800 s productive with 14400 released and 7200 planned
        /// gives 75%. A zero productive total shows 0%.
        /// </summary>
        protected void UpdateStatisticColumns()
        {
            foreach (BxPPSDataSet.VVOperationResourceTypeEnum key in myResourceCodesByTypes.Keys)
            {
                foreach (string resourceCode in myResourceCodesByTypes[key])
                {
                    ResourceRowItemData itemData = myResourceRowItems[key][resourceCode];

                    //recalculate itemData.TotalProductiveNormalSeconds
                    double totalSeconds = 0;
                    foreach (KeyValuePair<DateTime, DateTime> pair in itemData.FromDateTimeToDateTimeList)
                    {
                        totalSeconds += pair.Value.Subtract(pair.Key).TotalSeconds;
                    }
                    itemData.TotalProductiveNormalSeconds = (decimal)totalSeconds;
                    
                    int ratio;
                    if (itemData.TotalProductiveNormalSeconds == 0)
                    {
                        ratio = 0;
                    }
                    else
                    {
                        ratio = (int)BxCoreUtility.Round(((itemData.TotalReleasedSeconds + itemData.TotalPlannedSeconds) / itemData.TotalProductiveNormalSeconds) * 100);
                    }
                    myGantItems.set_CellCaption(itemData.ID, 1, ratio + "%");
                }
            }
        }
        /// <summary>
        /// Caches the unlimited flag per work center code. An unknown code returns false and is not
        /// cached, so every later call for it queries again. Delete is called on the fetched row
        /// once its flag is stored.
        /// </summary>
        protected bool WorkCenterIsUnlimited(string resourceCode)
        {
            // === use memory cache to look for resource code, otherwise, look up the resource here.
            if (myWorkCenterCacheByUnlimited.ContainsKey(resourceCode))
                return myWorkCenterCacheByUnlimited[resourceCode];

            // get WorkCenter
            BxPPSDataSet.WorkCenterRow workCenterRow = App.BLLModulesManager.GetBLLModule().WorkCenterGetByCode(App.DBConnectionParams, resourceCode);

            if (workCenterRow == null)
                return false;

            myWorkCenterCacheByUnlimited.Add(workCenterRow.Code, workCenterRow.IsUnlimited);
            workCenterRow.Delete();
            workCenterRow = null;

            return myWorkCenterCacheByUnlimited[resourceCode];
        }

        /// <summary>
        /// Keeps the input order and returns only the codes whose work center is unlimited; the
        /// first lookup of each code goes to the database, later ones use the cache.
        /// </summary>
        protected List<string> GetUnlimitedWorkCentersFromList(List<string> workCenters)
        {
            List<string> foundUnlimitedWCs = new List<string>();

            foreach (string code in workCenters)
            {
                if (WorkCenterIsUnlimited(code))
                    foundUnlimitedWCs.Add(code);
            }
            return foundUnlimitedWCs;
        }
        #endregion

        /// <summary>
        /// After activation, if the form is marked inactive, marks it active and redraws on a new
        /// thread without waiting for it, unlike RefreshMainElement.
        /// </summary>
        public override void FormEvent_FormActivate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormActivate(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
            {
                if (!myIsFormActive)
                {
                    myIsFormActive = true;
                    Thread thr = new Thread(new ThreadStart(InitGant));
                    thr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        thr.Start();
                    }
                    catch (Exception ex)
                    {
                        if (thr.IsAlive) thr.Abort();
                        throw new Exception(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the duration to the planned total (Planned or Confirmed) or the released total
        /// (Released or Planned_And_Released); any other type adds nothing. Only productive,
        /// non-overtime spans go into the interval list. That list is kept sorted and free of
        /// overlaps by merging the new span with the intervals it touches.
        /// </summary>
        protected void UpdateWorkCenterStatistics(BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode, BxPPSDataSet.VVAllocationTypeEnum allocType, bool isProductive, bool isOvertime, decimal duration, DateTime dateTimeFrom, DateTime dateTimeTo)
        {
            ResourceRowItemData itemData = myResourceRowItems[resourceType][resourceCode];

            if (allocType == BxPPSDataSet.VVAllocationTypeEnum.Planned || allocType == BxPPSDataSet.VVAllocationTypeEnum.Confirmed)
                itemData.TotalPlannedSeconds += duration;
            else if (allocType == BxPPSDataSet.VVAllocationTypeEnum.Released || allocType == BxPPSDataSet.VVAllocationTypeEnum.Planned_And_Released)
                itemData.TotalReleasedSeconds += duration;

            if (isProductive && !isOvertime)
            {
                int foundIndexFrom = -1;
                bool foundIndexFromIsInsideOfTime = false;
                int foundIndexTo = -1;
                bool foundIndexToIsInsideOfTime = false;
                if (itemData.FromDateTimeToDateTimeList.Count > 0)
                {
                    DateTime from;
                    DateTime to;
                    #region Find WHERE the datetimefrom fits
                    // Finds the first interval that either starts after dateTimeFrom or contains
                    // it; -1 means the point lies after every interval. Example: with
                    // (8:00,10:00),(12:00,14:00), 9:00 gives index 0 inside and 11:00 gives index
                    // 1 outside.
                    for (int i = 0; i < itemData.FromDateTimeToDateTimeList.Count; i++)
                    {
                        from = itemData.FromDateTimeToDateTimeList[i].Key;
                        to = itemData.FromDateTimeToDateTimeList[i].Value;
                        if (dateTimeFrom < from)
                        {
                            foundIndexFrom = i;
                            break;
                        }
                        else if (dateTimeFrom >= from && dateTimeFrom <= to)
                        {
                            foundIndexFrom = i;
                            foundIndexFromIsInsideOfTime = true;
                            break;
                        }
                    }
                    #endregion

                    #region Find WHERE the datetimeTo fits
                    // Same search for dateTimeTo, run separately because the end can land in a
                    // later interval than the start.
                    for (int i = 0; i < itemData.FromDateTimeToDateTimeList.Count; i++)
                    {
                        from = itemData.FromDateTimeToDateTimeList[i].Key;
                        to = itemData.FromDateTimeToDateTimeList[i].Value;
                        if (dateTimeTo < from)
                        {
                            foundIndexTo = i;
                            break;
                        }
                        else if (dateTimeTo >= from && dateTimeTo <= to)
                        {
                            foundIndexTo = i;
                            foundIndexToIsInsideOfTime = true;
                            break;
                        }
                    }
                    #endregion

                    // Both ends after all intervals: the span is appended and the final Sort puts
                    // it in place. When only the end is past everything, later entries are removed
                    // and the found one is widened; e.g. (8:00,10:00),(12:00,14:00) with new
                    // (9:00,15:00) leaves (8:00,15:00).
                    if (foundIndexFrom == -1 && foundIndexTo == -1)
                    {
                        //Does not overlap with previous 

                        // So, add, no list changes.
                        itemData.FromDateTimeToDateTimeList.Add(
                            new KeyValuePair<DateTime, DateTime>(dateTimeFrom, dateTimeTo));
                    }
                    else if (foundIndexFrom == -1)
                    {// === IS supposed to be IMPOSSIBLE.

                        //New datetimeFrom is AFTER all the other records, however if 'foundIndexTo' is '-1' here, then,
                        //how is that possible?
                        App.MessageBox(@"Error in ResourceCapacityChart");
                    }
                    else if (foundIndexTo == -1)
                    {
                        #region Found IndexFrom, but not found Index to, Fix values accordingly.
                        //REMOVE everything AFTER foundIndexFrom
                        itemData.FromDateTimeToDateTimeList.RemoveRange(foundIndexFrom + 1, itemData.FromDateTimeToDateTimeList.Count - foundIndexFrom - 1);
                        //UPDATE dateTimeTo with current valeu at the found index. ( new datetime from remains the same)
                        itemData.FromDateTimeToDateTimeList[foundIndexFrom] = new KeyValuePair<DateTime, DateTime>(itemData.FromDateTimeToDateTimeList[foundIndexFrom].Key,
                                                                                                                    dateTimeTo);
                        //if newdatetimeFrom is not inside of an old record, UPDATE newdatetimeFrom with new value (a new datetimeto which is the greatest value)
                        if (!foundIndexFromIsInsideOfTime)
                            itemData.FromDateTimeToDateTimeList[foundIndexFrom] = new KeyValuePair<DateTime, DateTime>(dateTimeFrom,
                                                                                                                        itemData.FromDateTimeToDateTimeList[foundIndexFrom].Value);
                        #endregion
                    }
                    else
                    {
                        #region Found both indexes
                        // Same index: the span ends inside or before the single interval found.
                        // Example: (8:00,10:00) with new (7:00,9:00) becomes (7:00,10:00). New
                        // (10:30,11:00) against (8:00,10:00),(12:00,14:00) falls between them and
                        // is added on its own. A span inside one interval changes nothing.
                        if (foundIndexFrom == foundIndexTo)
                        {
                            if (!foundIndexFromIsInsideOfTime && foundIndexToIsInsideOfTime)
                            {
                                //Datetime From
                                // was not found inside of a record, so we UPDATE the datetimefrom of the found record.
                                itemData.FromDateTimeToDateTimeList[foundIndexFrom] =
                                    new KeyValuePair<DateTime, DateTime>(dateTimeFrom,
                                                                        itemData.FromDateTimeToDateTimeList[foundIndexFrom].Value);
                            }
                            else if (!foundIndexFromIsInsideOfTime && !foundIndexToIsInsideOfTime)
                            {
                                //Datetime From was not found INSIDE of a record AND
                                //Datetime To was not found INSIDE of a record, this triggers that it is between 2 records.
                                //insert new record, as it is by itself
                                itemData.FromDateTimeToDateTimeList.Add(
                                    new KeyValuePair<DateTime, DateTime>(dateTimeFrom, dateTimeTo));
                            }
                            else if (foundIndexFromIsInsideOfTime && !foundIndexToIsInsideOfTime)//This option should never be met here.
                            {
                                // === Is supposed to be IMPOSSIBLE.

                                //This means that if new Found index From is the same as found index To
                                //and
                                //this new found FromIsInsideOfTime is TRUE, then the new found index to HAS TO ALSO BE TRUE
                                App.MessageBox(@"Error in ResourceCapacityChart");
                            }
                        }
                        else
                        {
                            if (foundIndexFrom > foundIndexTo)
                            {
                                // === Is supposed to be IMPOSSIBLE.

                                //This is not possible, because the list is kept sorted
                                App.MessageBox(@"Error in ResourceCapacityChart");
                            }
                            else if (!foundIndexFromIsInsideOfTime)
                            {
                                // Example: (8:00,10:00),(12:00,14:00) with new (7:00,11:00) ends
                                // before index 1. Nothing is removed, and index 0 becomes
                                // (7:00,11:00).
                                if (!foundIndexToIsInsideOfTime)
                                {
                                    //Remove all records between index + 1 AND foundIndex - 1
                                    //Add the new record as it was not found inside any already found ones...
                                    itemData.FromDateTimeToDateTimeList.RemoveRange(foundIndexFrom + 1, foundIndexTo - foundIndexFrom - 1);
                                    itemData.FromDateTimeToDateTimeList[foundIndexFrom] = new KeyValuePair<DateTime, DateTime>(dateTimeFrom, dateTimeTo);
                                }
                                else
                                {
                                    //Remove all rows starting at the indexFrom until the indexTo - 1, this is because indexTo already contains the bottom range of the datetime.(values)
                                    //And we need to update the 'foundIndexFrom' record with a new datetimeTo.
                                    itemData.FromDateTimeToDateTimeList.RemoveRange(foundIndexFrom, foundIndexTo - foundIndexFrom);
                                    //update fromTime
                                    itemData.FromDateTimeToDateTimeList[foundIndexFrom] = new KeyValuePair<DateTime, DateTime>(dateTimeFrom,
                                                                                                                    itemData.FromDateTimeToDateTimeList[foundIndexFrom].Value);
                                }
                            }
                            else
                            {
                                if (!foundIndexToIsInsideOfTime)
                                {
                                    //The time was inside of an already found inside range
                                    //and
                                    //The time was not inside of an already found range.
                                    //Remove records between the foundFrom range      and the foundTo  range - 1
                                    itemData.FromDateTimeToDateTimeList.RemoveRange(foundIndexFrom + 1, foundIndexTo - foundIndexFrom - 1);
                                    //Update the foundFrom range`s DateTimeTo with the new DateTimeTo value.
                                    itemData.FromDateTimeToDateTimeList[foundIndexFrom] = new KeyValuePair<DateTime, DateTime>(itemData.FromDateTimeToDateTimeList[foundIndexFrom].Key,
                                                                                                                                dateTimeTo);
                                }
                                else
                                {//Both datetimeFrom and dateTimeTo were found inside already existing ones...

                                    //Remove all rows between foundIndexFrom and foundIndexTo
                                    itemData.FromDateTimeToDateTimeList[foundIndexFrom] = new KeyValuePair<DateTime, DateTime>(itemData.FromDateTimeToDateTimeList[foundIndexFrom].Key, itemData.FromDateTimeToDateTimeList[foundIndexTo].Value);
                                    // Example: (8:00,10:00),(12:00,14:00) with new (9:00,13:00).
                                    // Index 0 becomes (8:00,14:00) and one entry starting at index
                                    // 1 is removed.
                                    itemData.FromDateTimeToDateTimeList.RemoveRange(foundIndexFrom + 1, foundIndexTo - foundIndexFrom);
                                }


                            }
                        }
                        #endregion
                    }

                }
                else
                {
                    // First span recorded for this row.
                    itemData.FromDateTimeToDateTimeList.Add(
                        new KeyValuePair<DateTime, DateTime>(dateTimeFrom, dateTimeTo));
                }

                // Sorting after every change keeps the two scans above valid for the next call.
                itemData.FromDateTimeToDateTimeList.Sort(itemData.FromDateTimeToDateTimeListComparerInstance);
            }
        }

        /// <summary>
        /// Key for myAllocationDayCache built from the allocation's ResourceCodeTrans and DateFrom.
        /// </summary>
        protected string AllocationSKey(BxPPSDataSet.ResourceAllocationRow alloc)
        {
            return AllocationSKey(alloc.ResourceCodeTrans, alloc.DateFrom);
        }
        /// <summary>
        /// AddAllocationToDayCache and GetOverlappingAllocations both build their keys here, so
        /// stored keys and looked-up keys always have the same format.
        /// </summary>
        protected string AllocationSKey(string workCenter, DateTime date)
        {
            return workCenter + "###" + date.Day.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Draws the allocation bars first, then the segment bars. One counter, gidx, numbers all
        /// of them, so each bar key is unique in the chart and maps back through
        /// myItemPartToAllocation or myItemPartToSeg. Allocations fill the day cache used to split
        /// segments; when there are no allocations, no overlap check is made.
        /// </summary>
        protected void AddGanttRow(BxPPSDataSet.ResourceCapacitySegmentDataTable segTable, BxPPSDataSet.ResourceAllocationDataTable allocations)
        {
            // Starting at 1 leaves 0 free, and OnDiagramMouseDown treats 0 as no bar hit.
            int gidx = 1; // these IDs(index) should be unique within the rows!
            BxSBOValueFormaterService fserv = App.ServiceManager.OpenBxSBOValueFormater();
            bool doCheckOverlaps = false;
            if (allocations != null && allocations.Rows.Count > 0)
            {
                myAllocationDayCache = new BxDictionary<string, List<BxPPSDataSet.ResourceAllocationRow>>();
                doCheckOverlaps = true;
                int itemid;
                bool isOvertime;
                foreach (BxPPSDataSet.ResourceAllocationRow alloc in allocations)
                {
                    // Row handle for the allocation's resource; the allocation must belong to a
                    // listed resource.
                    itemid = myResourceRowItems[alloc.ResourceType][alloc.ResourceCodeTrans].ID;

                    // Allocations are always counted as productive normal time in the statistics
                    // below.
                    isOvertime = false;

                    UpdateWorkCenterStatistics(alloc.ResourceType, alloc.ResourceCodeTrans, alloc.AllocationType, true, isOvertime, alloc.Duration,
                        BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom), BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo));

                    myItemPartToAllocation.Add(gidx, alloc);

                    // A negative production order entry marks the allocation as recommended.
                    string bartype = GetBarType(alloc.AllocationType, true, true, isOvertime, alloc.ProductionOrderDocEntry < 0, alloc.ResourceType);

                    string tipDocString = GetTimeDiagramDocString(alloc.Code);

                    // Arguments are the row handle, bar identifier, start, end, bar key and an
                    // empty caption.
                    myGantItems.AddBar(
                        (object)itemid,
                        (object)bartype,
                        (object)BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom)/*DateFrom*/,
                        (object)BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo)/*DateTo*/,
                        (object)gidx,
                        (object)""
                        );

                    int prodOrderDoc = 0;
                    decimal prodOrderPlanned = 0;
                    string prodOrderItem = "-";
                    if (!IsEmpty(alloc.Code))
                    {
                        BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderRow = FindProductionOrder(alloc.Code);
                        if (prodOrderRow != null)
                        {
                            prodOrderDoc = prodOrderRow.DocumentNumberSBO;
                            prodOrderItem = prodOrderRow.ItemNoSBO;
                            prodOrderPlanned = prodOrderRow.PlannedQuantitySBO;
                        }
                    }

                    string tip = "";
                    // Without a matching production order, the tooltip shows only the allocation
                    // code and the time range.
                    if (prodOrderItem == "-")
                    {
                        tip = BxPPSLocalization.L.WCChartTip_AllocationFromToAllocJustAllocationAndDateTimeFormat(
                            alloc.Code,
                            fserv.DateTimeRangeToString(BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom),
                                                        BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo)));
                    }
                    else
                    {
                        tip = BxPPSLocalization.L.WCChartTip_AllocationFromToAllocFormat(
                            prodOrderDoc,
                            prodOrderItem,
                            fserv.DecimalToString(prodOrderPlanned),
                            alloc.Code,
                            fserv.DecimalToString(alloc.PlannedQuantity),
                            fserv.DateTimeRangeToString(BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom),
                                                        BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo)),
                            tipDocString);
                    }

                    // Unavailable allocations get an extra line at the end of the tooltip.
                    if (alloc.AllocationType == BxPPSDataSet.VVAllocationTypeEnum.Unavailable)
                        tip += BxPPSLocalization.L.Unavailable + "\r\n";

                    myGantItems.set_ItemBar((object)itemid, (object)gidx, EXGANTTLib.ItemBarPropertyEnum.exBarToolTip, (object)tip);

                    AddAllocationToDayCache(alloc);
                    ++gidx;
                }
            }
            // Pairs each row to draw with the formatter; split pieces take the place of the
            // segment they came from.
            var itemToSeg = new BxDictionary<BxPPSDataSet.ResourceCapacitySegmentRow, BxSBOValueFormaterService>();
            foreach (BxPPSDataSet.ResourceCapacitySegmentRow seg in segTable)
            {
                // this is for simulation purposes
                if ((seg.IsT_BXPAlTypNull() && !seg.IsFree && !IsEmpty(seg.ResourceAllocationCode))
                    || ((seg.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee
                        || seg.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Tool
                        || seg.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Constraint)
                    && seg.Amount != seg.MaxAmount))
                {
                    seg.AllocationTypeTrans = seg.IsUnlimited ? BxPPSDataSet.VVAllocationTypeEnum.Planned_And_Released : BxPPSDataSet.VVAllocationTypeEnum.Released;
                }

                // Runs after the step above and wins where both apply. GetBarType later turns
                // Blank back into Released if the segment is not fully free.
                if (seg.IsT_BXPAlTypNull() || (seg.IsFree && seg.Amount == seg.MaxAmount))
                    seg.AllocationTypeTrans = BxPPSDataSet.VVAllocationTypeEnum.Blank;

                // A segment overlapped by allocations is cut, so that only the parts no allocation
                // covers are drawn.
                if (doCheckOverlaps && HasOverlappingAllocations(seg))
                {
                    List<BxPPSDataSet.ResourceCapacitySegmentRow> splitSegs = SplitOnOverlappingAllocations(seg);
                    foreach (BxPPSDataSet.ResourceCapacitySegmentRow part in splitSegs)
                        itemToSeg.Add(part, fserv);
                }
                else
                    itemToSeg.Add(seg, fserv);
            }

            App.IncrementProgressBar();
            App.IncrementSBOProgressBar();
            // EndUpdate followed by BeginUpdate lets the control repaint between batches while the
            // outer BeginUpdate/EndUpdate pairing of InitializeGantt stays balanced.
            myGantt.EndUpdate();
            myGantt.BeginUpdate();

            foreach (var pair in itemToSeg)
            {
                // gidx carries on from the last allocation key.
                DrawResCapacitySegmentRow(ref gidx, pair.Value, pair.Key);
            }

            myGantt.EndUpdate();
            myGantt.BeginUpdate();

            App.IncrementProgressBar();
            App.IncrementSBOProgressBar();
        }

        /// <summary>
        /// Builds the order number and one-based line text from the simulation dataset only.
        /// Returns an empty string when the code is empty or not found there.
        /// </summary>
        protected string GetTimeDiagramDocString(string allocationCode)
        {
            string tipDocString = "";
            if (!IsEmpty(allocationCode))
            {
                int prodOrderDocNumber, prodOrderDocLineVisual;
                if (FindProductionOrderDocNumFromMemory(allocationCode, out prodOrderDocNumber, out prodOrderDocLineVisual))
                {
                    tipDocString = BxPPSLocalization.L.WCTimeDiagram_ProdOrderDocNumLineWithOperationPartFormat(prodOrderDocNumber, prodOrderDocLineVisual);
                }
            }
            return tipDocString;
        }

        /// <summary>
        /// Draws one segment bar under key gidx, records the key-to-segment and key-to-row maps,
        /// updates the row statistics and sets the tooltip. gidx is advanced through the ref
        /// parameter and is also returned.
        /// </summary>
        private int DrawResCapacitySegmentRow(ref int gidx, BxSBOValueFormaterService fserv, BxPPSDataSet.ResourceCapacitySegmentRow seg)
        {
            int itemid = myResourceRowItems[seg.ResourceType][seg.ResourceCodeTrans].ID;

            myItemPartToSeg.Add(gidx, seg);
            myGantItems.AddBar(
                    (object)itemid,
                    (object)GetBarType(seg),
                    (object)BxCoreUtility.JoinDateTimeComposite(seg.DateFrom, seg.TimeFrom)/*DateFrom*/,
                    (object)BxCoreUtility.JoinDateTimeComposite(seg.DateTo, seg.TimeTo)/*DateTo*/,
                    (object)gidx,
                    (object)""
                    );
            myGIDXtoItemBarID.Add(gidx, itemid);

            // Reads AllocationTypeTrans as GetBarType set it during the AddBar call above.
            UpdateWorkCenterStatistics(seg.ResourceType, seg.ResourceCodeTrans, seg.AllocationTypeTrans, seg.IsProductive, seg.IsOvertime, seg.Duration,
                        BxCoreUtility.JoinDateTimeComposite(seg.DateFrom, seg.TimeFrom), BxCoreUtility.JoinDateTimeComposite(seg.DateTo, seg.TimeTo));


            string tipDocString = "";
            int prodOrderDoc = 0;
            string prodOrderItem = "-";

            if (!IsEmpty(seg.ResourceAllocationCode))
            {
                tipDocString = GetTimeDiagramDocString(seg.ResourceAllocationCode);

                BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderRow = FindProductionOrder(seg.ResourceAllocationCode);
                if (prodOrderRow != null)
                {
                    prodOrderDoc = prodOrderRow.DocumentNumberSBO;
                    prodOrderItem = prodOrderRow.ItemNoSBO;
                }
            }

            string tip = "";
            // Unavailable segments get a tooltip with only the time range. Segments without an
            // order get the ratio and flags, and those with an order get the order number and item
            // code as well.
            if (seg.AllocationTypeTrans == BxPPSDataSet.VVAllocationTypeEnum.Unavailable)
            {
                tip = BxPPSLocalization.L.ProductiveRatioProducttiveUnlimitedOvertimeAllocUnavailableFormat(
                            fserv.DateTimeRangeToString(BxCoreUtility.JoinDateTimeComposite(seg.DateFrom, seg.TimeFrom),
                                                        BxCoreUtility.JoinDateTimeComposite(seg.DateTo, seg.TimeTo)));
            }
            else if (prodOrderItem == "-")
            {
                tip = BxPPSLocalization.L.ProductiveRatioProducttiveUnlimitedOvertimeAllocNoProdOrderAndNoProductCodeFormat(
                            fserv.DateTimeRangeToString(BxCoreUtility.JoinDateTimeComposite(seg.DateFrom, seg.TimeFrom),
                                                        BxCoreUtility.JoinDateTimeComposite(seg.DateTo, seg.TimeTo)),
                            fserv.DoubleToString(BxCoreUtility.DecimalToDouble(seg.ProductiveRatio)*100),
                            BxCoreUtility.BoolToString(seg.IsProductive),
                            BxCoreUtility.BoolToString(seg.IsUnlimited),
                            BxCoreUtility.BoolToString(seg.IsOvertime),
                            BxCoreUtility.BoolToString(seg.IsClosed));
            }
            else
            {
                tip = BxPPSLocalization.L.ProductiveRatioProducttiveUnlimitedOvertimeAllocFormat(
                            prodOrderDoc,
                            prodOrderItem,
                            fserv.DateTimeRangeToString(BxCoreUtility.JoinDateTimeComposite(seg.DateFrom, seg.TimeFrom),
                                                        BxCoreUtility.JoinDateTimeComposite(seg.DateTo, seg.TimeTo)),
                            fserv.DoubleToString(BxCoreUtility.DecimalToDouble(seg.ProductiveRatio) * 100),
                            BxCoreUtility.BoolToString(seg.IsProductive),
                            BxCoreUtility.BoolToString(seg.IsUnlimited),
                            BxCoreUtility.BoolToString(seg.IsOvertime),
                            BxCoreUtility.BoolToString(seg.IsClosed),
                            tipDocString);
            }

            if (seg.AllocationTypeTrans == BxPPSDataSet.VVAllocationTypeEnum.Unavailable)
                tip += BxPPSLocalization.L.Unavailable + "\r\n";

            // For shared-capacity types, the visible cell part of the bar is 10 - round(Amount *
            // 10 / MaxAmount); e.g. Amount 2 of MaxAmount 4 gives 10 - 5 = 5. MaxAmount must be
            // nonzero, since decimal division by zero throws.
            if (seg.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee
                || seg.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Tool
                || seg.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Constraint)
            {
                myGantItems.set_ItemBar((object)itemid, (object)gidx,
                    ItemBarPropertyEnum.exBarCellVisible, (object)(10 - (int)BxCoreUtility.Round(seg.Amount * 10 / seg.MaxAmount)));
                // The tooltip ends with the free and maximum amounts, formatted as plain
                // quantities.
                tip += BxPPSLocalization.L.FreeAmount + ": " + App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(seg.Amount, BxNumberType.PlainQty) + "\r\n";
                tip += BxPPSLocalization.L.MaxAmount + ": " + App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(seg.MaxAmount, BxNumberType.PlainQty);
            }
            myGantItems.set_ItemBar((object)itemid, (object)gidx,
                    EXGANTTLib.ItemBarPropertyEnum.exBarToolTip, (object)tip);
            gidx++;
            return gidx;
        }

        /// <summary>
        /// Has capacity segments created for the selected codes and dates, adds the rows, then
        /// queries the segments, the allocations linked to them, and the allocations on unlimited
        /// work centers. With a simulation dataset, its in-range segments and allocations are added
        /// wherever the database result has no matching row. It finally resets the bar maps and
        /// draws.
        /// </summary>
        protected void AddData()
        {
            // The creation service takes a list of type-code pairs, so the dictionary is copied
            // into one.
            List<KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>> resourceCodePairs = new List<KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>>();

            foreach (KeyValuePair<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> pair in myResourceCodesByTypes)
            {
                resourceCodePairs.Add(pair);
            }

            // Drawing is resumed around the long server call and suspended again afterwards; the
            // call is framed by two progress steps.
            myGantt.EndUpdate();
            App.IncrementProgressBar();
            App.IncrementSBOProgressBar();
            App.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentsCreate(
                                                        App.DBConnectionParams,
                                                        resourceCodePairs,
                                                        myDateFrom.Date, myDateTo.Date);
            App.IncrementProgressBar();
            App.IncrementSBOProgressBar();
            myGantt.BeginUpdate();

            AddResourceRows();
            // Stays empty unless some selected work center is unlimited.
            BxPPSDataSet.ResourceAllocationDataTable allocTable = BxPPSDataSet.Me.NewResourceAllocationDataTable();
            BxPPSDataSet.ResourceCapacitySegmentDataTable segTable = App.BLLModulesManager.GetBLLModule()
                .ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(App.DBConnectionParams,
                    myResourceCodesByTypes, myDateFrom, myDateTo, false);

            // Read by GetBarType and the click handler to spot work center allocations of type
            // Unavailable.
            myAllocationsOfSegments = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationsQueryForSegments_WorkCenterOrUnavailable(App.DBConnectionParams, segTable);

            List<string> unlimitedWCs = new List<string>();
            if (myResourceCodesByTypes.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center))
                unlimitedWCs = GetUnlimitedWorkCentersFromList(myResourceCodesByTypes[BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center]);
            if (unlimitedWCs.Count > 0)
                allocTable = App.BLLModulesManager.GetBLLModule()
                .ResourceAllocationQueryByDateAndResourceIdentifiers(App.DBConnectionParams,
                unlimitedWCs, myDateFrom, myDateTo);

            if (myDataSet != null)
            {
                // With a simulation dataset, the database segments are dropped. They are queried
                // again only if some selected code is missing from the dataset's resources, and
                // simulation segments then fill the gaps.
                segTable = BxPPSDataSet.Me.NewResourceCapacitySegmentDataTable();

                //Check if we even need to display simulation results
                bool compareResults = false;
                List<string> resourceCodes = new List<string>();
                // Employees are matched by their numeric ID converted to text.
                foreach (BxPPSDataSet.WorkCenterRow row in myDataSet.WorkCenter)
                    resourceCodes.Add(row.Code);
                foreach (BxPPSDataSet.EmployeesRow row in myDataSet.Employees)
                    resourceCodes.Add(row.EmployeeIDSBO.ToString());
                foreach (BxPPSDataSet.ToolRow row in myDataSet.Tool)
                    resourceCodes.Add(row.Code);
                foreach (BxPPSDataSet.ConstraintRow row in myDataSet.Constraint)
                    resourceCodes.Add(row.Code);
                foreach (BxPPSDataSet.VVOperationResourceTypeEnum enumtype in myResourceCodesByTypes.Keys)
                {
                    foreach (string code in myResourceCodesByTypes[enumtype])
                    {
                        if (!resourceCodes.Contains(code))
                        {
                            compareResults = true;
                            break;
                        }
                    }
                }
                if (compareResults)
                {
                    segTable = App.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(App.DBConnectionParams,
                        myResourceCodesByTypes, myDateFrom, myDateTo, false);
                }
                //plus to be sure, one extra null capacity segment for each resource available
                BxDictionary<string, bool> cachedCodesForExisting = new BxDictionary<string, bool>();
                // Codes already present. A simulation segment is imported only if it is in range,
                // belongs to a selected resource, and neither its code nor its resource, shift and
                // date-time range is found.
                foreach (BxPPSDataSet.ResourceCapacitySegmentRow seg in segTable)
                {
                    cachedCodesForExisting[seg.Code] = true;
                }

                foreach (BxPPSDataSet.ResourceCapacitySegmentRow pseg in myDataSet.ResourceCapacitySegment)
                    if (myResourceCodesByTypes.ContainsKey(pseg.ResourceType)
                        && myResourceCodesByTypes[pseg.ResourceType].Contains(pseg.ResourceCodeTrans)
                        && pseg.DateFrom >= myDateFrom && pseg.DateTo <= myDateTo
                        && (segTable.FindRow(pseg.ResourceCodeTrans, pseg.ShiftCode, pseg.DateFrom, pseg.DateTo, pseg.TimeFrom, pseg.TimeTo) == null))
                    {
                        if (!cachedCodesForExisting.ContainsKey(pseg.Code))
                            segTable.ImportRow(pseg);
                    }


                //plus stuff that have been already planned from dataset
                BxDictionary<string, bool> cachedCodes = new BxDictionary<string, bool>();
                // Codes already present. A simulation allocation is imported only if it is in
                // range, belongs to a selected resource, and its code is not in allocTable.
                foreach (BxPPSDataSet.ResourceAllocationRow allocs in allocTable)
                {
                    cachedCodes[allocs.Code] = true;
                }
                foreach (BxPPSDataSet.ResourceAllocationRow row in myDataSet.ResourceAllocation)
                    if (myResourceCodesByTypes.ContainsKey(row.ResourceType)
                        && myResourceCodesByTypes[row.ResourceType].Contains(row.ResourceCodeTrans)
                        && row.DateFrom >= myDateFrom && row.DateTo <= myDateTo
                        && (allocTable.FindRow(row.Code) == null))
                    {
                        if (!cachedCodes.ContainsKey(row.Code))
                        {
                            // An empty order entry or number becomes 0 before import; this changes
                            // the rows of the dataset copy.
                            if (BxCoreUtility.IsEmpty(row.ProductionOrderDocEntry))
                                row.ProductionOrderDocEntry = 0;
                            if (BxCoreUtility.IsEmpty(row.ProductionOrderDocNum))
                                row.ProductionOrderDocNum = 0;
                            allocTable.ImportRow(row);
                        }
                    }
            }
            // The maps are rebuilt for each draw, so keys from a previous refresh no longer
            // resolve.
            myItemPartToSeg = new BxDictionary<int, BxPPSDataSet.ResourceCapacitySegmentRow>();
            myItemPartToAllocation = new BxDictionary<int, BxPPSDataSet.ResourceAllocationRow>();
            myGIDXtoItemBarID = new BxDictionary<int, int>();
            // Statistics are written only after every bar has added to the totals.
            AddGanttRow(segTable, allocTable);
            UpdateStatisticColumns();
        }
        /// <summary>
        /// Column order matters: index 0 gets the resource code and index 1 the ratio that
        /// UpdateStatisticColumns writes.
        /// </summary>
        protected void SetupColumns()
        {
            myGantt.Columns.Add(COLID_WC);
            myGantt.Columns[COLID_WC].Caption = BxPPSLocalization.L.WorkCenter;

            myGantt.Columns.Add(COLID_RATIO);
            myGantt.Columns[COLID_RATIO].Caption = BxPPSLocalization.L.WorkCenterAllocationRatio;
        }
        /// <summary>
        /// Registers every BarDefinitions entry under its identifier. Released, recommended,
        /// planned and closed bars get a continuing start corner and a StartColor of 0. The free,
        /// break and unavailable identifiers listed below skip both steps through continue.
        /// </summary>
        protected void SetupBars()
        {
            myGantt.Chart.Bars.Clear();
            foreach (BarDef barDef in BarDefinitions)
            {
                Bar chartBar = myGantt.Chart.Bars.Add(barDef.Identifier);
                chartBar.Shape = barDef.Shape;
                chartBar.Color = barDef.Color;
                chartBar.Pattern = barDef.Pattern;
                switch (barDef.Identifier)
                {
                    case "BreakC":
                    case "BreakE":
                    case "BreakT":
                    case "BreakW":
                    case "UnavC":
                    case "UnavCOv":
                    case "UnavE":
                    case "UnavEOv":
                    case "UnavT":
                    case "UnavTOv":
                    case "UnavW":
                    case "UnavWOv":
                    case "ProdC":
                    case "ProdCOv":
                    case "ProdE":
                    case "ProdEOv":
                    case "ProdT":
                    case "ProdTOv":
                    case "ProdW":
                    case "ProdWOv":
                        continue;
                    default:
                        chartBar.StartShape = EXGANTTLib.ShapeCornerEnum.exShapeCornerContinue;
                        break;
                }
                chartBar.StartColor = 0;
            }
        }

        protected BxPPSDataSet.ResourceAllocationDataTable myAllocationsOfSegments;
        /// <summary>
        /// Bar key to the segment drawn under it, read by OnDiagramMouseDown.
        /// </summary>
        protected BxDictionary<int, BxPPSDataSet.ResourceCapacitySegmentRow> myItemPartToSeg;
        /// <summary>
        /// Bar key to the allocation drawn under it; the click handler also scans it for
        /// overlapping allocations on the same resource.
        /// </summary>
        protected BxDictionary<int, BxPPSDataSet.ResourceAllocationRow> myItemPartToAllocation;
        /// <summary>
        /// Bar key to the Gantt row handle the bar was drawn on.
        /// </summary>
        protected BxDictionary<int, int> myGIDXtoItemBarID;
        /// <summary>
        /// Rebuilds the chart from scratch inside BeginUpdate with the control hidden. The finally
        /// block ends the update and shows the control again even when loading fails. Columns and
        /// bars are set up before AddData, which runs only when at least one resource code is
        /// selected.
        /// </summary>
        protected void InitializeGantt()
        {
            string holidayCode = App.BLLModulesManager.GetMasterDataBLLModule()
                .CompanyGetHolidayCode(App.DBConnectionParams);

            BxPPSHolidays holidays = null;
            if (!IsEmpty(holidayCode))
                holidays = new BxPPSHolidays(App.BLLModulesManager,
                    App.DBConnectionParams, holidayCode);

            myGantt.BeginUpdate();

            myGanttActiveXItem.ActiveXItem.Visible = false;
            try
            {
                myGantt.Columns.Clear();
                myGantItems.RemoveAllItems();
                myGantt.ColumnAutoResize = false;
                myGantt.DefaultItemHeight = 25;
                SetupBars();
                SetupColumns();

                myGantt.ToolTipDelay = 1;
                myGantt.SortOnClick = EXGANTTLib.SortOnClickEnum.exNoSortOnClick;

                myGantt.HeaderAppearance = EXGANTTLib.AppearanceEnum.exAppearanceFlat3D;
                System.Drawing.Font font = BxUtility.GetSBOFont();
                // The chart font is two points smaller than the SBO font.
                font = new System.Drawing.Font(font.Name, font.Size - 2);
                myGantt.Font.Name = font.Name;
                myGantt.Font.Size = Convert.ToDecimal(font.Size);

                myGantt.DrawGridLines = EXGANTTLib.GridLinesEnum.exHLines;
                myGantt.Chart.DrawGridLines = EXGANTTLib.GridLinesEnum.exHLines;

                myGantt.Chart.ClearNonworkingDates();
                if (holidays != null)
                {
                    // Weekly non-working days form a bit mask from Sunday = 1 to Saturday = 64;
                    // e.g. Saturday and Sunday give 65. Company holiday dates are then added one
                    // by one.
                    int nonWorkingDays = 0;
                    if (holidays.IsWeekNonWorkingDay(DayOfWeek.Sunday))
                        nonWorkingDays |= 1;
                    if (holidays.IsWeekNonWorkingDay(DayOfWeek.Monday))
                        nonWorkingDays |= 2;
                    if (holidays.IsWeekNonWorkingDay(DayOfWeek.Tuesday))
                        nonWorkingDays |= 4;
                    if (holidays.IsWeekNonWorkingDay(DayOfWeek.Wednesday))
                        nonWorkingDays |= 8;
                    if (holidays.IsWeekNonWorkingDay(DayOfWeek.Thursday))
                        nonWorkingDays |= 16;
                    if (holidays.IsWeekNonWorkingDay(DayOfWeek.Friday))
                        nonWorkingDays |= 32;
                    if (holidays.IsWeekNonWorkingDay(DayOfWeek.Saturday))
                        nonWorkingDays |= 64;

                    myGantt.Chart.NonworkingDays = nonWorkingDays;

                    foreach (DateTime holiday in holidays.HolidayDateList)
                        myGantt.Chart.AddNonworkingDate(holiday.Date);
                }
                myGantt.Chart.NonworkingDaysColor = RGB(Color.LightGray);
                myGantt.Chart.ShowNonworkingDates = true;

                // Week units are labeled with a date format that leaves out the year.
                myGantt.Chart.set_Label(EXGANTTLib.UnitEnum.exWeek, App.ServiceManager.OpenBxSBOValueFormater().GetExontrolDateFormatWithoutYears());

                if (myResourceCodesByTypes != null && myResourceCodesByTypes.Count > 0)
                    AddData();

                // The left pane width takes the same 110 pixel constant.
                myGantt.Chart.set_PaneWidth(false, VisualizerHeightSubtractFromForm);
                // A configured unit width of zero or less keeps the control's default.
                if (App.ServiceManager.ConfigService.TimeDiagramUnitWidth > 0)
                {
                    myGantt.Chart.UnitWidth = App.ServiceManager.ConfigService.TimeDiagramUnitWidth;
                }
                myGantt.Chart.OverviewHeight = DEFAULT_DAYRANGE;
                myGantt.Chart.UnitScale = EXGANTTLib.UnitEnum.exDay;
                myGantt.Chart.AllowOverviewZoom = EXGANTTLib.OverviewZoomEnum.exAllowChangeTimePeriodAndUnitInterval;

                myGantt.Chart.OverviewVisible = EXGANTTLib.OverviewVisibleEnum.exAboveChart;
            }
            finally
            {
                myGantt.EndUpdate();
                myGanttActiveXItem.ActiveXItem.Visible = true;
            }
        }

        /// <summary>
        /// Resolves an allocation code to its production order in two cached steps. First the code
        /// maps to a document number, from the simulation dataset if possible and otherwise from
        /// the database; then the number maps to an order row. When no order is found, null is
        /// returned and nothing is cached for the code, so the next call looks again. An order with
        /// an empty document number is stored under 0.
        /// </summary>
        protected BxPPSDataObjectSet.ProductionOrdersObjectRow FindProductionOrder(string resAllocCode)
        {
            if (!myCachedProdOrderDocNums.ContainsKey(resAllocCode))
            {
                int prodOrderDocNumber, prodOrderDocLineVisual;
                if (!FindProductionOrderDocNumFromMemory(resAllocCode, out prodOrderDocNumber, out prodOrderDocLineVisual))
                {
                    prodOrderDocNumber = FindProductionOrderDocNumFromDB(resAllocCode);
                }

                if (!myCachedProdOrders.ContainsKey(prodOrderDocNumber))
                {
                    BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNum(App.DBConnectionParams, prodOrderDocNumber);
                    if (prodOrder == null)
                        return null;
                    if (IsEmpty(prodOrder.DocumentNumberSBO)) prodOrder.DocumentNumberSBO = 0;
                    myCachedProdOrders.Add(prodOrder.DocumentNumberSBO, prodOrder);
                }
                myCachedProdOrderDocNums.Add(resAllocCode, prodOrderDocNumber);
            }
            return myCachedProdOrders[myCachedProdOrderDocNums[resAllocCode]];
        }

        /// <summary>
        /// Database results of FindProductionOrderDocNumFromDB per allocation code; codes that are
        /// not found are not stored.
        /// </summary>
        BxDictionary<string, int> myProdOrderDocNumsByResAllocCodes = new BxDictionary<string, int>();
        private bool FindProductionOrderDocNumFromMemory(string resAllocCode, out int prodOrderDocNumber, out int prodOrderDocLineVisual)
        {
            prodOrderDocNumber = 0;
            prodOrderDocLineVisual = 0;
            if (myDataSet != null)
            {
                BxPPSDataSet.ResourceAllocationRow alloc = null;
                foreach (BxPPSDataSet.ResourceAllocationRow row in myDataSet.ResourceAllocation)
                    if (row.Code == resAllocCode)
                    {
                        alloc = row;
                        break;
                    }
                if (alloc != null)
                {
                    if (alloc.ProductionOrderDocNum != BxCoreUtility.NULL_Int)
                        prodOrderDocNumber = alloc.ProductionOrderDocNum;
                    if (!IsEmpty(prodOrderDocNumber))
                    {
                        if (!IsEmpty(alloc.ProductionOrderDocLineID))
                            prodOrderDocLineVisual = alloc.ProductionOrderDocLineID+1;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns 0 when no allocation has this code.
        /// </summary>
        private int FindProductionOrderDocNumFromDB(string resAllocCode)
        {
            int rep;
            if (myProdOrderDocNumsByResAllocCodes.TryGetValue(resAllocCode, out rep))
                return rep;
            BxPPSDataSet.ResourceAllocationRow resAlloc = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule()
                .ResourceAllocationGetByCode(App.DBConnectionParams, resAllocCode);
            if (resAlloc != null)
            {
                return myProdOrderDocNumsByResAllocCodes[resAllocCode] = resAlloc.ProductionOrderDocNum;
            }
            return 0;
        }

        /// <summary>
        /// Opens whatever the clicked bar refers to. For an allocation bar, every drawn allocation
        /// on the same resource (compared case-insensitively) that overlaps it in time adds its
        /// non-negative order number. One order opens directly; several open a chooser. For a
        /// segment bar, unavailability opens the unavailability form and a linked order may also be
        /// opened.
        /// </summary>
        private void OnDiagramMouseDown(short button, short shift, int x, int y)
        {
            int item = 0;
            object tmp = myGantt.Chart.get_BarFromPoint(x, y);
            // A non-integer result leaves item at 0, which means no bar.
            if (tmp is Int32)
                item = (int)tmp;
            if (item != 0)
            {
                int gotoProdOrder = 0;
                if (myItemPartToAllocation != null && myItemPartToAllocation.ContainsKey(item))
                {
                    List<int> listProdOrderPls = new List<int>();
                    BxPPSDataSet.ResourceAllocationRow clickedAlloc = myItemPartToAllocation[item];
                    foreach (KeyValuePair<int, BxPPSDataSet.ResourceAllocationRow> pair in myItemPartToAllocation)
                    {
                        // The clicked allocation matches itself, so its own order is always among
                        // the candidates.
                        if (String.Compare(pair.Value.ResourceCodeTrans, clickedAlloc.ResourceCodeTrans, true, CultureInfo.InvariantCulture) == 0
                            && BxCoreUtility.AreTimeSpansOverLapped(
                                pair.Value.DateFrom, pair.Value.TimeFrom, pair.Value.DateTo, pair.Value.TimeTo,
                                clickedAlloc.DateFrom, clickedAlloc.TimeFrom, clickedAlloc.DateTo, clickedAlloc.TimeTo))
                        {
                            if (!IsEmpty(pair.Value.ProductionOrderDocNum) && pair.Value.ProductionOrderDocNum >= 0)
                                listProdOrderPls.Add(pair.Value.ProductionOrderDocNum);
                        }
                    }
                    if (listProdOrderPls.Count > 0)
                    {
                        if (listProdOrderPls.Count == 1)
                            gotoProdOrder = listProdOrderPls[0];
                        else
                        {
                            BxPPSDataObjectSet.ProductionOrdersObjectList multiselectList = App.BLLModulesManager.GetProdOrderBLLModule()
                                .ProdOrdersQueryByDocNumbers(App.DBConnectionParams, listProdOrderPls);
                            // The chooser targets the hidden field, and the pick is handled in
                            // OnCFLElementsPicked.
                            App.ServiceManager.UIFactory.NewCFL_ProductionOrderForDocNum(this, UID_ProdOrderDocEntryToOpen, false, null, multiselectList, BxCoreUtility.NULL_Int);
                        }
                    }
                }
                bool jumpToUnavailabilityManagement = false;
                if (myItemPartToSeg != null && myItemPartToSeg.ContainsKey(item))
                {
                    BxPPSDataSet.ResourceCapacitySegmentRow seg = myItemPartToSeg[item];
                    switch (seg.ResourceType)
                    {
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Work_Center:
                            if (!IsEmpty(seg.ResourceAllocationCode) && myAllocationsOfSegments.FindByCode(seg.ResourceAllocationCode) != null
                                && myAllocationsOfSegments.FindByCode(seg.ResourceAllocationCode).AllocationType == BxPPSDataSet.VVAllocationTypeEnum.Unavailable)
                            {
                                jumpToUnavailabilityManagement = true;
                            }
                            if (!BxLib.BxUIComponentBase.IsEmpty(seg.ResourceAllocationCode))
                            {
                                int prodOrderDocNumber;
                                int prodOrderDocLineVisual;
                                // The database is asked only when the simulation dataset gives 0.
                                FindProductionOrderDocNumFromMemory(seg.ResourceAllocationCode, out prodOrderDocNumber, out prodOrderDocLineVisual);
                                if (prodOrderDocNumber == 0)
                                    prodOrderDocNumber = FindProductionOrderDocNumFromDB(seg.ResourceAllocationCode);
                                gotoProdOrder = prodOrderDocNumber;
                            }
                            break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                            if (seg.UnavailableNotTakenTrans > 0.0m)
                            {
                                jumpToUnavailabilityManagement = true;
                            }
                            // Only partly taken shared-capacity segments look up the orders that
                            // use that segment.
                            if (seg.Amount < seg.MaxAmount)
                            {
                                BxPPSDataObjectSet.ProductionOrdersObjectList prodOrders = App.BLLModulesManager.GetProdOrderBLLModule()
                                    .ProdOrdersQueryUsingSegment(App.DBConnectionParams, seg);
                                if (prodOrders.Count == 1)
                                    gotoProdOrder = ((BxPPSDataObjectSet.ProductionOrdersObjectRow)prodOrders[0]).DocumentNumberSBO;
                                else if (prodOrders.Count > 1)
                                {
                                    App.ServiceManager.UIFactory.NewCFL_ProductionOrderForDocNum(this, UID_ProdOrderDocEntryToOpen, false, null, prodOrders, BxCoreUtility.NULL_Int);
                                }
                            }
                            break;
                        default:
                            throw new Exception(
                                BxPPSLocalization.C.ExceptionUnhandledResourceType(seg.ResourceType.ToString()));
                    }
                }
                if (jumpToUnavailabilityManagement)
                {
                    App.ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement();
                }
                // The form is opened by the order's absolute entry, not by its document number.
                BxPPSDataObjectSet.ProductionOrdersObjectRow orderToOpen = gotoProdOrder > 0 ? App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNum(App.DBConnectionParams, gotoProdOrder) : null;
                if (orderToOpen != null)
                {
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null,
                    orderToOpen.AbsoluteEntrySBO.ToString());
                }
            }
        }

        /// <summary>
        /// UID of the hidden chooser target added in AddBelowBoxes.
        /// </summary>
        public const string UID_ProdOrderDocEntryToOpen = "BXPPRODE";
        protected BxLabeledItem myProdOrderDocEntryToOpen;

        /// <summary>
        /// For the order chooser, opens the first picked row by its AbsoluteEntrySBO column; every
        /// other context only goes to the base.
        /// </summary>
        public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
        {
            if (context.ItemUID == UID_ProdOrderDocEntryToOpen)
            {
                if (result.Rows.Count > 0)
                {
                    int docNum = (int)(result.Rows[0][BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn.ColumnName]);
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null,
                                               docNum.ToString());
                }
            }
            base.OnCFLElementsPicked(result, context);
        }
        /// <summary>
        /// Returns true unconditionally.
        /// </summary>
        public override bool ConfirmDataLoss()
        {
            return true;
        }

        /// <summary>
        /// Unlimited flag per work center code, filled by WorkCenterIsUnlimited and kept across
        /// refreshes.
        /// </summary>
        protected BxDictionary<string, bool> myWorkCenterCacheByUnlimited;
        /// <summary>
        /// Allocations grouped by AllocationSKey. It is rebuilt in AddGanttRow only when there are
        /// allocations, and it is read only in that same pass.
        /// </summary>
        protected BxDictionary<string, List<BxPPSDataSet.ResourceAllocationRow>> myAllocationDayCache;
        protected void AddAllocationToDayCache(BxPPSDataSet.ResourceAllocationRow alloc)
        {
            string skey = AllocationSKey(alloc);
            if (!myAllocationDayCache.ContainsKey(skey))
                myAllocationDayCache.Add(skey, new List<BxPPSDataSet.ResourceAllocationRow>());
            myAllocationDayCache[skey].Add(alloc);
        }
        /// <summary>
        /// Returns null when the cache is missing or has no entry for the key. Otherwise it returns
        /// the allocations under the key that strictly overlap the range; touching ends do not
        /// count, so 10:00-12:00 does not overlap a segment from 12:00 to 14:00.
        /// </summary>
        protected List<BxPPSDataSet.ResourceAllocationRow> GetOverlappingAllocations(
            string resourceCode, DateTime fromDateTime, DateTime toDateTime)
        {
            string skey = AllocationSKey(resourceCode, fromDateTime);
            if (myAllocationDayCache == null
                || !myAllocationDayCache.ContainsKey(skey))
                return null;

            List<BxPPSDataSet.ResourceAllocationRow> listLoops = new List<BxPPSDataSet.ResourceAllocationRow>();

            foreach (BxPPSDataSet.ResourceAllocationRow row in myAllocationDayCache[skey])
            {
                if (
                    BxCoreUtility.JoinDateTimeComposite(row.DateFrom, row.TimeFrom) < toDateTime
                    && BxCoreUtility.JoinDateTimeComposite(row.DateTo, row.TimeTo) > fromDateTime
                    )
                {
                    listLoops.Add(row);
                }
            }
            return listLoops;
        }
        /// <summary>
        /// True when at least one cached allocation strictly overlaps the segment's joined
        /// date-time range.
        /// </summary>
        protected bool HasOverlappingAllocations(BxPPSDataSet.ResourceCapacitySegmentRow seg)
        {
            List<BxPPSDataSet.ResourceAllocationRow> listLoops =
                GetOverlappingAllocations(seg.ResourceCodeTrans,
                BxCoreUtility.JoinDateTimeComposite(seg.DateFrom, seg.TimeFrom), BxCoreUtility.JoinDateTimeComposite(seg.DateTo, seg.TimeTo));
            if (listLoops == null || listLoops.Count == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Orders allocations by their start date-time for List.Sort.
        /// </summary>
        private int AllocationTimeCompare(BxPPSDataSet.ResourceAllocationRow x, BxPPSDataSet.ResourceAllocationRow y)
        {
            return BxCoreUtility.JoinDateTimeComposite(x.DateFrom, x.TimeFrom)
                .CompareTo(BxCoreUtility.JoinDateTimeComposite(y.DateFrom, y.TimeFrom));
        }
        /// <summary>
        /// Returns the parts of the segment that no allocation covers, as detached copies made with
        /// NewRow and not added to the table. Allocations are taken in start order. Each one's end
        /// is extended over later allocations that start before it and end after it, and the gap
        /// before it becomes a piece. Example: segment 8:00-16:00 with allocations 9:00-11:00 and
        /// 10:00-12:00 gives 8:00-9:00 and 12:00-16:00.
        /// </summary>
        protected List<BxPPSDataSet.ResourceCapacitySegmentRow> SplitOnOverlappingAllocations(
            BxPPSDataSet.ResourceCapacitySegmentRow baseSeg)
        {
            List<BxPPSDataSet.ResourceAllocationRow> listLoops =
                GetOverlappingAllocations(baseSeg.ResourceCodeTrans,
                BxCoreUtility.JoinDateTimeComposite(baseSeg.DateFrom, baseSeg.TimeFrom),
                BxCoreUtility.JoinDateTimeComposite(baseSeg.DateTo, baseSeg.TimeTo));
            // With no overlaps it returns null, which is why AddGanttRow calls this only after
            // HasOverlappingAllocations.
            if (listLoops == null || listLoops.Count == 0)
                return null;
            listLoops.Sort(AllocationTimeCompare);
            List<BxPPSDataSet.ResourceCapacitySegmentRow> ret =
                new List<BxPPSDataSet.ResourceCapacitySegmentRow>();
            DateTime from = BxCoreUtility.JoinDateTimeComposite(baseSeg.DateFrom, baseSeg.TimeFrom);
            DateTime to = BxCoreUtility.JoinDateTimeComposite(baseSeg.DateTo, baseSeg.TimeTo);
            DateTime localFrom, localTo;
            for (; from < to; from = localTo)
            {
                if (listLoops.Count > 0)
                {
                    BxPPSDataSet.ResourceAllocationRow al = listLoops[0];
                    listLoops.RemoveAt(0);
                    localFrom = BxCoreUtility.JoinDateTimeComposite(al.DateFrom, al.TimeFrom);
                    localTo = BxCoreUtility.JoinDateTimeComposite(al.DateTo, al.TimeTo);
                    for (int i = 0; i < listLoops.Count; ++i)
                    {
                        BxPPSDataSet.ResourceAllocationRow a = listLoops[i];
                        if (BxCoreUtility.JoinDateTimeComposite(a.DateFrom, a.TimeFrom) < localTo
                            && BxCoreUtility.JoinDateTimeComposite(a.DateTo, a.TimeTo) > localTo)
                            localTo = BxCoreUtility.JoinDateTimeComposite(a.DateTo, a.TimeTo);
                    }
                }
                else
                {
                    // No allocations are left, so the remaining time up to the segment end becomes
                    // the last piece.
                    localFrom = localTo = to;
                }
                // Clamping skips allocations that are already passed, such as one folded into an
                // earlier extended end.
                if (localFrom < from)
                    localFrom = from;
                if (localTo < from)
                    localTo = from;
                if (from < localFrom)
                {
                    BxPPSDataSet.ResourceCapacitySegmentRow seg = (BxPPSDataSet.ResourceCapacitySegmentRow)
                        baseSeg.Table.NewRow();
                    // The piece copies every value from the base segment; only its start and end
                    // are replaced.
                    BxCoreUtility.CloneRowTyped<BxPPSDataSet.ResourceCapacitySegmentRow>(baseSeg, seg);
                    seg.DateFrom = BxCoreUtility.SplitDateTimeIntoDatePart(from);
                    seg.TimeFrom = BxCoreUtility.SplitDateTimeIntoTimePart(from);
                    seg.DateTo = BxCoreUtility.SplitDateTimeIntoDatePart(localFrom);
                    seg.TimeTo = BxCoreUtility.SplitDateTimeIntoTimePart(localFrom);
                    ret.Add(seg);
                }
            }
            return ret;
        }
    }
}
