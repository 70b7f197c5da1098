/*
 * Turns production material planning results into report rows, one per part, using columns of the
 * shared FPComponentAndMaterialReport data table. FillGrid fetches item master rows for the
 * results and picks a part comparer from the day type. It then asks the results for parts grouped
 * one of three ways, chosen by display type, for the item group in myItemGroup, which subclasses
 * set. Each FillGridFor method flattens its nested grouping into one sorted dictionary whose key
 * is the part and whose value is its main product. It then sets the extra-column visibility,
 * appends that many rows and fills them in sorted order with the matching FillRowFor method.
 */
using System;
using System.Collections.Generic;
using BxPPSDataSets;
using BxLibCore;
using BxLib;
using SAPbouiCOM;
using ValmeTor.UISupport;
using FPComponentAndMaterialReportDataTable = BxPPSDataSets.BxPPSDataSet.FPComponentAndMaterialReportDataTable;
using ItemsRow = BxPPSDataSets.BxPPSDataSet.ItemsRow;

namespace ValmeTor.BxPPSForms
{
    public abstract class Grd_FPComponentAndMaterialProductionReportBase : BxPPSGridDA
    {
        #region Constants
        
        #endregion
        
        #region Variables

            protected Frm_FPComponentAndMaterialProductionReportBase myParentForm;

            /// <summary>
            /// Item group passed to every planning-results query; as an int field it starts at 0
            /// unless a subclass sets it, as Grd_FPMaterialNeedsReport does in PreInitialize.
            /// </summary>
            protected int myItemGroup;

            /// <summary>
            /// Public field pointing at the data set's shared report table; its columns define both
            /// the grid columns and the target of every SetValue call in the row fillers.
            /// </summary>
            public BxPPSDataSet.FPComponentAndMaterialReportDataTable FPCompAndMatProdReportDataTable = BxPPSDataSet.Me.FPComponentAndMaterialReport;

        #endregion

        #region Constructors

            public Grd_FPComponentAndMaterialProductionReportBase(ValmeTor app, string uid, Frm_FPComponentAndMaterialProductionReportBase parent)
                : base(app, parent, new BxLayoutConditions(2, true, 5, false), uid, 30, false, null) {
            }

        #endregion

        #region Methods

            #region Initialize

            /// <summary>
            /// Adds one grid column per table column in display order. Code and Name are hidden
            /// bookkeeping columns that the row fillers set to the row index, and both item-code
            /// columns get an Items link. The grid is disabled once all columns exist, so users
            /// cannot edit the cells.
            /// </summary>
            public override void InitializeComponent() {
                base.InitializeComponent();

                FPComponentAndMaterialReportDataTable table = this.FPCompAndMatProdReportDataTable;
                
                // Headers
                AddColumnForDataColumn(table.CodeColumn).Visible = false;
                AddColumnForDataColumn(table.NameColumn).Visible = false;
                AddColumnForDataColumn(table.AllocatedDayTransColumn);
                AddColumnForDataColumn(table.ItemCodeTransColumn, BoLinkedObject.lf_Items);
                AddColumnForDataColumn(table.ItemNameTransColumn);
                AddColumnForDataColumn(table.ItemSubGroupTransColumn);
                AddColumnForDataColumn(table.PlannedQuantityTransColumn);
                AddColumnForDataColumn(table.PlannedQuantityProdUoMTransColumn);
                AddColumnForDataColumn(table.CompletedQuantityTransColumn);
                AddColumnForDataColumn(table.ReleasedQuantityTransColumn);
                AddColumnForDataColumn(table.ProdOrderChangeQuantityTransColumn);
                AddColumnForDataColumn(table.ShiftTransColumn);
                AddColumnForDataColumn(table.MainProductItemCodeTransColumn, BoLinkedObject.lf_Items);
                AddColumnForDataColumn(table.MainProductItemNameTransColumn);
                AddColumnForDataColumn(table.PlanDayTransColumn);
                AddColumnForDataColumn(table.PlannedQuantityForMainProductTransColumn);
                AddColumnForDataColumn(table.MainProductRequiredQuantityProdUoMTransColumn);
                AddColumnForDataColumn(table.MainProductRequiredQuantityTransColumn);
                AddColumnForDataColumn(table.AssemblyWorkCenterCodeTransColumn);
                AddColumnForDataColumn(table.MainProductShiftTransColumn);
                AddColumnForDataColumn(table.ConsignationSizeTransColumn);

                Enabled = false;
            }

            #endregion

            #region Data filling

                /// <summary>
                /// Rebuilds the whole grid from scratch on every call: the grid is emptied first,
                /// so rows from an earlier display or day type never remain.
                /// </summary>
                public virtual void FillGrid(ProductionMaterialPlanningResults planningResults, string displayType, string dayType)
                {
                    try
                    {
                        // The form stays frozen while rows are rebuilt and is unfrozen in finally,
                        // so a failing query or row cannot leave it frozen; AutoResizeColumns sits
                        // after the finally and is skipped when an exception escapes.
                        ContainerForm.Freeze();
                        Empty();

                        // Get items
                        //
                        BxDictionary<string, ItemsRow> itemsByItemCodes = App.BLLModulesManager.GetBLLModule().GetItemsByItemCodesForPlanningResults(App.DBConnectionParams, planningResults);
                        // Allocated-day ordering is the default, and only the exact day type "PD"
                        // switches to plan-day ordering; for example "PD" sorts by plan day, while
                        // any other value, including null, sorts by allocated day.
                        IComparer<FPProducedPart> comp = new FPProducedPart.FPProducedPartComparerForAllocatedDay();
                        if (dayType == "PD") comp = new FPProducedPart.FPProducedPartComparerForPlanDay();

                        // A display type matching none of the cases leaves the grid empty, though
                        // its columns are still resized.
                        switch (displayType)
                        {
                            case "S":
                                // "S" groups parts by allocation date, then item code, for the
                                // item group; no day type is passed and no main product is
                                // attached.
                                BxDictionary<DateTime, BxDictionary<string, FPProducedItemPartsList>> prodPartsByAllocDateAndItemCode = planningResults.GetProdPartsByAllocDateAndItemCodeForItemGroup(this.myItemGroup);
                                FillGridForDisplayTypeSummary(prodPartsByAllocDateAndItemCode, itemsByItemCodes, comp);
                                break;

                            case "EW":
                                // "EW" asks for parts nested by main product, plan day, assembly
                                // work center and shift, filtered by day type and item group.
                                BxDictionary<FPProducedPart, BxDictionary<DateTime, BxDictionary<string, BxDictionary<string, FPProducedItemPartsList>>>> prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShift = planningResults.GetProdPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftForItemGroupAndDayType(dayType, this.myItemGroup);
                                FillGridForDisplayTypeExpandedByWorkCenter(prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShift, dayType, itemsByItemCodes, comp);
                                break;

                            case "ED":
                                // "ED" nests parts only by main product and plan day, with the
                                // same day-type and item-group filter.
                                BxDictionary<FPProducedPart, BxDictionary<DateTime, FPProducedItemPartsList>> prodPartsByMainProdItemAndPlanDay = planningResults.GetProdPartsByMainProdItemAndPlanDayForItemGroupAndDayType(dayType, this.myItemGroup);
                                FillGridForDisplayTypeExpandedByDay(prodPartsByMainProdItemAndPlanDay, dayType, itemsByItemCodes, comp);
                                break;
                        }
                    }
                    finally
                    {
                        ContainerForm.UnFreeze();
                    }

                    AutoResizeColumns();
                }


                /// <summary>
                /// Walks all four levels beneath each main product and pours every part list into
                /// one sorted dictionary, so the row order follows the comparer alone rather than
                /// the nesting of the input.
                /// </summary>
                protected virtual void FillGridForDisplayTypeExpandedByWorkCenter(
                    BxDictionary<FPProducedPart, BxDictionary<DateTime, BxDictionary<string, BxDictionary<string, FPProducedItemPartsList>>>> prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShift,
                    string dayType,
                    BxDictionary<string, ItemsRow> itemsByItemCodes,
                    IComparer<FPProducedPart> comp)
                {
                    // Get all the parts sorted by the comparer
                    BxSortedDictionary<FPProducedPart, FPProducedPart> resultPairsSorted = new BxSortedDictionary<FPProducedPart, FPProducedPart>(comp);

                    foreach (KeyValuePair<FPProducedPart, BxDictionary<DateTime, BxDictionary<string, BxDictionary<string, FPProducedItemPartsList>>>> prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair in prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShift)
                    {
                        // Get main prod
                        //
                        FPProducedPart mainProd = prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair.Key;

                        // Get part
                        //
                        foreach (KeyValuePair<DateTime, BxDictionary<string, BxDictionary<string, FPProducedItemPartsList>>> prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair2 in prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair.Value)
                        {
                            foreach (KeyValuePair<string, BxDictionary<string, FPProducedItemPartsList>> prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair3 in prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair2.Value)
                            {
                                foreach (KeyValuePair<string, FPProducedItemPartsList> prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair4 in prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair3.Value)
                                {
                                    // The pairs go into resultPairsSorted, whose order comes from
                                    // comp; below, each entry's Key is treated as the part and its
                                    // Value as the main product it was added with.
                                    FPProducedPart.AddResultPairsFromPartList(resultPairsSorted, mainProd, prodPartsByMainProdItemAndPlanDayAndAssemblyWorkCenterAndShiftAndItemPair4.Value);
                                }
                            }
                        }
                    }
                    
                    
                    // Fill parts to the grid
                    //
                    int i = 0;
                    // All eight main-product and plan-day columns are shown in this view,
                    // including the assembly work center.
                    HideOrShowExtraColumns(true);
                    // Rows are appended in one call sized to the final count, so i runs from 0 to
                    // Count − 1 as the sorted entries are enumerated.
                    AppendRows(resultPairsSorted.Count);

                    foreach (KeyValuePair<FPProducedPart, FPProducedPart> item in resultPairsSorted)
                    {
                        // Note the argument order: Value goes into the mainProd parameter and Key
                        // into part.
                        this.FillRowForDisplayTypeExpandedByWorkCenter(i, itemsByItemCodes, item.Value, item.Key);
                        i++;
                    }
                }


                /// <summary>
                /// Same flattening as the work-center view, but with only the plan-day level under
                /// each main product.
                /// </summary>
                protected virtual void FillGridForDisplayTypeExpandedByDay(
                    BxDictionary<FPProducedPart, BxDictionary<DateTime, FPProducedItemPartsList>> prodPartsByMainProdItemAndPlanDay,
                    string dayType,
                    BxDictionary<string, ItemsRow> itemsByItemCodes,
                    IComparer<FPProducedPart> comp)
                {
                    // Get all the parts sorted by the comparer
                    BxSortedDictionary<FPProducedPart, FPProducedPart> resultPairsSorted = new BxSortedDictionary<FPProducedPart, FPProducedPart>(comp);

                    foreach (KeyValuePair<FPProducedPart, BxDictionary<DateTime, FPProducedItemPartsList>> prodPartsByMainProdItemAndPlanDayAndItemPair in prodPartsByMainProdItemAndPlanDay)
                    {
                        // Get main prod
                        //
                        FPProducedPart mainProd = prodPartsByMainProdItemAndPlanDayAndItemPair.Key;

                        // Get part
                        //
                        foreach (KeyValuePair<DateTime, FPProducedItemPartsList> prodPartsByMainProdItemAndPlanDayAndItemPair2 in prodPartsByMainProdItemAndPlanDayAndItemPair.Value)
                        {
                            // Every plan day's part list is added with the same mainProd, so one
                            // main product can own rows from several days.
                            FPProducedPart.AddResultPairsFromPartList(resultPairsSorted, mainProd, prodPartsByMainProdItemAndPlanDayAndItemPair2.Value);
                        }
                    }
                    
                    
                    // Fill parts to the grid
                    //
                    int i = 0;
                    // Shows all extra columns, but FillRowForDisplayTypeExpandedByDay hides the
                    // assembly work center column again for each row, so in this view that column
                    // ends up hidden whenever at least one row is filled.
                    HideOrShowExtraColumns(true);
                    AppendRows(resultPairsSorted.Count);

                    foreach (KeyValuePair<FPProducedPart, FPProducedPart> item in resultPairsSorted)
                    {
                        this.FillRowForDisplayTypeExpandedByDay(i, itemsByItemCodes, item.Value, item.Key);
                        i++;
                    }
                }


                /// <summary>
                /// Summary rows have no main product: pairs are built with null and only each
                /// entry's key is used when filling.
                /// </summary>
                protected virtual void FillGridForDisplayTypeSummary(
                    BxDictionary<DateTime, BxDictionary<string, FPProducedItemPartsList>> prodPartsByAllocDateAndItemCode,
                    BxDictionary<string, ItemsRow> itemsByItemCodes,
                    IComparer<FPProducedPart> comp)
                {
                     // Get all the parts sorted by the comparer
                    BxSortedDictionary<FPProducedPart, FPProducedPart> resultPairsSorted = new BxSortedDictionary<FPProducedPart, FPProducedPart>(comp);

                    foreach (KeyValuePair<DateTime, BxDictionary<string, FPProducedItemPartsList>> prodPartsByAllocDateAndItemCodePair in prodPartsByAllocDateAndItemCode)
                    {
                        // Get part
                        //
                        foreach (KeyValuePair<string, FPProducedItemPartsList> prodPartsByAllocDateAndItemCodePair2 in prodPartsByAllocDateAndItemCodePair.Value)
                        {
                            // null is passed as the main product because summary rows carry none.
                            FPProducedPart.AddResultPairsFromPartList(resultPairsSorted, null, prodPartsByAllocDateAndItemCodePair2.Value);
                        }
                    }
                    
                    
                    // Fill parts to the grid
                    //
                    int i = 0;
                    // Hides the main-product columns, which summary rows never fill; this also
                    // undoes any showing left over from an earlier expanded view.
                    HideOrShowExtraColumns(false);
                    AppendRows(resultPairsSorted.Count);

                    foreach (KeyValuePair<FPProducedPart, FPProducedPart> item in resultPairsSorted)
                    {
                        this.FillRowForDisplayTypeSummary(i, itemsByItemCodes, item.Key);
                        i++;
                    }
                }


                /// <summary>
                /// Fills one row of the work-center view from the part and its main product; item
                /// names and divisors are looked up in itemsByItemCode by the part's code and by
                /// the main product's code.
                /// </summary>
                protected virtual void FillRowForDisplayTypeExpandedByWorkCenter(int i, BxDictionary<string, ItemsRow> itemsByItemCode, FPProducedPart mainProd, FPProducedPart part)
                {
                    FPComponentAndMaterialReportDataTable table = this.FPCompAndMatProdReportDataTable;
                    
                    // Fill Data
                    //
                    SetValueString(i, table.CodeColumn, i.ToString());
                    // Code and Name both get the row index, for example "0" for the first row;
                    // both columns are hidden in InitializeComponent.
                    SetValueString(i, table.NameColumn, i.ToString());
                    SetValueDate(i, table.AllocatedDayTransColumn, part.AllocatedDay);
                    SetValueString(i, table.ItemCodeTransColumn, part.ItemCode);
                    SetValueString(i, table.ItemNameTransColumn, itemsByItemCode[part.ItemCode].ItemNameSBO);
                    try {
                        // The flag is raised only around optional string columns and lowered in
                        // finally, so it cannot leak into the following setters even if this one
                        // throws.
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.ItemSubGroupTransColumn, itemsByItemCode[part.ItemCode].ItemSubGroup);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }

                    SetValueDecimal(i, table.PlannedQuantityTransColumn, part.Quantity);
                    // Production-unit quantities divide by ItemsPerProductionUnit, which falls
                    // back to 1 when zero or negative. For example, Quantity 120 with 12 per unit
                    // shows 10, and with 0 per unit it shows 120.
                    decimal tmpNum = itemsByItemCode[part.ItemCode].ItemsPerProductionUnit;
                    if (tmpNum <= decimal.Zero) tmpNum = decimal.One;
                    SetValueDecimal(i, table.PlannedQuantityProdUoMTransColumn, part.Quantity / tmpNum);

                    // Completed and released quantities use the same divisor as the part's planned
                    // quantity.
                    SetValueDecimal(i, table.CompletedQuantityTransColumn, part.ProductionOrderCompletedQuantity / tmpNum);
                    SetValueDecimal(i, table.ReleasedQuantityTransColumn, part.ProductionOrderPlannedQuantity / tmpNum);
                    // Change is planned minus released, in production units: for example, Quantity
                    // 120, ProductionOrderPlannedQuantity 96 and a divisor of 12 give 2; it is
                    // negative when ProductionOrderPlannedQuantity exceeds Quantity.
                    SetValueDecimal(i, table.ProdOrderChangeQuantityTransColumn, (part.Quantity - part.ProductionOrderPlannedQuantity) / tmpNum);

                    try {
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.ShiftTransColumn, part.Shift);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }

                    SetValueString(i, table.MainProductItemCodeTransColumn, mainProd.ItemCode);
                    SetValueString(i, table.MainProductItemNameTransColumn, itemsByItemCode[mainProd.ItemCode].ItemNameSBO);
                    SetValueDate(i, table.PlanDayTransColumn, part.PlanDay);
                    SetValueDecimal(i, table.PlannedQuantityForMainProductTransColumn, mainProd.Quantity);

                    // The main product gets its own divisor with the same fallback to 1. For
                    // example, Quantity 50 with 10 per unit shows 5 in the prod-UoM column, while
                    // the required-quantity column keeps 50.
                    tmpNum = itemsByItemCode[mainProd.ItemCode].ItemsPerProductionUnit;
                    if (tmpNum <= decimal.Zero) tmpNum = decimal.One;
                    SetValueDecimal(i, table.MainProductRequiredQuantityProdUoMTransColumn, mainProd.Quantity / tmpNum);
                    SetValueDecimal(i, table.MainProductRequiredQuantityTransColumn, mainProd.Quantity);
                    // The work center comes from the part, not from the main product.
                    SetValueString(i, table.AssemblyWorkCenterCodeTransColumn, part.AssemblyWorkCenter);

                    try {
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.MainProductShiftTransColumn, mainProd.Shift);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }

                    SetValueDecimal(i, table.ConsignationSizeTransColumn, part.ConsignationSize);
                }


                /// <summary>
                /// Writes the same values as the work-center row, except that the assembly work
                /// center is never written and its column is hidden.
                /// </summary>
                protected virtual void FillRowForDisplayTypeExpandedByDay(int i, BxDictionary<string, ItemsRow> itemsByItemCode, FPProducedPart mainProd, FPProducedPart part)
                {
                    FPComponentAndMaterialReportDataTable table = this.FPCompAndMatProdReportDataTable;
                    
                    // Fill Data
                    //
                    SetValueString(i, table.CodeColumn, i.ToString());
                    SetValueString(i, table.NameColumn, i.ToString());
                    SetValueDate(i, table.AllocatedDayTransColumn, part.AllocatedDay);
                    SetValueString(i, table.ItemCodeTransColumn, part.ItemCode);
                    SetValueString(i, table.ItemNameTransColumn, itemsByItemCode[part.ItemCode].ItemNameSBO);
                    try {
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.ItemSubGroupTransColumn, itemsByItemCode[part.ItemCode].ItemSubGroup);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }

                    SetValueDecimal(i, table.PlannedQuantityTransColumn, part.Quantity);
                    decimal tmpNum = itemsByItemCode[part.ItemCode].ItemsPerProductionUnit;
                    if (tmpNum <= decimal.Zero) tmpNum = decimal.One;
                    SetValueDecimal(i, table.PlannedQuantityProdUoMTransColumn, part.Quantity / tmpNum);

                    SetValueDecimal(i, table.CompletedQuantityTransColumn, part.ProductionOrderCompletedQuantity / tmpNum);
                    SetValueDecimal(i, table.ReleasedQuantityTransColumn, part.ProductionOrderPlannedQuantity / tmpNum);
                    SetValueDecimal(i, table.ProdOrderChangeQuantityTransColumn, (part.Quantity - part.ProductionOrderPlannedQuantity) / tmpNum);

                    try {
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.ShiftTransColumn, part.Shift);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }

                    SetValueString(i, table.MainProductItemCodeTransColumn, mainProd.ItemCode);
                    SetValueString(i, table.MainProductItemNameTransColumn, itemsByItemCode[mainProd.ItemCode].ItemNameSBO);
                    SetValueDate(i, table.PlanDayTransColumn, part.PlanDay);
                    SetValueDecimal(i, table.PlannedQuantityForMainProductTransColumn, mainProd.Quantity);

                    tmpNum = itemsByItemCode[mainProd.ItemCode].ItemsPerProductionUnit;
                    if (tmpNum <= decimal.Zero) tmpNum = decimal.One;
                    SetValueDecimal(i, table.MainProductRequiredQuantityProdUoMTransColumn, mainProd.Quantity / tmpNum);
                    SetValueDecimal(i, table.MainProductRequiredQuantityTransColumn, mainProd.Quantity);
                    // Runs once per row and overrides the earlier HideOrShowExtraColumns(true) for
                    // this one column.
                    Column(table.AssemblyWorkCenterCodeTransColumn).Visible = false;

                    try {
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.MainProductShiftTransColumn, mainProd.Shift);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }

                    SetValueDecimal(i, table.ConsignationSizeTransColumn, part.ConsignationSize);
                }


                /// <summary>
                /// Fills only the part columns; the main-product columns stay empty and are hidden
                /// by the caller.
                /// </summary>
                protected virtual void FillRowForDisplayTypeSummary(int i, BxDictionary<string, ItemsRow> itemsByItemCode, FPProducedPart part)
                {
                    FPComponentAndMaterialReportDataTable table = this.FPCompAndMatProdReportDataTable;
                    
                    // Fill Data
                    //
                    SetValueString(i, table.CodeColumn, i.ToString());
                    SetValueString(i, table.NameColumn, i.ToString());
                    SetValueDate(i, table.AllocatedDayTransColumn, part.AllocatedDay);
                    SetValueString(i, table.ItemCodeTransColumn, part.ItemCode);
                    SetValueString(i, table.ItemNameTransColumn, itemsByItemCode[part.ItemCode].ItemNameSBO);
                    try {
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.ItemSubGroupTransColumn, itemsByItemCode[part.ItemCode].ItemSubGroup);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }

                    SetValueDecimal(i, table.PlannedQuantityTransColumn, part.Quantity);
                    decimal tmpNum = itemsByItemCode[part.ItemCode].ItemsPerProductionUnit;
                    if (tmpNum <= decimal.Zero) tmpNum = decimal.One;
                    SetValueDecimal(i, table.PlannedQuantityProdUoMTransColumn, part.Quantity / tmpNum);

                    SetValueDecimal(i, table.CompletedQuantityTransColumn, part.ProductionOrderCompletedQuantity / tmpNum);
                    SetValueDecimal(i, table.ReleasedQuantityTransColumn, part.ProductionOrderPlannedQuantity / tmpNum);
                    SetValueDecimal(i, table.ProdOrderChangeQuantityTransColumn, (part.Quantity - part.ProductionOrderPlannedQuantity) / tmpNum);

                    try {
                        SetOnlyNonEmptyValuesWithSetValue = true;
                        SetValueString(i, table.ShiftTransColumn, part.Shift);
                    } finally { SetOnlyNonEmptyValuesWithSetValue = false; }
                    
                    SetValueDecimal(i, table.ConsignationSizeTransColumn, part.ConsignationSize);
                }

                /// <summary>
                /// Toggles the eight main-product and plan-day columns together; the part columns
                /// and the Code and Name columns are left as they are.
                /// </summary>
                protected virtual void HideOrShowExtraColumns(bool show)
                {
                    FPComponentAndMaterialReportDataTable table = this.FPCompAndMatProdReportDataTable;

                    // Set Visibility Data
                    //
                    Column(table.MainProductItemCodeTransColumn).Visible = show;
                    Column(table.MainProductItemNameTransColumn).Visible = show;
                    Column(table.PlanDayTransColumn).Visible = show;
                    Column(table.PlannedQuantityForMainProductTransColumn).Visible = show;
                    Column(table.MainProductRequiredQuantityProdUoMTransColumn).Visible = show;
                    Column(table.MainProductRequiredQuantityTransColumn).Visible = show;
                    Column(table.AssemblyWorkCenterCodeTransColumn).Visible = show;
                    Column(table.MainProductShiftTransColumn).Visible = show;
                }

            #endregion

        #endregion
    }
}
