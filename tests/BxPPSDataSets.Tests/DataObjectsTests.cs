/*
 * Checks the data objects built from BxPPSDataSet rows. The first test writes one order, with one
 * operation line, its operation and a tool requirement, to an XML file. It reads the file into a
 * fresh data set, links the read rows by hand and loads the orders as objects, which keep those
 * links. The second test checks that saving objects back to a table keeps each object's row state.
 */
using System.IO;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

public class DataObjectsTests
{
    // The MRP request with virtual production orders: the orders come as a data set XML file, the
    // rows are linked (order -> lines -> operation -> requirements) and loaded as data objects.
    [Fact]
    public void VirtualProductionOrdersFileLoadsAsObjectsWithTheirLinesAndOperations()
    {
        var ds = new BxPPSDataSet();
        var po = ds.ProductionOrders.NewProductionOrdersRow();
        // The planned quantity 4 and the line's base quantity 2 feed the recalculation at the end.
        po.AbsoluteEntrySBO = 11; po.ItemNoSBO = "P-1"; po.PlannedQuantitySBO = 4m; po.BeginTime = new BxLibCore.BxTime(7, 30);
        ds.ProductionOrders.AddProductionOrdersRow(po);
        var line = ds.ProductionOrders_Lines.NewProductionOrders_LinesRow();
        line.DocumentAbsoluteEntrySBO = 11; line.LineNumberSBO = 0; line.BxID = "OP1"; line.BaseQuantitySBO = 2m;
        line.RowType = BxPPSDataSet.VVBOMRowTypeEnum.Operation;
        ds.ProductionOrders_Lines.AddProductionOrders_LinesRow(line);
        var op = ds.ProductionOrderOperation.NewProductionOrderOperationRow();
        op.Code = "OP1";
        ds.ProductionOrderOperation.AddProductionOrderOperationRow(op);
        var req = ds.ProductionOrderOperationResourceRequirements.NewProductionOrderOperationResourceRequirementsRow();
        // The type is stored as Tool but found below as rtTool, so both spellings name the same
        // type.
        req.Code = "R1"; req.ProductionOrderOperationID = "OP1"; req.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.Tool;
        ds.ProductionOrderOperationResourceRequirements.AddProductionOrderOperationResourceRequirementsRow(req);
        // GetTempFileName creates an empty file, which WriteXml overwrites. The file is deleted
        // right after reading.
        string file = Path.GetTempFileName();
        ds.WriteXml(file);

        var read = new BxPPSDataSet();
        read.ReadXml(file);
        File.Delete(file);
        var order = read.ProductionOrders[0];
        // The links the objects need are set on the read rows here: the order gets its line list,
        // the line gets its operation, and the operation gets a table of its own holding a copy of
        // the requirement.
        order.ProductionOrders_Lines = new System.Collections.Generic.List<BxPPSDataSet.ProductionOrders_LinesRow> { read.ProductionOrders_Lines[0] };
        var operation = read.ProductionOrderOperation[0];
        read.ProductionOrders_Lines[0].ProductionOrdersOperation = operation;
        operation.ResourceRequirements = read.NewProductionOrderOperationResourceRequirementsDataTable();
        operation.ResourceRequirements.ImportRow(read.ProductionOrderOperationResourceRequirements[0]);

        var orders = new BxPPSDataObjectSet.ProductionOrdersObjectList();
        orders.LoadFromDataTableWithAllProperties(read.ProductionOrders);

        var loaded = orders.FindByDocEntry(11);
        // BeginTime prints zero-padded, so 7, 30 gives 07:30.
        Assert.Equal("07:30", loaded.BeginTime.ToString());
        var loadedLine = loaded.ProductionOrders_Lines.Find(l => l.BxID == "OP1");
        Assert.Equal(BxPPSDataSet.VVBOMRowTypeEnum.Operation, loadedLine.RowType);
        Assert.Equal("R1", loadedLine.ProductionOrdersOperation.ResourceRequirements.FindFirstRowByOperationIDAndResourceType("OP1", BxPPSDataSet.VVOperationResourceTypeEnum.rtTool).Code);
        // Only a tool requirement exists, so the work-center lookup gives null.
        Assert.Null(loadedLine.ProductionOrdersOperation.ResourceRequirements.FindRowByResourceTypeWorkCenter());

        // Recalculate uses the order: 4 planned × 2 base quantity = 8.
        loadedLine.Recalculate(loaded);
        Assert.Equal(8m, loadedLine.PlannedQuantitySBO);
    }

    [Fact]
    public void SavingKeepsTheStateOfEachObject()
    {
        var table = new BxPPSDataSet.MaCCPriceSchemaDataTable();
        var list = new BxPPSDataObjectSet.MaCCPriceSchemaObjectList
        {
            new BxPPSDataObjectSet.MaCCPriceSchemaObjectRow { Code = "A", RowState = System.Data.DataRowState.Added },
            new BxPPSDataObjectSet.MaCCPriceSchemaObjectRow { Code = "B", RowState = System.Data.DataRowState.Modified },
            new BxPPSDataObjectSet.MaCCPriceSchemaObjectRow { Code = "C", RowState = System.Data.DataRowState.Deleted },
        };
        // Rows land in list order, each with the state of its object, including Deleted.
        list.SaveToDataTableWithAllProperties(table);
        Assert.Equal(System.Data.DataRowState.Added, table.Rows[0].RowState);
        Assert.Equal(System.Data.DataRowState.Modified, table.Rows[1].RowState);
        Assert.Equal(System.Data.DataRowState.Deleted, table.Rows[2].RowState);
    }
}
