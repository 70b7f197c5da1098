using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BXSRFTools;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Message-board commands RunMRP (J10) and RunMRPSim (J95): a message on the client's board for the add-on runs the
    /// BX MRP of a scenario saved in the client's MRP wizard (a bill with the resource line WC-ASSY, a sales order) and is
    /// answered with its Done reply; the wizard's own BX MRP run (J10) of such a scenario.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class MRPMessageJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;
        private readonly BxDALInterfaces.BxDBConnectionParams myParams;

        public MRPMessageJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myParams = db.Params;
        }

        /// <summary>
        /// A product of FRAME and the resource line WC-ASSY (repaired as the BoM repair does), ordered by C1000, and a scenario
        /// saved in the MRP wizard (menu 4370: name, dates over 60 days, the product's code as the items' range, Save Scenario 77)
        /// named as the product; the wizard stays open.
        /// </summary>
        private string AddScenario(out string wizard)
        {
            string product = "M" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [OITT] ([Code], [TreeType], [Qauntity]) VALUES (@p, 'P', 1)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity]) VALUES (@p, 0, 0, 'FRAME', 1)", "@p", product);
                tx.ExecuteSQL("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [Type]) VALUES (@p, 1, 1, 'WC-ASSY', 1, 290)", "@p", product);
                tx.Commit();
            }
            bool modified = false;
            myClient.AddOn.BLLModulesManager.GetBLLModule().ProductTreeRepairIfBroken(myParams, product, "treeviewimg", ref modified);
            MRPRunJobTests.AddSalesOrderAndScenario(myClient.AddOn.BLLModulesManager.GetBLLModule(), product, 3, null);
            wizard = Regex.Match(myClient.Send("menu 4370"), @"form opened: (F_\d+)").Groups[1].Value;
            myClient.Send("set " + wizard + " 6 " + product);
            myClient.Send("set " + wizard + " 10 " + DateTime.Today.ToString("yyyyMMdd"));
            myClient.Send("set " + wizard + " 11 " + DateTime.Today.AddDays(60).ToString("yyyyMMdd"));
            myClient.Send("set " + wizard + " ItmFrom " + product);
            myClient.Send("set " + wizard + " ItmTo " + product);
            myClient.Send("click " + wizard + " 77");
            return product;
        }

        /// <summary>Puts the message on the board as another add-on does and waits for the add-on's answer to it.</summary>
        private BXBoardMessage Answer(string code, params string[] data)
        {
            BXMessageBoard board = myClient.AddOn.MessageBoard;
            myClient.Run(() => { board.SendMessage(new BXBoardMessage(code, "test", ValmeTor.ValmeTor.MSGDEST_BXPPS, "TEST", data)); return true; });
            BXBoardMessage answer = null;
            HostWithAddOn.Wait(() => (answer = myClient.Run(() => board.GetMessage())) != null && answer.Code != code, 300, "no answer on the board");
            Assert.Equal("TEST", answer.Destination);
            return answer;
        }

        [Fact]
        public void RunMRPIsAnsweredDone()
        {
            string scenario = AddScenario(out string wizard);
            myClient.Send("close " + wizard);
            BXBoardMessage answer = Answer(ValmeTor.ValmeTor.MSGCODE_RUNMRP, ValmeTor.ValmeTor.MSGPARM_SCENARIO, scenario, ValmeTor.ValmeTor.MSGPARM_REQUESTANSWER, "true");
            Assert.Equal(ValmeTor.ValmeTor.MSGCODE_RUNMRPDONE, answer.Code);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(3m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(Quantity) FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @p", "@p", scenario)));
        }

        [Fact]
        public void RunMRPSimIsAnsweredDoneWithTheRelationsFile()
        {
            string scenario = AddScenario(out string wizard);
            myClient.Send("close " + wizard);
            BXBoardMessage answer = Answer(ValmeTor.ValmeTor.MSGCODE_RUNMRPSIMULATION, ValmeTor.ValmeTor.MSGPARM_SCENARIO, scenario,
                ValmeTor.ValmeTor.MSGPARM_MRPFORCERELATIONSCOMPUTATION, "true", ValmeTor.ValmeTor.MSGPARM_REQUESTANSWER, "true");
            Assert.Equal(ValmeTor.ValmeTor.MSGCODE_RUNMRPSIMULATIONDONE, answer.Code);
            string file = null;
            foreach (BXBoardMessage.KeyValue keyValue in answer.Data)
                if (keyValue.Key == ValmeTor.ValmeTor.MSGPARM_MRPRECOMMENDATIONRELATIONSFILENAME) file = keyValue.Value;
            // the recommendation for the sales order's 3 pieces, related to the order
            Assert.Contains("<TopOrderType>13</TopOrderType>", File.ReadAllText(file));
            Assert.Contains("<Quantity>3</Quantity>", File.ReadAllText(file));
        }

        /// <summary>
        /// The wizard's Run with the BX MRP option (on the confirmation pane 6) stores the option on the scenario and
        /// stops at the licence check; what it runs after the check shows the results, whose form closes.
        /// </summary>
        [Fact]
        public void WizardRunWithBXMRPShowsTheResults()
        {
            string scenario = AddScenario(out string wizard);
            for (int pane = 1; pane < 6; pane++) myClient.Send("click " + wizard + " 75");
            if (!myClient.Send("items " + wizard).Contains("U_BXPBXMRP  it_CHECK_BOX = checked")) myClient.Send("click " + wizard + " U_BXPBXMRP");
            Assert.Contains("not licensed", myClient.Send("click " + wizard + " 3"));
            myClient.Send("close " + wizard);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal("Y", tx.ExecuteScalar("SELECT U_BXPBXMRP FROM OMRP WHERE MRPScenarioCode = @s", "@s", scenario));

            myClient.Run(() => { myClient.AddOn.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(myClient.AddOn, scenario, false); return true; });
            string results = null;
            HostWithAddOn.Wait(() => (results = myClient.Run(() => Enumerable.Range(0, myClient.AddOn.SBOApplication.Forms.Count)
                .Select(i => myClient.AddOn.SBOApplication.Forms.Item(i)).Where(f => f.TypeEx == "BXPMRP3" && f.Visible).Select(f => f.UniqueID).FirstOrDefault())) != null, 120, "no MRP results");
            Assert.DoesNotContain("existing relations", myClient.Send("close " + results));
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(3m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(Quantity) FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @p", "@p", scenario)));
        }
    }
}
