// Costing (MaCC): a stored calculation (the result forms also import it as BxPPSDAL.MaCC). Made from a calculator, it writes the calculated objects
// (header, price schema lines, structure with its cost schema lines and cost types) into the
// calculation result tables; made from a calculation's code, it reads them back for display.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules.MaCC
{
    public class BxPPSCalculationSet
    {
        private readonly BxPPSDataSet.CalcResStructCostSchemaDataTable myCostSchemaLines = new BxPPSDataSet.CalcResStructCostSchemaDataTable();
        private readonly BxPPSDataSet.CalcResStructCostTypeDataTable myCostTypes = new BxPPSDataSet.CalcResStructCostTypeDataTable();

        public BxPPSDataSet.CalcResultsDataTable CalculationResults { get; } = new BxPPSDataSet.CalcResultsDataTable();
        public BxPPSDataSet.CalcResLinesDataTable CalculationResultLines { get; } = new BxPPSDataSet.CalcResLinesDataTable();
        public BxPPSDataSet.CalcResStructureDataTable CalculationResultStructures { get; } = new BxPPSDataSet.CalcResStructureDataTable();

        /// <summary>Reads the stored calculation with the code.</summary>
        public BxPPSCalculationSet(BxDBConnectionParams dbParams, string calculationID)
        {
            Module(dbParams).MaCCCalculationLoad(dbParams, calculationID, CalculationResults, CalculationResultLines, CalculationResultStructures, myCostSchemaLines, myCostTypes);
        }

        /// <summary>
        /// Stores the calculated objects of the calculator, with the names of their intermediate
        /// costs; the stored headers are then in <see cref="CalculationResults"/> with their codes.
        /// </summary>
        public BxPPSCalculationSet(BxDBConnectionParams dbParams, MaCCCalculator calculator, BxPPSDataObjectSet.MaCCCalculatedObjectObjectList calculatedObjects,
            BxValidValues intermediateCostVV, BxValidValues priceListVV)
        {
            // The two key lists run beside the header rows and the structure rows. Each entry is
            // the calculated code of the object or line whose row was added at the same position.
            // Both lists go to the save together with the tables.
            List<string> headerKeys = new List<string>(), structureKeys = new List<string>();
            // The time keeps only the hour and minute of the moment of storing. Every header in
            // this set gets the same value, while the date comes from the calculator.
            BxTime now = new BxTime(DateTime.Now.Hour, DateTime.Now.Minute);
            foreach (BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow calculated in calculatedObjects)
            {
                BxPPSDataSet.CalcResultsRow header = CalculationResults.NewCalcResultsRow();
                // The header's own Code and Name start as the temporary code. Child rows refer to
                // their header through the calculated object's code instead, and that same code
                // goes into headerKeys.
                header.Code = header.Name = BxPPSBLLModule.TEMP_CODE;
                header.Date = calculator.CalculationDate;
                header.Time = now;
                header.CalculationType = calculator.CalculationType;
                header.ItemCode = calculated.ItemCodeTrans;
                header.ItemNameTrans = calculated.ItemNameTrans ?? "";
                int docNum;
                // A production order text that isn't a whole number, including null or empty,
                // stores 0. For example, "1234" stores 1234 and "PO-7" stores 0.
                header.ProductionOrderDocNum = int.TryParse(calculated.ProductionOrderTrans, out docNum) ? docNum : 0;
                header.QuantityProduced = calculated.QuantityProduced;
                header.CalculationBaseQuantity = calculated.CalculationBaseQuantity;
                header.PriceSchema = calculated.PriceSchema ?? "";
                header.CostSchema = calculated.CostSchema ?? "";
                header.Error = calculated.Error ?? "";
                CalculationResults.AddCalcResultsRow(header);
                headerKeys.Add(calculated.Code);

                // Price schema lines hang directly off the header. CalcResult carries the
                // calculated object's code, the same value just added to headerKeys.
                foreach (BxPPSDataObjectSet.MaCCCalculatedPriceSchemaLineObjectRow line in calculated.PriceSchemaLines)
                {
                    BxPPSDataSet.CalcResLinesRow row = CalculationResultLines.NewCalcResLinesRow();
                    row.Code = row.Name = BxPPSBLLModule.TEMP_CODE;
                    row.CalcResult = calculated.Code;
                    row.LineNo = line.LineNo;
                    row.LineID = line.LineID;
                    row.Description = line.Description ?? "";
                    row.Result = line.Result;
                    row.ResultPerUnit = line.ResultPerUnit;
                    row.LocalCurrency = line.LocalCurrency ?? "";
                    row.PriceList = line.PriceListTrans;
                    // The stored intermediate cost is the description looked up in the valid
                    // values, not the raw code.
                    row.IntermediateCost = Describe(intermediateCostVV, line.IntermediateCost);
                    row.OldPrice = line.OldPrice;
                    row.NewPrice = line.NewPrice;
                    row.Currency = line.CurrencyTrans ?? "";
                    row.Error = line.Error ?? "";
                    CalculationResultLines.AddCalcResLinesRow(row);
                }

                foreach (BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line in calculated.Lines)
                {
                    // Each structure row is first filled by copying every column whose name also
                    // exists in a throwaway calculated-line table. That table receives all the
                    // line's properties through SaveToDataRowWithAllProperties. Columns the source
                    // lacks keep the new row's defaults.
                    BxPPSDataSet.CalcResStructureDataTable t = CalculationResultStructures;
                    BxPPSDataSet.CalcResStructureRow row = t.NewCalcResStructureRow();
                    BxPPSDataSet.MaCCCalculatedObjectLineDataTable source = new BxPPSDataSet.MaCCCalculatedObjectLineDataTable();
                    BxPPSDataSet.MaCCCalculatedObjectLineRow sourceRow = source.NewMaCCCalculatedObjectLineRow();
                    line.SaveToDataRowWithAllProperties(sourceRow);
                    foreach (DataColumn column in t.Columns)
                        if (source.Columns.Contains(column.ColumnName))
                            row[column] = sourceRow[column.ColumnName];
                    // These assignments come after the column copy, so they override whatever the
                    // copy put into Code, Name, CalcResult, IsHeader, ItemCode and ItemName.
                    row.Code = row.Name = BxPPSBLLModule.TEMP_CODE;
                    row.CalcResult = calculated.Code;
                    row.IsHeader = line.IsHeaderTrans;
                    row.ItemCode = line.ItemCodeTrans ?? "";
                    row.ItemName = line.ItemNameTrans ?? "";
                    t.AddCalcResStructureRow(row);
                    structureKeys.Add(line.Code);

                    // Cost schema lines belong to a structure line. StructureLine holds the line's
                    // calculated code, and that is the value GetCostSchemaFor later matches
                    // against.
                    foreach (BxPPSDataObjectSet.MaCCCalculatedCostSchemaLineObjectRow costLine in line.CostSchemaLines)
                    {
                        BxPPSDataSet.CalcResStructCostSchemaRow c = myCostSchemaLines.NewCalcResStructCostSchemaRow();
                        c.Code = c.Name = BxPPSBLLModule.TEMP_CODE;
                        c.StructureLine = line.Code;
                        c.LineNo = costLine.LineNo;
                        c.LineID = costLine.LineID;
                        c.Description = costLine.Description ?? "";
                        c.Result = costLine.Result;
                        c.IntermadiateCost = Describe(intermediateCostVV, costLine.IntermadiateCost);
                        c.Error = costLine.Error ?? "";
                        myCostSchemaLines.AddCalcResStructCostSchemaRow(c);
                    }
                    // Cost types are copied the same way as structure rows, but the loop walks the
                    // source columns. It copies those that also exist in myCostTypes, then sets
                    // the temporary code and the owning structure line.
                    foreach (BxPPSDataObjectSet.MaCCCalculatedCostTypeOfObjectLineObjectRow costType in line.CostTypes)
                    {
                        BxPPSDataSet.MaCCCalculatedCostTypeOfObjectLineDataTable typeSource = new BxPPSDataSet.MaCCCalculatedCostTypeOfObjectLineDataTable();
                        BxPPSDataSet.MaCCCalculatedCostTypeOfObjectLineRow typeRow = typeSource.NewMaCCCalculatedCostTypeOfObjectLineRow();
                        costType.SaveToDataRowWithAllProperties(typeRow);
                        BxPPSDataSet.CalcResStructCostTypeRow c = myCostTypes.NewCalcResStructCostTypeRow();
                        foreach (DataColumn column in typeSource.Columns)
                            if (myCostTypes.Columns.Contains(column.ColumnName))
                                c[column.ColumnName] = typeRow[column];
                        c.Code = c.Name = BxPPSBLLModule.TEMP_CODE;
                        c.StructureLine = line.Code;
                        myCostTypes.AddCalcResStructCostTypeRow(c);
                    }
                }
            }
            // Nothing is written until every calculated object has been turned into rows. The save
            // receives all five tables at once, along with the header and structure key lists.
            Module(dbParams).MaCCCalculationSave(dbParams, CalculationResults, headerKeys, CalculationResultLines, CalculationResultStructures, structureKeys, myCostSchemaLines, myCostTypes);
        }

        /// <summary>The cost schema lines stored for the structure line with the code.</summary>
        public BxPPSDataSet.CalcResStructCostSchemaDataTable GetCostSchemaFor(string structureCode)
        {
            return Part(myCostSchemaLines, structureCode);
        }

        /// <summary>The cost types stored for the structure line with the code.</summary>
        public BxPPSDataSet.CalcResStructCostTypeDataTable GetCostTypeFor(string structureCode)
        {
            return Part(myCostTypes, structureCode);
        }

        /// <summary>
        /// Part returns a new table of the same type holding copies of the rows whose StructureLine
        /// equals the code. It returns an empty table with the same columns when no row matches.
        /// </summary>
        private static T Part<T>(T table, string structureCode) where T : DataTable
        {
            // Clone copies only the columns, so the result starts empty. ImportRow then adds
            // copies, leaving the source table untouched.
            T part = (T)table.Clone();
            foreach (DataRow row in table.Rows)
                if (Equals(row["StructureLine"], structureCode))
                    part.ImportRow(row);
            return part;
        }

        /// <summary>
        /// Describe turns a code into its description. A null or empty code gives an empty string.
        /// A code with a non-empty entry in the valid values gives that entry, e.g. "A1" mapped to
        /// "Labour" gives "Labour". Any other code, or a null values set, gives the code itself.
        /// </summary>
        private static string Describe(BxValidValues values, string code)
        {
            string description;
            if (string.IsNullOrEmpty(code))
                return "";
            return values != null && values.TryGetValue(code, out description) && !string.IsNullOrEmpty(description) ? description : code;
        }

        /// <summary>
        /// The BLL module is resolved from the connection parameters on every call. Load and save
        /// both reach the database through it.
        /// </summary>
        private static BxPPSBLLModule Module(BxDBConnectionParams dbParams)
        {
            return BxPPS_BLL.BxPPS_BLLModulesManager.Get(dbParams).GetBLLModule();
        }
    }
}
