using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BxDALforADONET;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Developer tools (Tools ▸ developer tools, administrators): what their menu handlers call.</summary>
    [Collection(ClientConsole.Collection)]
    public class DeveloperToolsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public DeveloperToolsJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>Job "translation customization" (BXPPSTRCUS) through its form: the rows of the client's language whatever the culture of the thread, Save writes the typed text.</summary>
        [Fact]
        public void TranslationCustomizationFormSavesTheTypedText()
        {
            string table = Path.Combine(Path.GetTempPath(), "tc-" + myKey + ".csv");
            var module = new BxExtensionModules.TxTranslationCustomizationModule.TxTranslationCustomizationModule(myClient.AddOn, table);
            module.InsertOrUpdateAllRowsForFileAndCulture(AppDomain.CurrentDomain.BaseDirectory, typeof(D), CultureInfo.GetCultureInfo("en"));
            myClient.Run(() => { Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture; return new BxExtensionModules.TxTranslationCustomizationModule.TxTranslationCustomizationForm(myClient.AddOn, module); });
            string form = Regex.Match(myClient.Send("forms"), @"TxTrCust\S+").Value;
            string row = Regex.Match(myClient.Send("rows " + form + " rows"), @"(\d+) \| BxPPSLocalization\.D \| BXPSHIFTPLAN \|").Groups[1].Value;
            myClient.Send("setcell " + form + " rows text " + row + " Calendar" + myKey);
            myClient.Send("click " + form + " save");
            myClient.Send("close " + form);
            Assert.Contains("\"Calendar" + myKey + "\"", File.ReadAllText(table));
            File.Delete(table);
        }

        /// <summary>
        /// Job "translation customization" (BXPPSTCIm imports a CSV and reloads the language files, BXPPSTCEx exports):
        /// the imported text is what the add-on shows, and the export carries it.
        /// </summary>
        [Fact]
        public void ImportedTranslationIsShownAndExported()
        {
            var module = myApp.TranslationCustomizationModule;
            string table = module.TableFile, saved = File.Exists(table) ? File.ReadAllText(table) : null;
            string import = Path.Combine(Path.GetTempPath(), "tc-import-" + myKey + ".csv"), export = Path.Combine(Path.GetTempPath(), "tc-export-" + myKey + ".csv");
            File.WriteAllText(import, "StringTable;Culture;Key;UserCode;OriginalText;Text\n\"BxPPSLocalization.L\";\"\";\"Done\";\"\";\"Done\";\"Fertig " + myKey + "\"\n");
            try
            {
                module.ImportAllFromCSV(import);
                myApp.SetupResourceManagers();
                Assert.Equal("Fertig " + myKey, L.Done);

                module.ExportAllToCSV(export);
                Assert.Contains("\"Fertig " + myKey + "\"", File.ReadAllText(export));
            }
            finally
            {
                if (saved == null)
                    File.Delete(table);
                else
                    File.WriteAllText(table, saved);
                myApp.SetupResourceManagers();
            }
            Assert.NotEqual("Fertig " + myKey, L.Done);
        }

        /// <summary>Job "translate user tables and fields" (BXPPSTUUV): the descriptions of the add-on's fields and tables are written in the current language.</summary>
        [Fact]
        public void FieldDescriptionsAreWrittenAgain()
        {
            const string field = "SELECT [Descr] FROM [CUFD] WHERE [TableID] = '@BXPSHIFT' AND [AliasID] = 'BXPShift'";
            string expected;
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                expected = (string)tx.ExecuteScalar(field);
                tx.ExecuteSQL("UPDATE [CUFD] SET [Descr] = 'x' WHERE [TableID] = '@BXPSHIFT' AND [AliasID] = 'BXPShift'");
                tx.ExecuteSQL("UPDATE [OUTB] SET [Descr] = 'x' WHERE [TableName] IN ('BXPABSENCEREASONS', 'BXPSHIFTPLAN')");
                tx.Commit();
            }
            myApp.ChangeUTUDVFFDescriptions(BxPPSDataSets.BxPPSDataSet.Me.Tables, "done");
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, true))
            {
                Assert.Equal(expected, (string)tx.ExecuteScalar(field));
                // a table with a translation gets it, one without keeps the setup's description (not its raw name)
                Assert.Equal(D.BXPSHIFTPLAN, (string)tx.ExecuteScalar("SELECT [Descr] FROM [OUTB] WHERE [TableName] = 'BXPSHIFTPLAN'"));
                Assert.Equal("AbsenceReasons", (string)tx.ExecuteScalar("SELECT [Descr] FROM [OUTB] WHERE [TableName] = 'BXPABSENCEREASONS'"));
            }
        }

        /// <summary>Developer menu "link production order materials to operations" (BXPPSLPOMO): each material line refers to the operation line after it, and the operation line to the operation after it ("-" for the last one), never to itself.</summary>
        [Fact]
        public void MaterialsAreLinkedToTheFollowingOperation()
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myApp.DBConnectionParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            document.PlannedQuantity = 1;
            document.DueDate = new DateTime(2031, 12, 1);
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("UPDATE [WOR1] SET [U_BXPBxID] = CAST(@d * 10 + [LineNum] AS CHAR), [U_BXPOperationReference] = NULL, [U_BXPRowTy] = CASE WHEN [ItemCode] = 'WC-ASSY' THEN @o END WHERE [DocEntry] = @d",
                    "@d", docEntry, "@o", (int)BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation);
                tx.Commit();
            }

            myApp.ServiceManager.OpenBxPPSBSProductionOrder().FixProdOrderMaterialsAndOperationsChain(myApp, true, docEntry);

            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, true))
            {
                Assert.Equal(3, Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM [WOR1] WHERE [DocEntry] = @d AND [ItemCode] <> 'WC-ASSY' AND [U_BXPOperationReference] = CAST(@d * 10 + 3 AS CHAR)", "@d", docEntry)));
                Assert.Equal("-", (string)tx.ExecuteScalar("SELECT [U_BXPOperationReference] FROM [WOR1] WHERE [DocEntry] = @d AND [ItemCode] = 'WC-ASSY'", "@d", docEntry));
            }
        }

        /// <summary>Developer menu BXPPSTST4BERT (TestZoty314Stuff): the production order for item p1 is added through the DI API and SUCCESS shown.</summary>
        [Fact]
        public void BertTestAddsAProductionOrderForP1()
        {
            const string orders = "SELECT COUNT(*) FROM [OWOR] WHERE [ItemCode] = 'p1'";
            int before;
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                if (Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM [OITM] WHERE [ItemCode] = 'p1'")) == 0)
                    tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName], [PrcrmntMtd], [DfltWH], [InvntryUom]) VALUES ('p1', 'p1', 'M', '01', 'pcs')");
                before = Convert.ToInt32(tx.ExecuteScalar(orders));
                tx.Commit();
            }
            myClient.Run(() => { myClient.AddOn.TestZoty314Stuff(); return 0; });
            Assert.Contains("[smt_Success]: SUCCESS", myClient.Send("status"));
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, true))
                Assert.Equal(before + 1, Convert.ToInt32(tx.ExecuteScalar(orders)));
        }

        /// <summary>Job "MRP debug trace visualizer" (BXPPSMDTRV): a scenario run with the visual debug option on is replayed from its saved data,
        /// the first step showing the plan the run collected (the sales order of the product), ">>" the next step (its recommendation added).</summary>
        [Fact]
        public void DebugVisualizerShowsThePlanTheRunCollected()
        {
            var config = myClient.AddOn.ServiceManager.ConfigService;
            bool saved = config.MRP_ShowVisualDebugDialog;
            string product = "V" + myKey;
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName], [DfltWH], [InvntryUom]) VALUES (@p, @p, '01', 'pcs')", "@p", product);
                tx.Commit();
            }
            MRPRunJobTests.AddSalesOrderAndScenario(BxPPS_BLL.BxPPS_BLLModulesManager.Get(myApp.DBConnectionParams).GetBLLModule(), product, 2, product);
            int collected = -1;
            object stepped = null;
            try
            {
                config.MRP_ShowVisualDebugDialog = true;
                Assert.True(myClient.Run(() => myClient.AddOn.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(product, null,
                    new ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics(myClient.AddOn.DIApplication, false), null)));
                string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MRPDebugVisualizerParameters());
                myClient.Send("set " + form + " BXPPSMRPS " + product);
                // the dialog waits for its close: read its first step and close it as a user would
                var reader = new Thread(() =>
                {
                    System.Windows.Forms.Form dialog = null;
                    HostWithAddOn.Wait(() =>
                    {
                        foreach (System.Windows.Forms.Form open in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                            if (open is ValmeTor.BxPPSForms.WinFrm_MRPDebug) dialog = open;
                        return dialog != null;
                    }, 60, "no debug dialog");
                    dialog.Invoke((Action)(() =>
                    {
                        var steps = (System.Collections.IDictionary)dialog.GetType().GetField("myLogCache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
                        collected = ((System.Collections.IDictionary)steps[0]).Values.Cast<ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug.MRPDebugLogItem>().Count(i => i.ItemCode == product); // the planned orders of the company are in the run too
                        try
                        {
                            ((System.Windows.Forms.Button)dialog.GetType().GetField("myStepForwardButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog)).PerformClick();
                            stepped = ((System.Collections.IDictionary)steps[1]).Values.Cast<ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug.MRPDebugLogItem>().Count(i => i.ItemCode == product);
                        }
                        catch (Exception e) { stepped = e.Message; }
                        dialog.Close();
                    }));
                });
                reader.Start();
                myClient.Send("click " + form + " 1");
                reader.Join();
                myClient.Send("close " + form);
            }
            finally
            {
                config.MRP_ShowVisualDebugDialog = saved;
            }
            Assert.Equal(1, collected);
            Assert.Equal<object>(2, stepped);
        }

        /// <summary>
        /// Jobs "SRF file management" (BXPPSLDSRF switches, BXPPSRMSRFs removes the files): while on, the reasons form writes its
        /// SRF file, opens again from it and still saves its rows; removing the files removes it; while off no file is written.
        /// </summary>
        [Fact]
        public void FormIsSavedToAndLoadedFromItsSRFFileWhileSwitchedOn()
        {
            ValmeTor.ValmeTor app = myClient.AddOn;
            string file = Path.Combine(app.SRFDirectory, "BXPPSRsn.srf");
            bool load = app.LoadFromSRFWhenAvailable, save = app.SaveToSRF;
            Action menu = () => { app.LoadFromSRFWhenAvailable = !app.LoadFromSRFWhenAvailable; app.SaveToSRF = app.LoadFromSRFWhenAvailable; };
            BxLib.BxFormUI opened = null;
            Func<string> open = () => myClient.Open(() => opened = app.ServiceManager.UIFactory.NewFrm_Reasons());
            try
            {
                if (!app.LoadFromSRFWhenAvailable)
                    menu();
                app.RemoveSRFFiles();
                myClient.Send("close " + open());
                Assert.True(File.Exists(file));

                string form = open();
                Assert.True(opened.LoadedFromSRF);
                int last = myClient.LastRow(form, "9Reasn");
                myClient.Send("setcell " + form + " 9Reasn Code " + last + " S" + myKey);
                myClient.Send("setcell " + form + " 9Reasn Name " + last + " Cached" + myKey);
                myClient.Send("click " + form + " 1");
                myClient.Send("close " + form);
                Assert.Equal("Cached" + myKey, BxPPS_BLL.BxPPS_BLLModulesManager.Get(myApp.DBConnectionParams).GetBLLModule().ReasonCodeGetByCode(myApp.DBConnectionParams, "S" + myKey).Name);

                app.RemoveSRFFiles();
                Assert.False(File.Exists(file));
                menu();
                myClient.Send("close " + open());
                Assert.False(opened.LoadedFromSRF);
                Assert.False(File.Exists(file));
            }
            finally
            {
                app.LoadFromSRFWhenAvailable = load;
                app.SaveToSRF = save;
            }
        }
    }
}
