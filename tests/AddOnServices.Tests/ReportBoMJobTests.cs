using System;
using System.Linq;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.ObneTecForms;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>BoM tree (drag-and-relate PPSBoMTree) and BoM usage (PPSBoMUsage): the node structures UC_BoMTreeView and UC_BoMUsage fill their trees from.</summary>
    [Collection(ClientConsole.Collection)]
    public class ReportBoMJobTests : IClassFixture<ReportAddOn>
    {
        private readonly ReportAddOn my;
        private readonly ClientConsole myClient;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        public ReportBoMJobTests(ReportAddOn addOn, ClientConsole client)
        {
            my = addOn;
            myClient = client;
            // G is made of 2 A; A and B are each made of the material M (3 and 5)
            foreach (string code in new[] { "M", "A", "B", "G" })
                my.NewItem(code + myKey, 0);
            my.NewTree("A" + myKey, Tuple.Create("M" + myKey, 3.0));
            my.NewTree("B" + myKey, Tuple.Create("M" + myKey, 5.0));
            my.NewTree("G" + myKey, Tuple.Create("A" + myKey, 2.0));
        }

        [Fact]
        public void BoMTreeMultipliesTheQuantitiesDownTheLevels()
        {
            ObneTecBoMTreeViewNode tree = new ObneTecBoMTreeViewNode((ValmeTor.BxPPSIDICore)my.App.DIApplication, "G" + myKey);

            ObneTecBoMTreeViewNode a = tree.Nodes.Single();
            ObneTecBoMTreeViewNode m = a.Nodes.Single();
            Assert.Equal("A" + myKey, a.ItemCode);
            Assert.Equal("M" + myKey, m.ItemCode);
            Assert.Equal(new[] { 2m, 6m }, new[] { a.Quantity, m.Quantity });
        }

        /// <summary>The BoM tree form of a BoM for 2 pieces with a sub-BoM for 2 shows the quantities for one piece (it showed 3.00 and 5.00 for 1.50 and 2.50).</summary>
        [Fact]
        public void BoMTreeFormShowsTheQuantitiesForOnePieceOfBoMsForTwo()
        {
            my.NewItem("P" + myKey, 0);
            my.NewTree("P" + myKey, Tuple.Create("A" + myKey, 3.0), Tuple.Create("B" + myKey, 5.0));
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(my.Params, false))
            {
                tx.ExecuteSQL("UPDATE OITT SET Qauntity = 2 WHERE Code IN (@p, @b)", "@p", "P" + myKey, "@b", "B" + myKey);
                tx.Commit();
            }
            BxLib.TxUserControlForm<UC_BoMTreeView> view = null;
            string form = myClient.Open(() => view = new BxLib.TxUserControlForm<UC_BoMTreeView>(myClient.AddOn, BxLib.BxFormBorderStyle.None, "BXPBOMTVEx", BxPPSLocalization.L.BOMTreeView, 500, 750, new object[] { "P" + myKey, false }));
            string[] quantities = myClient.Run(() => view.Control.Tree.Nodes[0].Nodes.SelectMany(n => new[] { n }.Concat(n.Nodes)).Select(n => n.GetText(UC_BoMTreeView.COLID_Quantity)).ToArray());
            myClient.Send("close " + form);
            // A 3 / 2, its M 3 per A; B 5 / 2, its M 5 / 2 per B
            Assert.Equal(new[] { "1.50", "4.50", "2.50", "6.25" }, quantities);
        }

        [Fact]
        public void BoMUsageFindsTheParentsOfTheComponentUpToTheTop()
        {
            BxPPSBoMUsageNode usage = new BxPPSBoMUsageNode(my.App, "M" + myKey);

            Assert.Equal(new[] { "A" + myKey, "B" + myKey }, usage.Nodes.Select(n => n.ItemCode));
            Assert.Equal("G" + myKey, usage.Nodes[0].Nodes.Single().ItemCode);
            Assert.Empty(usage.Nodes[1].Nodes);
        }

        /// <summary>A node of the BoM usage stands for the parent that uses the component: it shows the parent's unit and procurement method (it showed the component's).</summary>
        [Fact]
        public void BoMUsageNodeShowsTheUnitAndProcurementOfTheParent()
        {
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(my.Params, false))
            {
                tx.ExecuteSQL("UPDATE OITM SET InvntryUom = 'box', PrcrmntMtd = 'M' WHERE ItemCode = @a", "@a", "A" + myKey);
                tx.ExecuteSQL("UPDATE OITM SET InvntryUom = 'kg', PrcrmntMtd = 'B' WHERE ItemCode = @m", "@m", "M" + myKey);
                tx.Commit();
            }
            BxPPSBoMUsageNode a = new BxPPSBoMUsageNode(my.App, "M" + myKey).Nodes[0];

            Assert.Equal("A" + myKey, a.ItemCode);
            Assert.Equal("box", a.UoM);
            Assert.Equal(BxPPSDataSets.BxPPSDataSet.VVProcurementMethodEnum.Manufacture, a.ProcurementMethod);
        }
    }
}
