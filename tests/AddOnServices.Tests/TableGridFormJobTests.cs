/*
 * Drives the reasons grid form through the shared client console with text commands (setcell,
 * click, rows, select, menu, close), then checks each outcome by reading the reason table through
 * the business logic module rather than the form. Each test opens its own form, types into the row
 * that LastRow returns, presses button 1 and closes the form at the end. Codes and names carry a
 * per-test key so that rows from other tests or runs cannot match.
 */
using System;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// The grid forms on Frm_TableGridBase (reason codes BXPPSReasons, work-center features, MaCC cost types and intermediate
    /// costs) as the client sends them: typing into the grid puts the form into update mode, button 1 saves the rows.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class TableGridFormJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own key: the first 10
        /// of the 32 hex digits of a fresh GUID.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public TableGridFormJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
        }

        [Fact]
        public void ReasonsFormRefusesARowWithoutNameAndSavesTheTypedRows()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_Reasons());
            // LastRow gives the row index to type into. The save error names that row as last + 1,
            // so index 4 would be reported as row 5.
            int last = myClient.LastRow(form, "9Reasn");
            myClient.Send("setcell " + form + " 9Reasn Code " + last + " A" + myKey);
            Assert.Contains("[smt_Error]: " + L.NameCannotBeEmptyInRowFormat(last + 1), myClient.Send("click " + form + " 1"));
            // The refused save must leave nothing stored under the typed code.
            Assert.Null(BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().ReasonCodeGetByCode(myParams, "A" + myKey));

            myClient.Send("setcell " + form + " 9Reasn Name " + last + " Late" + myKey);
            myClient.Send("click " + form + " 1");
            Assert.Equal("Late" + myKey, BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().ReasonCodeGetByCode(myParams, "A" + myKey).Name);
            myClient.Send("close " + form);
        }

        /// <summary>A row deleted alone (Delete Row, 1293) puts the form into update mode: button 1 removes it from the table.</summary>
        [Fact]
        public void ReasonsFormStoresADeletedRow()
        {
            BxPPSBLLModules.BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_Reasons());
            int last = myClient.LastRow(form, "9Reasn");
            myClient.Send("setcell " + form + " 9Reasn Code " + last + " D" + myKey);
            myClient.Send("setcell " + form + " 9Reasn Name " + last + " Gone" + myKey);
            myClient.Send("click " + form + " 1");
            Assert.NotNull(module.ReasonCodeGetByCode(myParams, "D" + myKey));

            // Each line of the rows output holds pipe-separated cells, and the first cell is the
            // row index that select expects. If no line holds the code, row is null and the next
            // line throws.
            string row = Array.Find(myClient.Send("rows " + form + " 9Reasn").Split('\n'), r => r.Contains("| D" + myKey + " |"));
            myClient.Send("select " + form + " 9Reasn " + row.Split('|')[0].Trim());
            myClient.Send("menu 1293");
            myClient.Send("click " + form + " 1");
            Assert.Null(module.ReasonCodeGetByCode(myParams, "D" + myKey));
            myClient.Send("close " + form);
        }
    }
}
