// Company and add-on settings: the add-on's key/value settings, numbering series, decimal places,
// field definitions, company details and planning settings, user defaults, price lists and profit centers.
using System;
using System.Collections.Generic;
using System.Data;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The definition of a field of the company database as a grid column needs it.</summary>
        public class SAPFieldMetaData
        {
            public string Description { get; set; }
            public int EditSize { get; set; }
            public BxValidValues ValidValues { get; set; }
        }

        /// <summary>The add-on setting stored under the key (@BXPCONFIG), or "" when it was never set.</summary>
        public string GetBXConfigValue(BxDBConnectionParams dbParams, string key)
        {
            BxPPSDataSet.BXConfigDataTable table = new BxPPSDataSet.BXConfigDataTable();
            BxPPSDataSet.BXConfigRow row = First<BxPPSDataSet.BXConfigRow>(Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, key));
            return row == null || row.IsValueNull() ? "" : row.Value;
        }

        /// <summary>Stores the add-on setting under the key, adding it the first time.</summary>
        public void SetBXConfigValue(BxDBConnectionParams dbParams, string key, string value)
        {
            InTransaction(dbParams, tx =>
            {
                BxPPSDataSet.BXConfigDataTable table = new BxPPSDataSet.BXConfigDataTable();
                BxPPSDataSet.BXConfigRow row = First<BxPPSDataSet.BXConfigRow>(Fill(tx, table, Q(table.CodeColumn) + " = @0", null, key));
                if (row == null)
                {
                    row = table.NewBXConfigRow();
                    row.Code = key;
                    row.Name = key;
                    table.AddBXConfigRow(row);
                }
                row.Value = value;
                Save(tx, table);
            });
        }

        /// <summary>The company's decimal places for numbers of the kind (OADM: QtyDec for quantities, SumDec for amounts, else PriceDec).</summary>
        public int GetDecimalPlaces(BxDBConnectionParams dbParams, BxNumberType type)
        {
            string field = type == BxNumberType.Quantity ? "QtyDec" : type == BxNumberType.SumNumber ? "SumDec" : "PriceDec";
            return Convert.ToInt32(Scalar(dbParams, "SELECT \"" + field + "\" FROM \"OADM\"") ?? 0);
        }

        /// <summary>The number of the document numbering series with the name for the object type (NNM1), or the type's default series (-1 when none).</summary>
        public int GetDocumentNumberingSeriesByName(BxDBConnectionParams dbParams, string seriesName, SAPbobsCOM.BoObjectTypes objectType)
        {
            string objectCode = ((int)objectType).ToString();
            object series = BxCoreUtility.IsEmpty(seriesName) ? null
                : Scalar(dbParams, "SELECT \"Series\" FROM \"NNM1\" WHERE \"ObjectCode\" = @0 AND \"SeriesName\" = @1", objectCode, seriesName);
            if (series == null)
                series = Scalar(dbParams, "SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = @0", objectCode);
            return series == null ? -1 : Convert.ToInt32(series);
        }

        /// <summary>
        /// The unlocked numbering series of the object type by series number: name, next number,
        /// manual numbering, prefix, suffix and number length.
        /// </summary>
        public BxDictionary<int, Tuple<string, int, bool, string, string, int>> GetDocumentNumberingSeriesWithNextValueByTypeUnlocked(BxDBConnectionParams dbParams, SAPbobsCOM.BoObjectTypes objectType)
        {
            BxDictionary<int, Tuple<string, int, bool, string, string, int>> result = new BxDictionary<int, Tuple<string, int, bool, string, string, int>>();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                DataTable rows = tx.Query("SELECT \"Series\", \"SeriesName\", \"NextNumber\", \"IsManual\", \"BeginStr\", \"EndStr\", \"NumSize\" FROM \"NNM1\" WHERE \"ObjectCode\" = @o AND \"Locked\" <> 'Y' ORDER BY \"Series\"",
                    "@o", ((int)objectType).ToString());
                foreach (DataRow r in rows.Rows)
                    result[Convert.ToInt32(r["Series"])] = Tuple.Create(Convert.ToString(r["SeriesName"]), r.IsNull("NextNumber") ? 1 : Convert.ToInt32(r["NextNumber"]),
                        Convert.ToString(r["IsManual"]) == "Y", Convert.ToString(r["BeginStr"]), Convert.ToString(r["EndStr"]), r.IsNull("NumSize") ? 0 : Convert.ToInt32(r["NumSize"]));
                tx.Commit();
            }
            return result;
        }

        /// <summary>The description, edit size and valid values (UFD1) of the field of the table (CUFD); null when the field does not exist.</summary>
        public SAPFieldMetaData GetSAPFieldDefinition(BxDBConnectionParams dbParams, string tableName, string fieldName)
        {
            string alias = fieldName.StartsWith("U_", StringComparison.Ordinal) ? fieldName.Substring(2) : fieldName;
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                DataTable field = tx.Query("SELECT \"FieldID\", \"Descr\", \"EditSize\" FROM \"CUFD\" WHERE \"TableID\" = @t AND \"AliasID\" = @a", "@t", tableName, "@a", alias);
                if (field.Rows.Count == 0)
                    return null;
                SAPFieldMetaData md = new SAPFieldMetaData();
                md.Description = field.Rows[0].IsNull("Descr") ? null : (string)field.Rows[0]["Descr"];
                md.EditSize = field.Rows[0].IsNull("EditSize") ? 0 : Convert.ToInt32(field.Rows[0]["EditSize"]);
                DataTable values = tx.Query("SELECT \"FldValue\", \"Descr\" FROM \"UFD1\" WHERE \"TableID\" = @t AND \"FieldID\" = @f ORDER BY \"IndexID\"", "@t", tableName, "@f", field.Rows[0]["FieldID"]);
                if (values.Rows.Count > 0)
                {
                    md.ValidValues = new BxValidValues();
                    foreach (DataRow v in values.Rows)
                        md.ValidValues[Convert.ToString(v["FldValue"])] = Convert.ToString(v["Descr"]);
                }
                tx.Commit();
                return md;
            }
        }

        /// <summary>Adds to the row's table the company's details for reports: the company name and the logo file.</summary>
        public void CompanyDetailsGet(object app, string companyLogo, BxPPSDataSet.CompanyDetailsRow companyRow)
        {
            companyRow.Code = companyLogo;
            companyRow.Name = Convert.ToString(Scalar(DBConnectionParams, "SELECT \"CompnyName\" FROM \"OADM\""));
            ((BxPPSDataSet.CompanyDetailsDataTable)companyRow.Table).AddCompanyDetailsRow(companyRow);
        }

        /// <summary>
        /// The company's forecast consumption settings (OADM: ConsFrcst Y/N, ConsMethod B/F, DaysBack,
        /// DaysFwd); a setting the company database lacks is left at "no consumption".
        /// </summary>
        public BxPPSDataSet.CompanyInventoryPlanningSettingsRow CompanyGetInventoryPlanningSettings(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.CompanyInventoryPlanningSettingsDataTable table = new BxPPSDataSet.CompanyInventoryPlanningSettingsDataTable();
            BxPPSDataSet.CompanyInventoryPlanningSettingsRow row = table.NewCompanyInventoryPlanningSettingsRow();
            row.ConsumeForecastTrans = false;
            row.ConsumeMethodTrans = BxPPSDataSet.VVConsumeMethodEnum.BackwardsOtherForwards;
            row.DaysBackwardTrans = 0;
            row.DaysForwardTrans = 0;
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                DataTable oadm = tx.Query("SELECT * FROM \"OADM\"");
                if (oadm.Rows.Count > 0)
                {
                    DataRow r = oadm.Rows[0];
                    Func<string, object> field = name => oadm.Columns.Contains(name) && !r.IsNull(name) ? r[name] : null;
                    row.ConsumeForecastTrans = Convert.ToString(field("ConsFrcst")) == "Y";
                    if (Convert.ToString(field("ConsMethod")) == "F")
                        row.ConsumeMethodTrans = BxPPSDataSet.VVConsumeMethodEnum.ForwardsOtherBackwards;
                    row.DaysBackwardTrans = Convert.ToInt32(field("DaysBack") ?? 0);
                    row.DaysForwardTrans = Convert.ToInt32(field("DaysFwd") ?? 0);
                }
                tx.Commit();
            }
            table.AddCompanyInventoryPlanningSettingsRow(row);
            return row;
        }

        /// <summary>The warehouse of the user's defaults group (OUSR.DfltsGroup → OUDG.Warehouse), or "" when none.</summary>
        public string UserGetDefaultWarehouse(BxDBConnectionParams dbParams, int userSignature)
        {
            return Convert.ToString(Scalar(dbParams, "SELECT T1.\"Warehouse\" FROM \"OUSR\" T0 INNER JOIN \"OUDG\" T1 ON T1.\"Code\" = T0.\"DfltsGroup\" WHERE T0.\"USERID\" = @0", userSignature));
        }

        /// <summary>The number of the company's default price list: the lowest list number of OPLN (1 when there is none).</summary>
        public int PriceListGetDefault(BxDBConnectionParams dbParams)
        {
            object list = Scalar(dbParams, "SELECT MIN(\"ListNum\") FROM \"OPLN\"");
            return list == null ? 1 : Convert.ToInt32(list);
        }

        /// <summary>The profit centers (OPRC) with their codes and names for a choose-from list.</summary>
        public BxPPSDataSet.ProfitCenterDataTable ProfitCenterQueryAll(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProfitCenterDataTable table = new BxPPSDataSet.ProfitCenterDataTable();
            return Fill(dbParams, table, null, Q(table.PrcCodeSBOColumn));
        }
    }
}

namespace BxPPSBLLModules.QueryParamClasses
{
    /// <summary>The date a production order filter applies to (the values of ProductionOrdersRow.DateTypeEnum): the
    /// forms keep it as the number's text in their combos and parse it back.</summary>
    public static class DateType
    {
        public const int ReleaseDate = 0;
        public const int DueDate = 1;
        public const int BeginDate = 2;
        public const int OrderDate = 3;
        public const int StartDate = 4;
        /// <summary>No date filter.</summary>
        public const int ALLDATES = 5;
    }
}
