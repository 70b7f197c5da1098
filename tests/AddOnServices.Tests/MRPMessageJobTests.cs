using System;
using System.IO;
using BxDALforADONET;
using BXSRFTools;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Message-board commands RunMRP (J10) and RunMRPSim (J95): a message on the client's board for the add-on runs the
    /// BX MRP of a scenario (a bill with the resource line WC-ASSY, a sales order) and is answered with its Done reply.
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

        /// <summary>A product of FRAME and the resource line WC-ASSY (repaired as the BoM repair does), ordered by C1000, and a BX MRP scenario of it.</summary>
        private string AddScenario()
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
            MRPRunJobTests.AddSalesOrderAndScenario(myClient.AddOn.BLLModulesManager.GetBLLModule(), product, 3, product);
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
            string scenario = AddScenario();
            BXBoardMessage answer = Answer(ValmeTor.ValmeTor.MSGCODE_RUNMRP, ValmeTor.ValmeTor.MSGPARM_SCENARIO, scenario, ValmeTor.ValmeTor.MSGPARM_REQUESTANSWER, "true");
            Assert.Equal(ValmeTor.ValmeTor.MSGCODE_RUNMRPDONE, answer.Code);
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                Assert.Equal(3m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(Quantity) FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @p", "@p", scenario)));
        }

        [Fact]
        public void RunMRPSimIsAnsweredDoneWithTheRelationsFile()
        {
            string scenario = AddScenario();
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
    }
}
