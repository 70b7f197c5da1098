using System;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Jobs of the food module: recipe editor (J22, menu BXRECEDT) and recipe mass release (J23, menu BXREMREL).</summary>
    [Collection(ClientConsole.Collection)]
    public class RecipeJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        private readonly ClientConsole myClient;

        public RecipeJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
        }

        private object Scalar(string sql, params object[] parameters)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                return tx.ExecuteScalar(sql, parameters);
        }

        /// <summary>As Frm_RecipeEditor's add button: a new recipe (version 1) of a new item with lines of FRAME and WHEEL.</summary>
        private string AddRecipe(string item)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName], [InvntryUom]) VALUES (@p, @p, 'kg')", "@p", item);
                tx.Commit();
            }
            BxPPSDataSet.RecipeDataTable recipes = BxPPSDataSet.Me.NewRecipeDataTable();
            BxPPSDataSet.RecipeRow recipe = recipes.NewRecipeRow();
            recipe.Code = recipe.Name = "R" + item;
            recipe.ItemCode = item;
            recipe.Version = 1;
            recipe.Released = false;
            recipe.Quantity = 10m;
            recipe.OrderMultipleInProdUoM = 1m;
            recipe.RecipeQuantityMode = BxPPSDataSet.VVRecipeQuantityModeEnum.Absolute;
            recipes.AddRecipeRow(recipe);
            int order = 0;
            foreach (string component in new[] { "FRAME", "WHEEL" })
            {
                BxPPSDataSet.RecipeLinesRow line = recipe.RecipeLines.NewRecipeLinesRow();
                line.Code = line.Name = "L" + order + item;
                line.ItemCode = component;
                line.Quantity = 2m + order;
                line.RowType = BxPPSDataSet.VVBOMRowTypeEnum.Material;
                line.VisualOrder = order++;
                recipe.RecipeLines.AddRecipeLinesRow(line);
            }
            Assert.True(BxCoreUtility.IsEmpty(myModule.UserQueryExecute_Recipe_BeforeAddOrUpdate(recipe)));
            myModule.Recipes_Update(recipes, BxPPSDataSet.Me.NewRecipeLinesDataTable());
            return recipe.Code;
        }

        /// <summary>
        /// J22: Frm_RecipeEditor saves a recipe with its lines and reads it back; an edit of a released
        /// recipe (update button) is saved as a new unreleased version with new codes, the old one stays.
        /// </summary>
        [Fact]
        public void EditedReleasedRecipeIsSavedAsNewVersionWithItsLines()
        {
            string item = "RC" + myKey;
            string code1 = AddRecipe(item);

            BxPPSDataSet.RecipeRow loaded = myModule.Recipe_QueryByItemCodeAndVersion(item, 1, true);
            Assert.Equal(code1, loaded.Code);
            Assert.Equal(new[] { "FRAME", "WHEEL" }, loaded.RecipeLines.Select(l => l.ItemCode).ToArray());

            // the update button on a released recipe, as Frm_RecipeEditor.ItemPressed_UpdateButton and AddOrUpdateAndReload
            loaded.Version = myModule.Recipe_QueryByItemCode(item).Version + 1;
            loaded.Released = false;
            loaded.Code = loaded.Name = "N" + item;
            int i = 0;
            foreach (BxPPSDataSet.RecipeLinesRow line in loaded.RecipeLines)
            {
                line.Code = line.Name = "M" + (i++) + item;
                line.FatherCode = loaded.Code;
            }
            BxCoreUtility.SetRowStateAddedOrModified(loaded, false);
            BxPPSDataSet.RecipeLinesDataTable stored = myModule.RecipeLines_GetByRecipeCode(loaded.Code);
            foreach (BxPPSDataSet.RecipeLinesRow line in loaded.RecipeLines)
                BxCoreUtility.SetRowStateAddedOrModified(line, stored.FindByCode(line.Code) != null);
            myModule.Recipes_Update(loaded.Table as BxPPSDataSet.RecipeDataTable, BxPPSDataSet.Me.NewRecipeLinesDataTable());

            BxPPSDataSet.RecipeRow latest = myModule.Recipe_QueryByItemCodeAndVersion(item, 0, true);
            Assert.Equal(2, latest.Version);
            Assert.Equal("N" + item, latest.Code);
            Assert.False(latest.Released);
            Assert.Equal(new[] { 2m, 3m }, latest.RecipeLines.Select(l => l.Quantity).ToArray());
            Assert.Equal(2, myModule.RecipeLines_GetByRecipeCode(code1).Count);
        }

        /// <summary>
        /// J23: Frm_RecipeMassRelease loads the recipes of the product range, with their item's name and unit (both were empty), and releases the selected
        /// ones to BoMs (its form as the client sends it): the item's tree gets the recipe's lines and version, and the recipe becomes its
        /// item's released one.
        /// </summary>
        [Fact]
        public void MassReleaseWritesTheBoMAndMarksTheRecipeReleased()
        {
            string item = "RM" + myKey;
            AddRecipe(item);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_RecipeMassRelease());
            myClient.Send("set " + form + " BXPRFR " + item);
            myClient.Send("set " + form + " BXPRTO " + item);
            myClient.Send("click " + form + " BXLOAD");
            Assert.Contains("(1 rows)", myClient.Send("items " + form));
            Assert.Contains("| kg | " + item + " | " + item + " |", myClient.Send("rows " + form + " BXGREMRE")); // unit, item, item name
            myClient.Send("select " + form + " BXGREMRE 0");
            try { myClient.Send("click " + form + " BXRELBOM", 15); }
            catch (TimeoutException) { } // released on a thread of the form, told after the client's prompt
            HostWithAddOn.Wait(() => myModule.Recipe_QueryByItemCode(item).Released, 60, "recipe not released");
            myClient.Send("close " + form);

            Assert.Equal(1, myModule.ProductTreeGetByProductCode(myParams, item).RecipeVersion);
            Assert.Equal(10m, Convert.ToDecimal(Scalar("SELECT [Qauntity] FROM [OITT] WHERE [Code] = @p", "@p", item)));
            Assert.Equal("FRAME,WHEEL", Scalar("SELECT GROUP_CONCAT([Code] ORDER BY [VisOrder]) FROM [ITT1] WHERE [Father] = @p", "@p", item));
        }
        /// <summary>J22: a recipe typed into the editor in add mode, its second line after Add Row (1292) on the grid, is stored with its lines.</summary>
        [Fact]
        public void RecipeEnteredInTheEditorIsStoredWithItsLines()
        {
            string item = "RT" + myKey;
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", item);
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_RecipeEditor());
            myClient.Send("menu 1282");
            foreach (string command in new[] { "set F BXPROD " + item, "set F Quantity 10", "setcell F BXGREEDT ItemCode 0 FRAME", "setcell F BXGREEDT Percent 0 40",
                "menu 1292", "setcell F BXGREEDT ItemCode 1 WHEEL", "setcell F BXGREEDT Percent 1 60" })
                myClient.Send(command.Replace(" F ", " " + form + " "));
            Assert.Contains("[smt_Success]: " + BxPPSLocalization.L.RecipeHasBeenAdded, myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            BxPPSDataSet.RecipeRow stored = myModule.Recipe_QueryByItemCodeAndVersion(item, 1, true);
            Assert.Equal(new[] { 4m, 6m }, stored.RecipeLines.Select(l => l.Quantity).ToArray());
        }
        /// <summary>J22: ticking a line's above-norm box in the editor moves its percent into the above-norm total at once.</summary>
        [Fact]
        public void AboveNormBoxMovesTheLinesPercentIntoTheAboveNormTotal()
        {
            string item = "RA" + myKey;
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", item);
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_RecipeEditor());
            myClient.Send("menu 1282");
            foreach (string command in new[] { "set F BXPROD " + item, "set F Quantity 10", "set F RecipeQuantityMode 1", "setcell F BXGREEDT ItemCode 0 FRAME", "setcell F BXGREEDT Percent 0 40",
                "menu 1292", "setcell F BXGREEDT ItemCode 1 WHEEL", "setcell F BXGREEDT Percent 1 60", "setcell F BXGREEDT AboveNorm 1 Y" })
                myClient.Send(command.Replace(" F ", " " + form + " "));
            string items = myClient.Send("items " + form);
            myClient.Send("close " + form);
            Assert.Matches(@"BXANPCU  it_EDIT = '60(\.0*)?'", items);
        }
        /// <summary>J22: an item typed into a recipe line shows its inventory unit beside its name (the unit stayed empty).</summary>
        [Fact]
        public void ItemTypedIntoARecipeLineShowsItsUnit()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_RecipeEditor());
            myClient.Send("menu 1282");
            myClient.Send("setcell " + form + " BXGREEDT ItemCode 0 FRAME");
            string rows = myClient.Send("rows " + form + " BXGREEDT");
            myClient.Send("close " + form);
            Assert.Contains("| pcs |", rows);
        }
        /// <summary>J22: the recipe editor opened on a stored recipe (as from the item master) shows it, its order multiple included.</summary>
        [Fact]
        public void EditorReloadsTheStoredRecipe()
        {
            string item = "RE" + myKey;
            AddRecipe(item);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_RecipeEditor(item, 1));
            string items = myClient.Send("items " + form);
            Assert.Contains("BXPROD  it_EDIT = '" + item + "'", items);
            Assert.Contains("OrderMultipleInProdUoM  it_COMBO_BOX = '1'", items);
            Assert.Contains("BXGREEDT  it_GRID (2 rows)", items);
            myClient.Send("close " + form);
        }

        /// <summary>J23: a recipe released onto a bill whose second line was an operation makes that line its material, no longer the operation (row type and BxID).</summary>
        [Fact]
        public void ReleaseOverAnOperationLineMakesItAMaterialLine()
        {
            string item = "RO" + myKey;
            AddRecipe(item);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OITT] ([Code], [Qauntity]) VALUES (@p, 1)", "@p", item);
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [U_BXPRowType], [U_BXPBxID]) VALUES (@p, 0, 0, 'FRAME', 1, @m, @a), (@p, 1, 1, 'SCREW', 1, @o, @b)",
                    "@p", item, "@m", (int)BxPPSDataSet.VVBOMRowTypeEnum.Material, "@a", "A" + myKey, "@o", (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation, "@b", "B" + myKey);
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_RecipeMassRelease());
            myClient.Send("set " + form + " BXPRFR " + item);
            myClient.Send("set " + form + " BXPRTO " + item);
            myClient.Send("click " + form + " BXLOAD");
            myClient.Send("select " + form + " BXGREMRE 0");
            try { myClient.Send("click " + form + " BXRELBOM", 15); }
            catch (TimeoutException) { } // released on a thread of the form, told after the client's prompt
            HostWithAddOn.Wait(() => myModule.Recipe_QueryByItemCode(item).Released, 60, "recipe not released");
            myClient.Send("close " + form);

            Assert.Equal("WHEEL", Scalar("SELECT [Code] FROM [ITT1] WHERE [Father] = @p AND [ChildNum] = 1", "@p", item));
            Assert.Equal((int)BxPPSDataSet.VVBOMRowTypeEnum.Material, Convert.ToInt32(Scalar("SELECT [U_BXPRowType] FROM [ITT1] WHERE [Father] = @p AND [ChildNum] = 1", "@p", item)));
            Assert.NotEqual("B" + myKey, Convert.ToString(Scalar("SELECT [U_BXPBxID] FROM [ITT1] WHERE [Father] = @p AND [ChildNum] = 1", "@p", item)));
        }
    }
}
