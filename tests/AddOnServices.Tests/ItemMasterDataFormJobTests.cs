using System;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "item master data extension" (form 150): an item added and changed on the client's form as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class ItemMasterDataFormJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly AllocationJobTests myPlanning;
        private readonly CompanyDatabase myDb;
        private readonly string myKey = "I" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public ItemMasterDataFormJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
            myPlanning = new AllocationJobTests(db);
            myDb = db;
        }

        /// <summary>Button 1 adds the item through the client; on update the add-on refuses an unknown cost schema, then the change from make to buy is stored.</summary>
        [Fact]
        public void ItemAddedOnTheFormIsChangedFromMakeToBuy()
        {
            myClient.Send("menu 3073");
            myClient.Send("menu 1282"); // the form opens in find mode
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 150").Groups[1].Value;
            foreach (string value in new[] { "5 " + myKey, "7 " + myKey, "49 M", "123 5", "251 pcs", "PlanSys M" })
                myClient.Send("set " + form + " " + value);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);

            form = Regex.Match(myClient.Send("record 150 " + myKey), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("set " + form + " 49 B");
            myClient.Send("set " + form + " U_BXPCostSchema X" + myKey);
            Assert.Contains("[smt_Error]: " + L.PleaseEnterAValidCostSchema, myClient.Send("click " + form + " 1"));
            myClient.Send("set " + form + " U_BXPCostSchema \"\"");
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                System.Data.DataRow item = tx.Query("SELECT PrcrmntMtd, LeadTime, InvntryUom, U_BXPItemRole, PlanningSys FROM OITM WHERE ItemCode = @i", "@i", myKey).Rows[0];
                Assert.Equal("B 5 pcs 2 M", item[0] + " " + item[1] + " " + item[2] + " " + item[3] + " " + item[4]);
            }
        }

        /// <summary>Data > Duplicate (1287) of an operation item, a new code and button 1: the add-on gives the new operation item its copy of the operation; the source keeps its own.</summary>
        [Fact]
        public void DuplicatedOperationItemGetsItsOwnOperation()
        {
            string source = myPlanning.AddOperationItem();
            string form = Regex.Match(myClient.Send("record 150 " + source), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("menu 1287");
            myClient.Send("set " + form + " 5 " + myKey);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            Assert.Equal(BxPPSDataSet.VVItemRoleEnum.Operation, module.ItemsGetByItemCode(myParams, myKey).ItemRole);
            Assert.Equal("h", module.ManufacturingOperationGetByItemCode(myParams, myKey).OperationTimeUoM);
            Assert.Equal(source, module.ManufacturingOperationGetByItemCode(myParams, source).OperationCode);
        }

        /// <summary>Data > Remove (1283) of an operation item that has a recipe: the add-on refuses the removal and the item keeps its operation.</summary>
        [Fact]
        public void RemovalOfAnItemWithARecipeIsRefusedAndKeepsItsOperation()
        {
            string item = myPlanning.AddOperationItem();
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            BxPPSDataSet.RecipeDataTable recipes = BxPPSDataSet.Me.NewRecipeDataTable();
            BxPPSDataSet.RecipeRow recipe = recipes.NewRecipeRow();
            recipe.Code = recipe.Name = "R" + myKey;
            recipe.ItemCode = item;
            recipe.Version = 1;
            recipe.Released = false;
            recipe.Quantity = 1m;
            recipe.OrderMultipleInProdUoM = 1m;
            recipe.RecipeQuantityMode = BxPPSDataSet.VVRecipeQuantityModeEnum.Absolute;
            recipes.AddRecipeRow(recipe);
            module.Recipes_Update(recipes, BxPPSDataSet.Me.NewRecipeLinesDataTable());
            string form = Regex.Match(myClient.Send("record 150 " + item), @"opened (F_\d+)").Groups[1].Value;
            Assert.Contains(L.RecipeAlreadyExistsForItemCodeFormat(item), myClient.Send("menu 1283"));
            myClient.Send("close " + form);
            Assert.NotNull(module.ManufacturingOperationGetByItemCode(myParams, item));
        }

        /// <summary>Data > Duplicate (1287) of a product with a BoM, a new code, button 1 and Yes to the add-on's question: the new product gets its own BoM
        /// (the source's lines under their own BxIDs) and its own copy of the operation; the source's BoM is unchanged.</summary>
        [Fact]
        public void DuplicatedProductGetsACopyOfItsBoM()
        {
            var products = new ProductionOrderFixupJobTests(myDb);
            string routing = myClient.AddOn.ServiceManager.GetNextSequence();
            string source = products.AddProductWithRouting(products.Planning.AddWorkCenterWithShifts(), routing);
            myClient.Send("record 672 " + source); // the add-on repairs the BoM (its material line has no BxID) and closes the form
            foreach (Match bom in Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type 672"))
                myClient.Send("close " + bom.Groups[1].Value);
            string form = Regex.Match(myClient.Send("record 150 " + source), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("menu 1287");
            myClient.Send("set " + form + " 5 " + myKey);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));   // the add-on's question is answered Yes
            myClient.Send("close " + form);
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            using (BxIADONETTransaction tx = module.StartADONETTransaction())
            {
                Func<string, string> lines = p => string.Join(" ", tx.Query("SELECT Code, U_BXPBxID FROM ITT1 WHERE Father = @p ORDER BY ChildNum", "@p", p).Rows.Cast<System.Data.DataRow>().Select(r => r[0] + ":" + r[1]));
                string[] original = lines(source).Split(' '), copy = lines(myKey).Split(' ');
                Assert.Equal("FRAME M" + products.Planning.Key + ":" + routing, Regex.Replace(original[0], ":.*", "") + " " + original[1]);
                Assert.Equal(original.Select(l => l.Split(':')[0]), copy.Select(l => l.Split(':')[0]));
                Assert.Empty(copy.Select(l => l.Split(':')[1]).Intersect(original.Select(l => l.Split(':')[1]).Concat(new[] { "" })));
                int next = int.Parse(myClient.AddOn.ServiceManager.GetNextSequence()); // taken from the add-on's sequence: it hands them out no more
                Assert.All(copy, l => Assert.True(int.Parse(l.Split(':')[1]) < next, l + " >= " + next));
                var operation = module.ProductTreeOperationGetByCode(myParams, copy[1].Split(':')[1], true, false);
                Assert.Equal(myKey + " 1800 F" + products.Planning.Key, operation.MainProductCode + " " + operation.JobTimeInSeconds.ToString("0") + " " + operation.ResourceRequirements[0].Feature);
            }
        }
    }
}
