// The company's user queries (OUQR, categories OQCN) that the add-on installs and runs, and the
// categories of user fields on the client's forms (OUFC: category per form, UFC1: its fields).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The category of the add-on's user queries.</summary>
        public const string USERQUERY_CATEGORY = "BXPPS";

        /// <summary>
        /// The add-on's hook queries, by name, that do nothing until the user changes them (reinstalling puts
        /// back their text); a query BXPPS-GenerateCustomCode is the user's own, when wanted.
        /// </summary>
        private static readonly string[][] theUserQueries =
        {
            new[] { "BXPPS_Recipe_BeforeAddOrUpdate", "SELECT '' AS \"Error\"" },
            new[] { "BXPPS_Recipe_AfterAddOrUpdate", "SELECT 1 AS \"Done\"" },
        };

        /// <summary>Adds the add-on's query category and its user queries: missing ones are added, changed ones get their text back.</summary>
        public void InstallUserQueries(BxDBConnectionParams dbParams)
        {
            InTransaction(dbParams, tx =>
            {
                object category = Scalar(tx, "SELECT \"CategoryId\" FROM \"OQCN\" WHERE \"CatName\" = @0", USERQUERY_CATEGORY);
                if (category == null)
                {
                    category = Convert.ToInt32(Scalar(tx, "SELECT COALESCE(MAX(\"CategoryId\"), 0) + 1 FROM \"OQCN\""));
                    Execute(tx, "INSERT INTO \"OQCN\" (\"CategoryId\", \"CatName\") VALUES (@0, @1)", category, USERQUERY_CATEGORY);
                }
                foreach (string[] query in theUserQueries)
                    if (Scalar(tx, "SELECT \"IntrnalKey\" FROM \"OUQR\" WHERE \"QName\" = @0", query[0]) == null)
                        Execute(tx, "INSERT INTO \"OUQR\" (\"IntrnalKey\", \"QCategory\", \"QName\", \"QString\") SELECT COALESCE(MAX(\"IntrnalKey\"), 0) + 1, @0, @1, @2 FROM \"OUQR\"",
                            category, query[0], query[1]);
                    else
                        Execute(tx, "UPDATE \"OUQR\" SET \"QCategory\" = @0, \"QString\" = @2 WHERE \"QName\" = @1", category, query[0], query[1]);
            });
        }

        /// <summary>True when a user query of the name exists (in the category, for a category above 0).</summary>
        public bool UserQueriesExists(BxDBConnectionParams dbParams, string name, int category)
        {
            return Convert.ToInt32(Scalar(dbParams, "SELECT COUNT(*) FROM \"OUQR\" WHERE \"QName\" = @0" + (category > 0 ? " AND \"QCategory\" = @1" : ""), name, category)) > 0;
        }

        /// <summary>
        /// Runs the user query of the name; each placeholder of <paramref name="templateValues"/> (such as
        /// "[%0]") becomes a parameter with its value. The result's rows, each a list of its values;
        /// <paramref name="fieldNames"/> gets the column names. No rows when there is no such query.
        /// </summary>
        public List<List<object>> UserQueryExecute_General(object dal, string name, Dictionary<string, string> templateValues, ref List<string> fieldNames)
        {
            using (BxIADONETTransaction tx = StartADONETTransaction(dal as BxPPSDALModules.BxPPSDALModule, DBConnectionParams))
            {
                string sql = (string)Scalar(tx, "SELECT \"QString\" FROM \"OUQR\" WHERE \"QName\" = @0", name);
                if (sql == null)
                    return new List<List<object>>();
                List<object> parameters = new List<object>();
                int n = 0;
                foreach (KeyValuePair<string, string> value in templateValues)
                {
                    if (!sql.Contains(value.Key))
                        continue;
                    sql = sql.Replace(value.Key, "@t" + n);
                    parameters.Add("@t" + n);
                    parameters.Add(value.Value);
                    n++;
                }
                DataTable result = tx.Query(sql, parameters.ToArray());
                tx.Commit();
                if (fieldNames == null)
                    fieldNames = new List<string>();
                fieldNames.Clear();
                fieldNames.AddRange(result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                return result.Rows.Cast<DataRow>().Select(r => r.ItemArray.ToList()).ToList();
            }
        }

        /// <summary>The placeholders of the recipe queries: [%0] code, [%1] item, [%2] version.</summary>
        private static Dictionary<string, string> RecipeTemplateValues(BxPPSDataSet.RecipeRow recipe)
        {
            return new Dictionary<string, string> { { "[%0]", recipe.IsCodeNull() ? "" : recipe.Code }, { "[%1]", recipe.ItemCode }, { "[%2]", recipe.IsVersionNull() ? "0" : recipe.Version.ToString() } };
        }

        /// <summary>Runs the check query BXPPS_Recipe_BeforeAddOrUpdate for the recipe: the first field of its first row is the error; "" when there is none.</summary>
        public string UserQueryExecute_Recipe_BeforeAddOrUpdate(BxPPSDataSet.RecipeRow recipe)
        {
            List<string> fields = new List<string>();
            List<List<object>> rows = UserQueryExecute_General(null, "BXPPS_Recipe_BeforeAddOrUpdate", RecipeTemplateValues(recipe), ref fields);
            return rows.Count == 0 || rows[0].Count == 0 || rows[0][0] == null ? "" : Convert.ToString(rows[0][0]);
        }

        /// <summary>Runs the query BXPPS_Recipe_AfterAddOrUpdate for the saved recipe, when it exists.</summary>
        public void UserQueryExecute_Recipe_AfterAddOrUpdate(BxPPSDataSet.RecipeRow recipe)
        {
            List<string> fields = new List<string>();
            UserQueryExecute_General(null, "BXPPS_Recipe_AfterAddOrUpdate", RecipeTemplateValues(recipe), ref fields);
        }

        /// <summary>The number of the user-field category of the name on the form (formID), adding it when missing.</summary>
        public int UDFCategoryCreateOrUpdate(BxDBConnectionParams dbParams, string name, int formID, int userSign)
        {
            int id = 0;
            InTransaction(dbParams, tx =>
            {
                object found = Scalar(tx, "SELECT \"CatId\" FROM \"OUFC\" WHERE \"CatName\" = @0 AND \"FormId\" = @1", name, formID);
                if (found == null)
                {
                    found = Convert.ToInt32(Scalar(tx, "SELECT COALESCE(MAX(\"CatId\"), 0) + 1 FROM \"OUFC\""));
                    Execute(tx, "INSERT INTO \"OUFC\" (\"CatId\", \"CatName\", \"FormId\", \"UserSign\") VALUES (@0, @1, @2, @3)", found, name, formID, userSign);
                }
                id = Convert.ToInt32(found);
            });
            return id;
        }

        /// <summary>Puts the add-on's user fields of the table (U_BXP...) into the category on the form.</summary>
        public void UDFCategoryAssignToForm(BxDBConnectionParams dbParams, string formID, DataTable table, int categoryID, int userSign)
        {
            InTransaction(dbParams, tx =>
            {
                foreach (DataColumn column in table.Columns.Cast<DataColumn>().Where(BxCoreUtility.IsUserDefinedField))
                {
                    object fieldID = Scalar(tx, "SELECT \"FieldID\" FROM \"CUFD\" WHERE \"TableID\" = @0 AND \"AliasID\" = @1", table.DBTableName(), BxCoreUtility.ColumnNameWithoutU_Prefix(column));
                    if (fieldID == null)
                        continue;
                    Execute(tx, "DELETE FROM \"UFC1\" WHERE \"FormId\" = @0 AND \"TableID\" = @1 AND \"FieldID\" = @2", formID, table.DBTableName(), fieldID);
                    Execute(tx, "INSERT INTO \"UFC1\" (\"FormId\", \"CatId\", \"TableID\", \"FieldID\", \"UserSign\") VALUES (@0, @1, @2, @3, @4)", formID, categoryID, table.DBTableName(), fieldID, userSign);
                }
            });
        }

        /// <summary>Puts the user fields of the names (U_...; on any table of the company) into the category on the form.</summary>
        public void UDFCategoryAssignToForm(BxDBConnectionParams dbParams, string formID, List<string> fieldNames, int categoryID, int userSign)
        {
            InTransaction(dbParams, tx =>
            {
                foreach (string fieldName in fieldNames)
                    foreach (DataRow field in tx.Query("SELECT \"TableID\", \"FieldID\" FROM \"CUFD\" WHERE \"AliasID\" = @a", "@a", fieldName.StartsWith("U_", StringComparison.Ordinal) ? fieldName.Substring(2) : fieldName).Rows)
                    {
                        Execute(tx, "DELETE FROM \"UFC1\" WHERE \"FormId\" = @0 AND \"TableID\" = @1 AND \"FieldID\" = @2", formID, field[0], field[1]);
                        Execute(tx, "INSERT INTO \"UFC1\" (\"FormId\", \"CatId\", \"TableID\", \"FieldID\", \"UserSign\") VALUES (@0, @1, @2, @3, @4)", formID, categoryID, field[0], field[1], userSign);
                    }
            });
        }

        /// <summary>Deletes the user-field categories whose names start with the text, with their field assignments.</summary>
        public void UDFCategoryDeleteLike(BxDBConnectionParams dbParams, string namePrefix)
        {
            InTransaction(dbParams, tx =>
            {
                Execute(tx, "DELETE FROM \"UFC1\" WHERE \"CatId\" IN (SELECT \"CatId\" FROM \"OUFC\" WHERE \"CatName\" LIKE @0)", namePrefix + "%");
                Execute(tx, "DELETE FROM \"OUFC\" WHERE \"CatName\" LIKE @0", namePrefix + "%");
            });
        }

        /// <summary>The number of the user-field category of the name on the form; an error when there is none.</summary>
        public int UDFCategoryGetCodeIDForNameIDAndFormID(BxDBConnectionParams dbParams, string name, int formID)
        {
            object id = Scalar(dbParams, "SELECT \"CatId\" FROM \"OUFC\" WHERE \"CatName\" = @0 AND \"FormId\" = @1", name, formID);
            if (id == null)
                throw new InvalidOperationException("No user field category " + name + " on form " + formID);
            return Convert.ToInt32(id);
        }
    }
}
