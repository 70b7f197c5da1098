using System;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "bill of materials form extension" (form 672): a BoM entered on the client's form as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class BillOfMaterialsFormJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly string myKey = "B" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly CompanyDatabase myDb;

        public BillOfMaterialsFormJobTests(CompanyDatabase db, ClientConsole client)
        {
            myDb = db;
            myParams = db.Params;
            myClient = client;
        }

        /// <summary>Button 1 adds the BoM through the client; the add-on's handlers give its line a BxID and its row type (Material) and raise no error.</summary>
        [Fact]
        public void BoMAddedOnTheFormIsStoredWithItsLineIDs()
        {
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom) VALUES (@i, @i, 'M', '01', 'pcs')", "@i", myKey);
                tx.Commit();
            }
            AddOnTheForm(myKey, null);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                System.Data.DataTable lines = tx.Query("SELECT Code, Quantity, U_BXPBxID, U_BXPRowType FROM ITT1 WHERE Father = @p", "@p", myKey);
                Assert.Equal("SCREW 4", lines.Rows[0][0] + " " + Convert.ToDecimal(lines.Rows[0][1]).ToString("0"));
                Assert.True(Convert.ToInt32(lines.Rows[0][2]) > 0);
                Assert.Equal(BxPPSDataSet.VVBOMRowType.ToInt(BxPPSDataSet.VVBOMRowTypeEnum.Material), Convert.ToInt32(lines.Rows[0][3]));
            }
        }

        /// <summary>The form's right-click entries (BoM calculation BXPCPTRS) are under the Data menu only after a right click on it, until another form's right click or its close.</summary>
        [Fact]
        public void RightClickShowsOnlyTheFormsEntries()
        {
            string bom = Regex.Match(myClient.Send("open 672"), @"opened (F_\d+)").Groups[1].Value;
            string order = Regex.Match(myClient.Send("open 139"), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("rclick " + bom + " 4");
            Assert.Contains(" BXPCPTRS ", myClient.Send("menus"));
            myClient.Send("rclick " + order + " 4");
            Assert.DoesNotContain(" BXPCPTRS ", myClient.Send("menus"));
            myClient.Send("rclick " + bom + " 4");
            myClient.Send("close " + bom);
            Assert.DoesNotContain(" BXPCPTRS ", myClient.Send("menus"));
            myClient.Send("close " + order);
        }

        /// <summary>An operation item typed into a row raises the item list's choose-from-list: the add-on makes the row a BoM operation, stored with the BoM;
        /// its quantity changed on the stored BoM is updated.</summary>
        [Fact]
        public void OperationItemTypedIntoARowBecomesABoMOperation()
        {
            string operation = "O" + myKey;
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom) VALUES (@i, @i, 'M', '01', 'pcs')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, InvntryUom, U_BXPItemRole) VALUES (@o, @o, 'h', @r)", "@o", operation, "@r", (int)BxPPSDataSet.VVItemRoleEnum.Operation);
                tx.ExecuteSQL("INSERT INTO [@BXPMANUFACTURINGOPERATION] (Code, Name, U_BXPOperationCode, U_BXPOperationTimeUoM, U_BXPTimeBase, U_BXPJobTimeInSeconds, U_BXPOperationBreak, " +
                    "U_BXPBeforeTimeInSeconds, U_BXPAfterTimeInSeconds, U_BXPSetupTimeInSeconds, U_BXPTeardownTimeInSeconds, U_BXPSafetyTimeInSeconds, U_BXPMaxParallelOperations, U_BXPMinJobQuantity, U_BXPAllocationWindow, U_BXPIsParallelOperation) " +
                    "VALUES (@o, @o, @o, 'h', 1, 3600, 0, 0, 0, 0, 0, 0, 1, 0, 0, 'N')", "@o", operation);
                tx.ExecuteSQL("INSERT INTO [@BXPRESOURCEFEATURE] (Code, Name, U_BXPResourceType) VALUES (@o, @o, @t)", "@o", operation, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
                tx.ExecuteSQL("INSERT INTO [@BXPOPERATIONRESOURCEREQUIREMENTS] (Code, Name, U_BXPOperationCode, U_BXPFeature, U_BXPResourceType, U_BXPAmount, U_BXPIsNeededForJob, " +
                    "U_BXPIsNeededForSetup, U_BXPIsNeededForTeardown, U_BXPIsMandatoryResource, U_BXPHasBeenDeleted) VALUES (@o, @o, @o, @o, @t, 1, 'Y', 'N', 'N', 'N', 'N')",
                    "@o", operation, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
                tx.Commit();
            }
            myClient.Send("menu 4353");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 672").Groups[1].Value;
            myClient.Send("set " + form + " 4 " + myKey);
            myClient.Send("setcell " + form + " 3 1 1 " + operation);
            HostWithAddOn.Wait(() => myClient.Send("rows " + form + " 3").Contains("OperationIcon"), 30, "the operation row was not made");
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            form = Regex.Match(myClient.Send("record 672 " + myKey), @"opened (F_\d+)").Groups[1].Value;
            Assert.DoesNotContain("smt_Error", myClient.Send("setcell " + form + " 3 2 1 3"));   // the operation's quantity, in its item's unit (column 45)
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(3m, Convert.ToDecimal(tx.Query("SELECT l.Quantity FROM [@BXPPRODTREEOPER] o JOIN ITT1 l ON l.U_BXPBxID = o.Code WHERE l.Father = @p AND o.U_BXPOperationCode = @o",
                    "@p", myKey, "@o", operation).Rows[0][0]));
        }

        /// <summary>The item list of a volatile material row offers non-inventory items but no operation items.</summary>
        [Fact]
        public void VolatileMaterialRowOffersNoOperationItem()
        {
            string operation = "O" + myKey, material = "V" + myKey;
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, InvntryUom, InvntItem, U_BXPItemRole) VALUES (@o, @o, 'h', 'N', @r), (@m, @m, 'pcs', 'N', @t)",
                    "@o", operation, "@m", material, "@r", (int)BxPPSDataSet.VVItemRoleEnum.Operation, "@t", (int)BxPPSDataSet.VVItemRoleEnum.Material);
                tx.Commit();
            }
            var conditions = new System.Collections.Generic.Dictionary<string, object> { { "@o", operation }, { "@m", material } };
            string where = ((SAPbouiCOM.Host.ConditionsHost)myClient.AddOn.ServiceManager.OpenBxPPSBSBOM().GetCFLConditionsForBoMRowType(BxPPSDataSet.VVBOMRowTypeEnum.VolatileMaterial)).ToSql(conditions);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(new[] { material }, tx.Query("SELECT ItemCode FROM OITM WHERE ItemCode IN (@o, @m) AND (" + where + ")",
                    conditions.SelectMany(c => new[] { c.Key, c.Value }).ToArray()).Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]).ToArray());
        }

        /// <summary>Opening a BoM whose line has no BxID repairs it: the line's BxID is a number of the add-on's sequence, which
        /// later lines and operations do not get again (the largest BxID + 1 was handed out by the sequence once more).</summary>
        [Fact]
        public void RepairedLineTakesItsIDFromTheSequence()
        {
            Func<long> next = () =>
            {
                using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                    return Convert.ToInt64(tx.Query("SELECT U_NextNumber FROM [@BXPSEQUENCE]").Rows[0][0]);
            };
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom, TreeType) VALUES (@i, @i, 'M', '01', 'pcs', 'P')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@i, 'P', 1, '01')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type) VALUES (@i, 0, 0, 'SCREW', 4, '01', 4)", "@i", myKey);
                tx.Commit();
            }
            long before = next();
            myClient.Send("record 672 " + myKey); // the add-on repairs the BoM and reloads the form
            foreach (Match form in Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type 672"))
                myClient.Send("close " + form.Groups[1].Value);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.InRange(Convert.ToInt64(tx.Query("SELECT U_BXPBxID FROM ITT1 WHERE Father = @p", "@p", myKey).Rows[0][0]), before, next() - 1);
        }

        /// <summary>The BoM operation details opened from the matrix (what the matrix does after its licence check) name the feature and the preferred work center of the operation's requirement.</summary>
        [Fact]
        public void OperationDetailsNameTheFeatureAndThePreferredWorkCenter()
        {
            var products = new ProductionOrderFixupJobTests(myDb);
            string workCenter = products.Planning.AddWorkCenterWithShifts();
            string product = products.AddProductWithRouting(workCenter, myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("record 672 " + product); // the add-on repairs the BoM (its material line has no BxID) and closes the form
            foreach (Match bomForm in Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type 672"))
                myClient.Send("close " + bomForm.Groups[1].Value);
            string form = Regex.Match(myClient.Send("record 672 " + product), @"opened (F_\d+)").Groups[1].Value;
            string details = myClient.Run(() =>
            {
                const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var bom = (ValmeTor.BxPPSForms.SBOFrm_BillOfMaterials)myClient.AddOn.GetBxFormByID(form);
                var matrix = (ValmeTor.BxPPSForms.SBOMtx_BillOfMaterials)typeof(ValmeTor.BxPPSForms.SBOFrm_BillOfMaterials).GetField("myBoMmtx", flags).GetValue(bom);
                var operation = (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow)typeof(ValmeTor.BxPPSForms.SBOMtx_BillOfMaterials)
                    .GetMethod("LoadBoMOperationFromDB", flags).Invoke(matrix, new object[] { matrix.GetBxID(2) });
                var opened = new ValmeTor.BxPPSForms.Frm_BoMOperationDetails(myClient.AddOn, matrix, operation, 2, 1m);
                bom.DisableForServerForm(opened);
                return opened.UniqueID;
            });
            string items = myClient.Send("items " + details);
            myClient.Send("close " + details);
            foreach (Match bomForm in Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type 672"))
                myClient.Send("close " + bomForm.Groups[1].Value);
            Assert.Contains("FeatureNameTrans  it_EDIT = 'F" + products.Planning.Key + "'", items);
            Assert.Contains("PreferredWorkCenterNameTrans  it_EDIT = '" + workCenter + "'", items);
        }

        /// <summary>A BoM with a resource line (type 290) is updated from its form: the DI API stores it with the resource.</summary>
        [Fact]
        public void BoMWithAResourceLineIsUpdatedOnTheForm()
        {
            var sequence = myClient.AddOn.BLLModulesManager.GetSequenceService();
            string a = sequence.GetNextNumber(), b = sequence.GetNextNumber();
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom, TreeType) VALUES (@i, @i, 'M', '01', 'pcs', 'P')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@i, 'P', 1, '01')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPBxID, U_BXPRowType) VALUES (@i, 0, 0, 'SCREW', 4, '01', 4, @a, @m), (@i, 1, 1, 'WC-ASSY', 1, '', 290, @b, @m)",
                    "@i", myKey, "@a", a, "@b", b, "@m", (int)BxPPSDataSet.VVBOMRowTypeEnum.Material);
                tx.Commit();
            }
            string form = Regex.Match(myClient.Send("record 672 " + myKey), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("setcell " + form + " 3 2 2 3");
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(3m, Convert.ToDecimal(tx.Query("SELECT Quantity FROM ITT1 WHERE Father = @p AND Code = 'WC-ASSY'", "@p", myKey).Rows[0][0]));
        }

        /// <summary>
        /// Data > Duplicate (1287) of a stored BoM on the form (no error: the add-on shows the source's type), the new product typed and added: the copy has the
        /// source's type and lines under BxIDs of its own and its own copy of the operation; the source keeps its lines.
        /// </summary>
        [Fact]
        public void DuplicatedBoMGetsItsOwnLinesAndOperation()
        {
            var products = new ProductionOrderFixupJobTests(myDb);
            string routing = myClient.AddOn.ServiceManager.GetNextSequence();
            string source = products.AddProductWithRouting(products.Planning.AddWorkCenterWithShifts(), routing);
            BxPPSBLLModules.BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            using (BxIADONETTransaction tx = module.StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom) VALUES (@i, @i, 'M', '01', 'pcs')", "@i", myKey);
                tx.ExecuteSQL("UPDATE OITT SET PriceList = 2 WHERE Code = @p", "@p", source);
                tx.Commit();
            }
            myClient.Send("record 672 " + source); // the add-on repairs the BoM (its material line has no BxID) and closes the form
            foreach (Match repaired in Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type 672"))
                myClient.Send("close " + repaired.Groups[1].Value);
            DuplicateOnForm(source);
            using (BxIADONETTransaction tx = module.StartADONETTransaction())
            {
                Func<string, string[]> lines = p => tx.Query("SELECT Code, U_BXPBxID FROM ITT1 WHERE Father = @p ORDER BY ChildNum", "@p", p).Rows.Cast<System.Data.DataRow>().Select(r => r[0] + ":" + r[1]).ToArray();
                string[] original = lines(source), copy = lines(myKey);
                Assert.Equal("FRAME M" + products.Planning.Key + ":" + routing, Regex.Replace(original[0], ":.*", "") + " " + original[1]);
                Assert.Equal(original.Select(l => l.Split(':')[0]), copy.Select(l => l.Split(':')[0]));
                Assert.Empty(copy.Select(l => l.Split(':')[1]).Intersect(original.Select(l => l.Split(':')[1]).Concat(new[] { "" })));
                Assert.Equal("P 2", tx.ExecuteScalar("SELECT CONCAT(TreeType, ' ', PriceList) FROM OITT WHERE Code = @p", "@p", myKey));
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow operation = module.ProductTreeOperationGetByCode(myParams, copy[1].Split(':')[1], true, false);
                Assert.Equal(myKey + " 1800", operation.MainProductCode + " " + operation.JobTimeInSeconds.ToString("0"));
            }
        }

        /// <summary>
        /// An assembly BoM (type A on combo 6) added on the form and duplicated: the copy is stored as an assembly BoM (the add-on's tree types had no A,
        /// so Duplicate showed 'ComboBox - Value not found [I]').
        /// </summary>
        [Fact]
        public void DuplicatedAssemblyBoMKeepsItsType()
        {
            string source = myKey + "A";
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom) VALUES (@i, @i, 'M', '01', 'pcs'), (@s, @s, 'M', '01', 'pcs')", "@i", myKey, "@s", source);
                tx.Commit();
            }
            AddOnTheForm(source, "A");
            DuplicateOnForm(source);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal("A", tx.ExecuteScalar("SELECT TreeType FROM OITT WHERE Code = @p", "@p", myKey));
        }

        /// <summary>A new BoM (menu 4353) of the product, of the type on combo 6 (the form's own without one), with 4 SCREW, added by button 1 (no error).</summary>
        private void AddOnTheForm(string product, string type)
        {
            myClient.Send("menu 4353");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 672").Groups[1].Value;
            myClient.Send("set " + form + " 4 " + product);
            if (type != null) myClient.Send("set " + form + " 6 " + type);
            myClient.Send("setcell " + form + " 3 1 1 SCREW");
            myClient.Send("setcell " + form + " 3 2 1 4");
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
        }

        /// <summary>Data > Duplicate (1287) of <paramref name="source"/>'s BoM on the form (no error), the new product typed and added (no error).</summary>
        private void DuplicateOnForm(string source)
        {
            string form = Regex.Match(myClient.Send("record 672 " + source), @"opened (F_\d+)").Groups[1].Value;
            Assert.DoesNotContain("smt_Error", myClient.Send("menu 1287"));
            myClient.Send("set " + form + " 4 " + myKey);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
        }
    }
}
