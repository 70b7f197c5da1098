using System;
using System.Linq;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.ObneTecForms;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>BoM tree (drag-and-relate PPSBoMTree) and BoM usage (PPSBoMUsage): the node structures UC_BoMTreeView and UC_BoMUsage fill their trees from.</summary>
    public class ReportBoMJobTests : IClassFixture<ReportAddOn>
    {
        private readonly ReportAddOn my;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        public ReportBoMJobTests(ReportAddOn addOn)
        {
            my = addOn;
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

        [Fact]
        public void BoMUsageFindsTheParentsOfTheComponentUpToTheTop()
        {
            BxPPSBoMUsageNode usage = new BxPPSBoMUsageNode(my.App, "M" + myKey);

            Assert.Equal(new[] { "A" + myKey, "B" + myKey }, usage.Nodes.Select(n => n.ItemCode));
            Assert.Equal("G" + myKey, usage.Nodes[0].Nodes.Single().ItemCode);
            Assert.Empty(usage.Nodes[1].Nodes);
        }
    }
}
