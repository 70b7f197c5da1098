using System;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPS_BLL;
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

        public BillOfMaterialsFormJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
        }

        /// <summary>Button 1 adds the BoM through the client; the add-on's handlers give its line a BxID and raise no error.</summary>
        [Fact]
        public void BoMAddedOnTheFormIsStoredWithItsLineIDs()
        {
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom) VALUES (@i, @i, 'M', '01', 'pcs')", "@i", myKey);
                tx.Commit();
            }
            myClient.Send("menu 4353");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 672").Groups[1].Value;
            myClient.Send("set " + form + " 4 " + myKey);
            myClient.Send("setcell " + form + " 3 1 1 SCREW");
            myClient.Send("setcell " + form + " 3 2 1 4");
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
            {
                System.Data.DataTable lines = tx.Query("SELECT Code, Quantity, U_BXPBxID FROM ITT1 WHERE Father = @p", "@p", myKey);
                Assert.Equal("SCREW 4", lines.Rows[0][0] + " " + Convert.ToDecimal(lines.Rows[0][1]).ToString("0"));
                Assert.True(Convert.ToInt32(lines.Rows[0][2]) > 0);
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
    }
}
