// Recipes: queries, navigation, saving with their lines and the release of a recipe version to the
// item's bill of materials through the DI API.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>Loads the lines of each recipe of the table into its RecipeLines.</summary>
        private static void LoadRecipeLines(BxIADONETTransaction tx, BxPPSDataSet.RecipeDataTable recipes)
        {
            List<string> codes = recipes.Cast<BxPPSDataSet.RecipeRow>().Select(r => r.Code).ToList();
            if (codes.Count == 0)
                return;
            BxPPSDataSet.RecipeLinesDataTable all = new BxPPSDataSet.RecipeLinesDataTable();
            Fill(tx, all, Q(all.FatherCodeColumn) + " IN (@0)", Q(all.VisualOrderColumn) + ", " + Q(all.CodeColumn), codes);
            foreach (BxPPSDataSet.RecipeRow recipe in recipes)
            {
                BxPPSDataSet.RecipeLinesDataTable lines = new BxPPSDataSet.RecipeLinesDataTable();
                foreach (BxPPSDataSet.RecipeLinesRow line in all.Cast<BxPPSDataSet.RecipeLinesRow>().Where(l => l.FatherCode == recipe.Code))
                    lines.ImportRow(line);
                recipe.RecipeLines = lines;
            }
        }

        /// <summary>The recipes matching the WHERE text (as given), in the order given, with their lines when <paramref name="withLines"/>.</summary>
        public BxPPSDataSet.RecipeDataTable Recipe_Query(string where, string orderBy, bool withLines)
        {
            BxPPSDataSet.RecipeDataTable table = new BxPPSDataSet.RecipeDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, DBConnectionParams))
            {
                tx.Fill(table, where, orderBy);
                if (withLines)
                    LoadRecipeLines(tx, table);
                tx.Commit();
            }
            return table;
        }

        /// <summary>The item's recipe of the version (the highest version for 0 or less), null when there is none.</summary>
        public BxPPSDataSet.RecipeRow Recipe_QueryByItemCodeAndVersion(string itemCode, int version, bool withLines)
        {
            BxPPSDataSet.RecipeDataTable table = new BxPPSDataSet.RecipeDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, DBConnectionParams))
            {
                Fill(tx, table, And(Q(table.ItemCodeColumn) + " = @0", version > 0 ? Q(table.VersionColumn) + " = @1" : null), Q(table.VersionColumn) + " DESC", itemCode, version);
                while (table.Count > 1)
                    table.RemoveRecipeRow(table[table.Count - 1]);
                table.AcceptChanges();
                if (withLines)
                    LoadRecipeLines(tx, table);
                tx.Commit();
            }
            return First<BxPPSDataSet.RecipeRow>(table);
        }

        /// <summary>The recipe (with its lines) the navigation moves to, in the order of the codes.</summary>
        public DataRow Recipe_NavigateQuery(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
        {
            BxPPSDataSet.RecipeDataTable table = new BxPPSDataSet.RecipeDataTable();
            string code = NavigateByCode(DBConnectionParams, table, type, pkValue, out resultType);
            return code == null ? null : First<BxPPSDataSet.RecipeRow>(Recipe_Query(Q(table.CodeColumn) + " = " + BxCoreUtility.ToSQLString(code), null, true));
        }

        /// <summary>The recipes of the items from..to (empty: open end), only the highest version of each item and only released ones when asked.</summary>
        public BxPPSDataSet.RecipeDataTable Recipes_QueryByItemCodeInterval(string itemFrom, string itemTo, bool lastVersionsOnly, bool releasedOnly)
        {
            BxPPSDataSet.RecipeDataTable table = new BxPPSDataSet.RecipeDataTable();
            Fill(DBConnectionParams, table, And(BxCoreUtility.IsEmpty(itemFrom) ? null : Q(table.ItemCodeColumn) + " >= @0", BxCoreUtility.IsEmpty(itemTo) ? null : Q(table.ItemCodeColumn) + " <= @1",
                releasedOnly ? Q(table.ReleasedColumn) + " = 'Y'" : null), Q(table.ItemCodeColumn) + ", " + Q(table.VersionColumn) + " DESC", itemFrom, itemTo);
            if (lastVersionsOnly)
            {
                HashSet<string> seen = new HashSet<string>();
                foreach (BxPPSDataSet.RecipeRow row in table.Cast<BxPPSDataSet.RecipeRow>().ToList())
                    if (!seen.Add(row.ItemCode))
                        table.RemoveRecipeRow(row);
                table.AcceptChanges();
            }
            foreach (BxPPSDataSet.RecipeRow row in table) // the mass release lists the item's name and inventory unit
            {
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(DBConnectionParams, row.ItemCode);
                row.ItemNameTrans = item == null ? "" : item.ItemNameSBO;
                row.InventoryUoMTrans = item == null ? "" : item.InventoryUOMSBO;
            }
            return table;
        }

        /// <summary>
        /// Saves the added and changed recipes of the table with their lines (the lines get the recipe's
        /// code) and deletes the lines of <paramref name="linesToDelete"/>, in one transaction.
        /// </summary>
        public void Recipes_Update(BxPPSDataSet.RecipeDataTable recipes, BxPPSDataSet.RecipeLinesDataTable linesToDelete)
        {
            DateTime now = DateTime.Now;
            InTransaction(DBConnectionParams, tx =>
            {
                List<BxPPSDataSet.RecipeRow> changed = recipes.Cast<BxPPSDataSet.RecipeRow>().Where(r => r.RowState == DataRowState.Added || r.RowState == DataRowState.Modified).ToList();
                foreach (BxPPSDataSet.RecipeRow recipe in changed)
                {
                    if (recipe.RowState == DataRowState.Added)
                    {
                        recipe.CreatedDate = now.Date;
                        recipe.CreatedTime = new BxTime(now.Hour, now.Minute);
                    }
                    recipe.ModifiedDate = now.Date;
                    recipe.ModifiedTime = new BxTime(now.Hour, now.Minute);
                }
                Save(tx, recipes);
                if (linesToDelete != null && linesToDelete.Count > 0)
                    Execute(tx, "DELETE FROM " + Q(linesToDelete) + " WHERE " + Q(linesToDelete.CodeColumn) + " IN (@0)", linesToDelete.Cast<BxPPSDataSet.RecipeLinesRow>().Select(l => l.Code).ToList());
                foreach (BxPPSDataSet.RecipeRow recipe in changed)
                {
                    foreach (BxPPSDataSet.RecipeLinesRow line in recipe.RecipeLines)
                        if (line.RowState != DataRowState.Deleted && (line.IsFatherCodeNull() || line.FatherCode != recipe.Code))
                            line.FatherCode = recipe.Code;
                    Save(tx, recipe.RecipeLines);
                }
            });
        }

        /// <summary>
        /// Makes the recipe the bill of materials of its item through the DI API: the tree's quantity is
        /// the recipe quantity, its lines the recipe's lines with their quantities (the editor keeps
        /// them in step with the percents), and the tree remembers the recipe version.
        /// The recipe becomes the item's only released version. In a mass release a recipe whose
        /// version is already the tree's is left as it is.
        /// </summary>
        public void Recipe_ReleaseToBoM(BxPPSDataSet.RecipeRow recipe, bool massRelease)
        {
            BxPPSDataSet.RecipeLinesDataTable lines = recipe.RecipeLines.Count > 0 ? recipe.RecipeLines : RecipeLines_GetByRecipeCode(recipe.Code);
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(DBConnectionParams);
            SAPbobsCOM.ProductTrees tree = (SAPbobsCOM.ProductTrees)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
            try
            {
                bool exists = tree.GetByKey(recipe.ItemCode);
                if (exists && massRelease && recipe.Released && Convert.ToInt32(tree.UserFields.Fields.Item("U_BXPRecipeVersion").Value ?? 0) == recipe.Version)
                    return;
                if (!exists)
                    tree.TreeCode = recipe.ItemCode;
                tree.Quantity = (double)recipe.Quantity;
                tree.UserFields.Fields.Item("U_BXPRecipeVersion").Value = recipe.Version;
                List<BxPPSDataSet.RecipeLinesRow> items = lines.Cast<BxPPSDataSet.RecipeLinesRow>().Where(l => l.RowState != DataRowState.Deleted && !l.IsItemCodeNull() && l.ItemCode.Length > 0)
                    .OrderBy(l => l.IsVisualOrderNull() ? 0 : l.VisualOrder).ToList();
                for (int i = 0; i < Math.Max(items.Count, tree.Items.Count); i++)
                {
                    if (i < tree.Items.Count)
                        tree.Items.SetCurrentLine(i);
                    else
                        tree.Items.Add();
                    if (i >= items.Count)
                    {
                        tree.Items.ItemCode = "";
                        continue;
                    }
                    BxPPSDataSet.RecipeLinesRow line = items[i];
                    if (i < tree.Items.Count && tree.Items.ItemCode != line.ItemCode) // a kept line given another item is no longer the object (an operation) its BxID names
                        tree.Items.UserFields.Fields.Item("U_BXPBxID").Value = "";
                    tree.Items.ItemCode = line.ItemCode;
                    tree.Items.UserFields.Fields.Item("U_BXPRowType").Value = (int)(line.IsRowTypeNull() ? BxPPSDataSet.VVBOMRowTypeEnum.Material : line.RowType);
                    tree.Items.Quantity = (double)(line.IsQuantityNull() ? 0m : line.Quantity);
                }
                if ((exists ? tree.Update() : tree.Add()) != 0)
                {
                    int code;
                    string text;
                    company.GetLastError(out code, out text);
                    throw new Exception(code + " - " + text);
                }
            }
            finally
            {
                if (Marshal.IsComObject(tree))
                    Marshal.FinalReleaseComObject(tree);
            }
            BxPPSDataSet.RecipeDataTable table = new BxPPSDataSet.RecipeDataTable();
            InTransaction(DBConnectionParams, tx => Execute(tx, "UPDATE " + Q(table) + " SET " + Q(table.ReleasedColumn) + " = CASE WHEN " + Q(table.CodeColumn) + " = @1 THEN 'Y' ELSE 'N' END WHERE "
                + Q(table.ItemCodeColumn) + " = @0", recipe.ItemCode, recipe.Code));
        }
    }
}
