// Costing (MaCC) in the data set: the common views the result forms show a calculation through,
// whether it comes from a calculator (MaCCCalculated* tables, in memory) or from the database
// (CalcRes* tables, stored calculations), and the fields of the costing objects.
using System.Data;

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        /// <summary>A calculated product (one row per bill of materials or production order).</summary>
        public interface ICalcResHeaderDataTable
        {
            DataColumn ItemCodeColumn { get; }
            /// <summary>
            /// The interface keeps the Trans name itself, so every table implementing it,
            /// CalcResultsDataTable included, must expose a column member named exactly
            /// ItemNameTransColumn. ItemCodeColumn is handled differently: the calculator's table
            /// remaps it explicitly.
            /// </summary>
            DataColumn ItemNameTransColumn { get; }
            DataColumn QuantityProducedColumn { get; }
            DataColumn CalculationBaseQuantityColumn { get; }
            DataColumn PriceSchemaColumn { get; }
            DataColumn CostSchemaColumn { get; }
            /// <summary>
            /// A form working through this interface reads the same column set whether the rows
            /// came from an in-memory calculation or a stored one. Which concrete column answers
            /// each member is decided per table.
            /// </summary>
            DataColumn ErrorColumn { get; }
        }

        /// <summary>The price schema lines worked out for a calculated product.</summary>
        public interface ICalcResPriceSchemaDataTable
        {
            DataColumn LineNoColumn { get; }
            DataColumn LineIDColumn { get; }
            DataColumn DescriptionColumn { get; }
            DataColumn ResultColumn { get; }
            DataColumn ResultPerUnitColumn { get; }
            DataColumn LocalCurrencyColumn { get; }
            /// <summary>
            /// For MaCCCalculatedPriceSchemaLineDataTable this member resolves to
            /// PriceListTransColumn. The matching object row type declares no PriceList property of
            /// its own.
            /// </summary>
            DataColumn PriceListColumn { get; }
            DataColumn IntermediateCostColumn { get; }
            DataColumn OldPriceColumn { get; }
            DataColumn NewPriceColumn { get; }
            /// <summary>
            /// For the calculator's price schema table this resolves to CurrencyTransColumn, not to
            /// a column named CurrencyColumn.
            /// </summary>
            DataColumn CurrencyColumn { get; }
            DataColumn ErrorColumn { get; }
        }

        /// <summary>The structure of a calculated product: its header, materials and operations with their costs.</summary>
        public interface ICalcResStructureDataTable
        {
            DataColumn HierarchyColumn { get; }
            /// <summary>
            /// For MaCCCalculatedObjectLineDataTable this is remapped to IsHeaderTransColumn, just
            /// as ItemCodeColumn and ItemNameColumn below are remapped to their Trans columns.
            /// </summary>
            DataColumn IsHeaderColumn { get; }
            /// <summary>
            /// The column is exposed as a plain DataColumn, while MaCCCalculatedObjectLineObjectRow
            /// holds RowType as BxPPSDataSet.VVBOMRowTypeEnum, so readers through this interface
            /// get the stored column value rather than the enum.
            /// </summary>
            DataColumn RowTypeColumn { get; }
            DataColumn ItemCodeColumn { get; }
            DataColumn ItemNameColumn { get; }
            DataColumn CostSchemaColumn { get; }
            DataColumn WorkCenterCodeColumn { get; }
            DataColumn SetupTimeColumn { get; }
            DataColumn JobTimeColumn { get; }
            DataColumn TeardownTimeColumn { get; }
            DataColumn TimeUnitColumn { get; }
            DataColumn SetupCostColumn { get; }
            DataColumn JobCostColumn { get; }
            DataColumn TeardownCostColumn { get; }
            DataColumn CycleCountColumn { get; }
            DataColumn CycleCostColumn { get; }
            DataColumn QuantityProducedColumn { get; }
            DataColumn QuantityCostsColumn { get; }
            DataColumn OperationCostColumn { get; }
            DataColumn FixCostColumn { get; }
            DataColumn PurchasedQuantityColumn { get; }
            DataColumn PurchasingPriceColumn { get; }
            DataColumn PurchasingCostColumn { get; }
            DataColumn OutsourcedQuantityColumn { get; }
            DataColumn OutsourcingPriceColumn { get; }
            DataColumn OutsourcingCostColumn { get; }
            DataColumn InhouseQuantityColumn { get; }
            DataColumn InhousePriceColumn { get; }
            DataColumn InhouseCostColumn { get; }
            DataColumn ByProductQuantityColumn { get; }
            DataColumn ByProductPriceColumn { get; }
            DataColumn ByProductCostColumn { get; }
            DataColumn MaterialCostColumn { get; }
            DataColumn TotalCostColumn { get; }
            DataColumn ErrorColumn { get; }
        }

        /// <summary>The cost schema lines worked out for one structure line.</summary>
        public interface ICalcResStructureCostSchemaDataTable
        {
            DataColumn LineNoColumn { get; }
            DataColumn LineIDColumn { get; }
            DataColumn DescriptionColumn { get; }
            DataColumn ResultColumn { get; }
            /// <summary>
            /// The spelling differs from IntermediateCostColumn of the price schema interface. An
            /// implementing table must expose a member of exactly this name, and
            /// MaCCCalculatedCostSchemaLineObjectRow matches it with IntermadiateCost.
            /// </summary>
            DataColumn IntermadiateCostColumn { get; }
            DataColumn ErrorColumn { get; }
        }

        /// <summary>The costs by cost type of one structure line, with where their amounts came from.</summary>
        public interface ICalcResStructureCostTypeDataTable
        {
            /// <summary>
            /// The cost type object row declares each Amount and Cost pair below with the same
            /// names, so these members line up one for one with
            /// MaCCCalculatedCostTypeOfObjectLineObjectRow.
            /// </summary>
            DataColumn CostTypeColumn { get; }
            DataColumn CostNameColumn { get; }
            DataColumn PriceColumn { get; }
            DataColumn PriceUoMColumn { get; }
            DataColumn SetupAmountColumn { get; }
            DataColumn SetupCostColumn { get; }
            DataColumn JobAmountColumn { get; }
            DataColumn JobCostColumn { get; }
            DataColumn TeardownAmountColumn { get; }
            DataColumn TeardownCostColumn { get; }
            DataColumn CycleAmountColumn { get; }
            DataColumn CycleCostColumn { get; }
            DataColumn QuantityAmountColumn { get; }
            DataColumn QuantityCostColumn { get; }
            DataColumn FixAmountColumn { get; }
            DataColumn FixCostColumn { get; }
            /// <summary>
            /// ProfitCenter through ProductTreeOperation record where a cost type's amounts came
            /// from. MaCCCostAmountObjectRow carries the same six fields plus
            /// ProductionOrderOperation, which has no column in this interface.
            /// </summary>
            DataColumn ProfitCenterColumn { get; }
            DataColumn ResourceFeatureColumn { get; }
            DataColumn WorkCenterColumn { get; }
            DataColumn ManufacturingOperationColumn { get; }
            DataColumn ProductTreeColumn { get; }
            DataColumn ProductTreeOperationColumn { get; }
        }

        public partial class CalcResultsDataTable : ICalcResHeaderDataTable { }
        public partial class CalcResLinesDataTable : ICalcResPriceSchemaDataTable { }
        public partial class CalcResStructureDataTable : ICalcResStructureDataTable { }
        public partial class CalcResStructCostSchemaDataTable : ICalcResStructureCostSchemaDataTable { }
        public partial class CalcResStructCostTypeDataTable : ICalcResStructureCostTypeDataTable { }
        public partial class MaCCCalculatedCostSchemaLineDataTable : ICalcResStructureCostSchemaDataTable { }
        public partial class MaCCCalculatedCostTypeOfObjectLineDataTable : ICalcResStructureCostTypeDataTable { }

        // The calculator's own fields keep the names its objects use (ItemCodeTrans, IsHeaderTrans...).
        public partial class MaCCCalculatedObjectDataTable : ICalcResHeaderDataTable
        {
            /// <summary>
            /// This is an explicit interface implementation, so the name resolves to
            /// ItemCodeTransColumn only when the table is used as an ICalcResHeaderDataTable. The
            /// other members of the interface must be satisfied elsewhere in this partial class.
            /// </summary>
            DataColumn ICalcResHeaderDataTable.ItemCodeColumn { get { return ItemCodeTransColumn; } }
        }

        public partial class MaCCCalculatedPriceSchemaLineDataTable : ICalcResPriceSchemaDataTable
        {
            /// <summary>
            /// Because this is an explicit implementation, code holding the concrete table type
            /// does not see PriceListColumn at all. It sees only PriceListTransColumn.
            /// </summary>
            DataColumn ICalcResPriceSchemaDataTable.PriceListColumn { get { return PriceListTransColumn; } }
            /// <summary>
            /// Currency is mapped the same way as PriceList, since the calculator's table carries
            /// the value only in its Trans column.
            /// </summary>
            DataColumn ICalcResPriceSchemaDataTable.CurrencyColumn { get { return CurrencyTransColumn; } }
        }

        public partial class MaCCCalculatedObjectLineDataTable : ICalcResStructureDataTable
        {
            /// <summary>
            /// These three explicit mappings let structure views read the header flag, item code
            /// and item name from the calculator's table under the names the stored
            /// CalcResStructure table uses.
            /// </summary>
            DataColumn ICalcResStructureDataTable.IsHeaderColumn { get { return IsHeaderTransColumn; } }
            DataColumn ICalcResStructureDataTable.ItemCodeColumn { get { return ItemCodeTransColumn; } }
            DataColumn ICalcResStructureDataTable.ItemNameColumn { get { return ItemNameTransColumn; } }
        }
    }
}

namespace BxPPSDataSets.DataObjects
{
    using System.Collections.Generic;

    public partial class BxPPSDataObjectSet
    {
        public partial class MaCCCalculatedObjectObjectRow
        {
            /// <summary>
            /// Code and Name are declared on every object row class here alongside the business
            /// fields.
            /// </summary>
            public string Code { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Only the item name is declared here under its Trans name. The header interface's
            /// ItemCodeColumn maps to ItemCodeTransColumn on the table side.
            /// </summary>
            public string ItemNameTrans { get; set; }
            public decimal QuantityProduced { get; set; }
            public decimal CalculationBaseQuantity { get; set; }
            public string PriceSchema { get; set; }
            public string CostSchema { get; set; }
            public string Error { get; set; }
        }

        public partial class MaCCCalculatedPriceSchemaLineObjectRow
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public int LineNo { get; set; }
            public int LineID { get; set; }
            public string Description { get; set; }
            public decimal Result { get; set; }
            public decimal ResultPerUnit { get; set; }
            public string LocalCurrency { get; set; }
            /// <summary>
            /// IntermediateCost is a string here while Result and the prices are decimals.
            /// </summary>
            public string IntermediateCost { get; set; }
            public decimal OldPrice { get; set; }
            public decimal NewPrice { get; set; }
            public string Error { get; set; }
        }

        public partial class MaCCCalculatedObjectLineObjectRow
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Hierarchy { get; set; }
            /// <summary>
            /// Typed as the BOM row type enum rather than as the raw column value.
            /// </summary>
            public BxPPSDataSet.VVBOMRowTypeEnum RowType { get; set; }
            public string CostSchema { get; set; }
            public string WorkCenterCode { get; set; }
            public decimal SetupTime { get; set; }
            public decimal JobTime { get; set; }
            public decimal TeardownTime { get; set; }
            public string TimeUnit { get; set; }
            public decimal SetupCost { get; set; }
            public decimal JobCost { get; set; }
            public decimal TeardownCost { get; set; }
            public decimal CycleCount { get; set; }
            public decimal CycleCost { get; set; }
            public decimal QuantityProduced { get; set; }
            public decimal QuantityCosts { get; set; }
            public decimal OperationCost { get; set; }
            public decimal FixCost { get; set; }
            public decimal PurchasedQuantity { get; set; }
            public decimal PurchasingPrice { get; set; }
            public decimal PurchasingCost { get; set; }
            public decimal OutsourcedQuantity { get; set; }
            public decimal OutsourcingPrice { get; set; }
            public decimal OutsourcingCost { get; set; }
            public decimal InhouseQuantity { get; set; }
            public decimal InhousePrice { get; set; }
            public decimal InhouseCost { get; set; }
            public decimal ByProductQuantity { get; set; }
            public decimal ByProductPrice { get; set; }
            public decimal ByProductCost { get; set; }
            public decimal MaterialCost { get; set; }
            public decimal TotalCost { get; set; }
            public string Error { get; set; }
        }

        public partial class MaCCCalculatedCostSchemaLineObjectRow
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public int LineNo { get; set; }
            public int LineID { get; set; }
            public string Description { get; set; }
            public decimal Result { get; set; }
            /// <summary>
            /// The member name matches the ICalcResStructureCostSchemaDataTable column
            /// IntermadiateCostColumn letter for letter.
            /// </summary>
            public string IntermadiateCost { get; set; }
            public string Error { get; set; }
        }

        public partial class MaCCCalculatedCostTypeOfObjectLineObjectRow
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string CostType { get; set; }
            public string CostName { get; set; }
            public decimal Price { get; set; }
            public string PriceUoM { get; set; }
            public decimal SetupAmount { get; set; }
            public decimal SetupCost { get; set; }
            public decimal JobAmount { get; set; }
            public decimal JobCost { get; set; }
            public decimal TeardownAmount { get; set; }
            public decimal TeardownCost { get; set; }
            public decimal CycleAmount { get; set; }
            public decimal CycleCost { get; set; }
            public decimal QuantityAmount { get; set; }
            public decimal QuantityCost { get; set; }
            public decimal FixAmount { get; set; }
            public decimal FixCost { get; set; }
            public string ProfitCenter { get; set; }
            public string ResourceFeature { get; set; }
            public string WorkCenter { get; set; }
            public string ManufacturingOperation { get; set; }
            public string ProductTree { get; set; }
            public string ProductTreeOperation { get; set; }
        }

        public partial class MaCCCalculatedPriceObjectRow
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string ItemCodeTrans { get; set; }
            /// <summary>
            /// The price list is held as an int, whereas the price schema interface exposes it only
            /// as a DataColumn through PriceListTransColumn.
            /// </summary>
            public int PriceListTrans { get; set; }
            public decimal OldPriceTrans { get; set; }
            public decimal NewPriceTrans { get; set; }
            public decimal DifferenceTrans { get; set; }
            public string CurrencyTrans { get; set; }
            /// <summary>
            /// IsManualTrans and UpdateItTrans are flags on each calculated price row alongside the
            /// old price, new price and difference.
            /// </summary>
            public bool IsManualTrans { get; set; }
            public bool UpdateItTrans { get; set; }
        }

        public partial class MaCCCalculatedPriceObjectList
        {
            /// <summary>A calculated price is nothing but its transient fields, so they are always written.</summary>
            public new void SaveToDataTable(DataTable table)
            {
                // The method is declared with new, so it hides the base SaveToDataTable rather
                // than overriding it. It runs only when the call's static type is
                // MaCCCalculatedPriceObjectList; a call through a base-typed reference runs the
                // base version.
                SaveToDataTableWithAllProperties(table);
            }
        }

        public partial class MaCCCostAmountObjectRow
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string CostType { get; set; }
            public decimal SetupAmount { get; set; }
            public decimal JobAmount { get; set; }
            public decimal TeardownAmount { get; set; }
            public decimal CycleAmount { get; set; }
            public decimal QuantityAmount { get; set; }
            public decimal FixAmount { get; set; }
            public string ProfitCenter { get; set; }
            public string ResourceFeature { get; set; }
            public string WorkCenter { get; set; }
            public string ManufacturingOperation { get; set; }
            public string ProductTree { get; set; }
            public string ProductTreeOperation { get; set; }
            /// <summary>
            /// ProductionOrderOperation is the one origin field here with no counterpart in the
            /// cost type interface or in the calculated cost type object row.
            /// </summary>
            public string ProductionOrderOperation { get; set; }
        }

        public partial class MaCCCostTypeObjectList : BxPPSDataObjectList<MaCCCostTypeObjectRow, BxPPSDataSet.MaCCCostTypeRow>
        {
        }

        public partial class MaCCCostTypeObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCostTypeRow>
        {
            /// <summary>
            /// The cost type object row keeps Code, Name, Price and TimeUnit for the
            /// MaCCCostTypeRow it wraps.
            /// </summary>
            public string Code { get; set; }
            public string Name { get; set; }
            public decimal Price { get; set; }
            public string TimeUnit { get; set; }
        }

        // A schema and its lines travel together: the lines come with the row and go back to it.
        public partial class MaCCCostSchemaObjectRow
        {
            /// <summary>
            /// The initializer keeps Lines non-null for a row that has not been loaded. OnLoaded
            /// replaces the list rather than appending to it.
            /// </summary>
            public List<BxPPSDataSet.MaCCCostSchemaLineRow> Lines { get; set; } = new List<BxPPSDataSet.MaCCCostSchemaLineRow>();

            /// <summary>
            /// Rebuilds Lines from the data row's Lines table, skipping deleted rows. The list
            /// holds the same DataRow objects as that table, not copies, so editing a listed line
            /// changes the row in the loaded table.
            /// </summary>
            protected override void OnLoaded(DataRow row)
            {
                // The cast assumes the loaded row is a MaCCCostSchemaRow; any other DataRow throws
                // InvalidCastException here.
                BxPPSDataSet.MaCCCostSchemaLineDataTable lines = ((BxPPSDataSet.MaCCCostSchemaRow)row).Lines;
                // A fresh list on each load stops lines from an earlier load from staying in
                // Lines.
                Lines = new List<BxPPSDataSet.MaCCCostSchemaLineRow>();
                // A null Lines table leaves an empty list. Deleted rows are skipped because
                // reading their current values throws in ADO.NET.
                if (lines != null)
                    foreach (BxPPSDataSet.MaCCCostSchemaLineRow line in lines)
                        if (line.RowState != DataRowState.Deleted)
                            Lines.Add(line);
            }

            /// <summary>
            /// This is hidden with new, so the lines are written back only when the call is made
            /// through the MaCCCostSchemaObjectRow type. It writes the schema's own fields first
            /// and then replaces the row's Lines with a table built from this list.
            /// </summary>
            public new void SaveToDataRowWithAllProperties(BxPPSDataSet.MaCCCostSchemaRow row)
            {
                // The base call writes every property of the schema row itself. It does not write
                // the lines, which are handled by the steps that follow.
                base.SaveToDataRowWithAllProperties(row);
                // A new table is built on every save, so a line removed from Lines is absent from
                // the result. An empty list yields an empty table, not null.
                BxPPSDataSet.MaCCCostSchemaLineDataTable lines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
                // ImportRow copies each line's values and row state into the new table. The rows
                // in Lines stay attached to the table they came from.
                foreach (BxPPSDataSet.MaCCCostSchemaLineRow line in Lines)
                    lines.ImportRow(line);
                // The row now refers to the newly built table. Earlier references to its previous
                // Lines table do not see later changes.
                row.Lines = lines;
            }
        }

        public partial class MaCCPriceSchemaObjectRow
        {
            /// <summary>
            /// Same as the cost schema row: non-null until loaded, and replaced wholesale by
            /// OnLoaded.
            /// </summary>
            public List<BxPPSDataSet.MaCCPriceSchemaLineRow> Lines { get; set; } = new List<BxPPSDataSet.MaCCPriceSchemaLineRow>();

            /// <summary>
            /// Mirrors the cost schema load with price schema line rows. Non-deleted lines of the
            /// row's Lines table are referenced, not copied.
            /// </summary>
            protected override void OnLoaded(DataRow row)
            {
                // The cast requires a MaCCPriceSchemaRow; a null Lines table gives an empty list
                // after the next step.
                BxPPSDataSet.MaCCPriceSchemaLineDataTable lines = ((BxPPSDataSet.MaCCPriceSchemaRow)row).Lines;
                Lines = new List<BxPPSDataSet.MaCCPriceSchemaLineRow>();
                if (lines != null)
                    foreach (BxPPSDataSet.MaCCPriceSchemaLineRow line in lines)
                        if (line.RowState != DataRowState.Deleted)
                            Lines.Add(line);
            }

            /// <summary>
            /// Hidden with new like the cost schema version, so it takes effect only through a
            /// MaCCPriceSchemaObjectRow reference.
            /// </summary>
            public new void SaveToDataRowWithAllProperties(BxPPSDataSet.MaCCPriceSchemaRow row)
            {
                // The schema's own fields are written before its Lines table is replaced.
                base.SaveToDataRowWithAllProperties(row);
                // Fresh table each save: lines dropped from the list do not survive, and an empty
                // list gives an empty table.
                BxPPSDataSet.MaCCPriceSchemaLineDataTable lines = new BxPPSDataSet.MaCCPriceSchemaLineDataTable();
                foreach (BxPPSDataSet.MaCCPriceSchemaLineRow line in Lines)
                    lines.ImportRow(line);
                // The row's Lines property is pointed at the copied table. The loaded line rows
                // remain in their original table.
                row.Lines = lines;
            }
        }
    }
}
