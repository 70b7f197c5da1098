/*
 * Checks the typed BxPPSDataSet: key lookups and duplicate keys, valid-value enums and their
 * stored codes, database names carried as extended properties, empty checks on rows and the lookup
 * that filters out work centers. Rows are filled inline with the Also helper before they are
 * added.
 */
using System;
using System.Data;
using BxPPSDataSets;
using Xunit;

public class BxPPSDataSetTests
{
    [Fact]
    public void KeysFindRowsAndRejectDuplicates()
    {
        var ds = new BxPPSDataSet();
        ds.WorkCenter.AddWorkCenterRow(ds.WorkCenter.NewWorkCenterRow().Also(r => { r.Code = "WC01"; r.Name = "Saw"; }));
        Assert.Equal("Saw", ds.WorkCenter.FindRowByCode("WC01").Name);
        Assert.Null(ds.WorkCenter.FindRowByCode("WC02"));
        // A second WC01 breaks the key on Code, and the table throws ConstraintException.
        Assert.Throws<ConstraintException>(() => ds.WorkCenter.AddWorkCenterRow(ds.WorkCenter.NewWorkCenterRow().Also(r => r.Code = "WC01")));

        var lines = ds.ProductionOrders_Lines;
        // Lines are keyed by document entry and line number together, so (7, 2) is found and (7,
        // 3) is not.
        lines.AddProductionOrders_LinesRow(lines.NewProductionOrders_LinesRow().Also(r => { r.DocumentAbsoluteEntrySBO = 7; r.LineNumberSBO = 2; r.ItemNoSBO = "M-1"; }));
        Assert.Equal("M-1", lines.FindRowByDocEntryAndLineNumber(7, 2).ItemNoSBO);
        Assert.Null(lines.FindRowByDocEntryAndLineNumber(7, 3));
    }

    [Fact]
    public void ValidValueRoundTripsThroughItsStoredCode()
    {
        Assert.Equal("R", BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Released));
        // another spelling of the same value stores the same code and reads back as the same value
        Assert.Equal("R", BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.ProdRel));
        Assert.Equal(BxPPSDataSet.VVProductionOrderStatusEnum.Released, BxPPSDataSet.VVProductionOrderStatus.ToEnum("R"));
        // Posting codes are stored as integers. The code of Job_Start reads back as Job_Start and
        // has the description Job Start. An unknown integer throws ArgumentOutOfRangeException,
        // while an unknown string code throws ArgumentException.
        int stored = BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start);
        Assert.Equal(BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start, BxPPSDataSet.VVPDCPostingCode.ToEnum(stored));
        Assert.Equal("Job Start", BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(stored));
        Assert.Throws<ArgumentOutOfRangeException>(() => BxPPSDataSet.VVPDCPostingCode.ToEnum(9999));
        Assert.Throws<ArgumentException>(() => BxPPSDataSet.VVProductionOrderStatus.ToEnum("X"));
    }

    [Fact]
    public void ColumnsCarryTheirDatabaseFieldsAndTypedValues()
    {
        // A table made by Me.NewItemsDataTable carries the OITM table name, and each column
        // carries its database field. ItemNameTrans has no database field.
        var items = BxPPSDataSet.Me.NewItemsDataTable();
        Assert.Equal("OITM", items.ExtendedProperties["DBTableName"]);
        Assert.Equal("ItemCode", items.ItemCodeSBOColumn.ExtendedProperties["DBColumnName"]);
        Assert.False(BxPPSDataSet.Me.ProductionOrders.ItemNameTransColumn.ExtendedProperties.ContainsKey("DBColumnName"));

        var row = items.NewItemsRow();
        row.ItemCodeSBO = "A1";
        row.ItemRole = BxPPSDataSet.VVItemRoleEnum.Operation;
        items.AddItemsRow(row);
        Assert.Equal(BxPPSDataSet.VVItemRoleEnum.Operation, items.FindByItemCodeSBO("A1").ItemRole);
        // The checksum over the database fields is 32 characters long.
        Assert.Equal(32, BxPPSDataSet.Me.DBFieldCheckSum.Length);
    }

    [Fact]
    public void EmptyChecksTreatNullBlankAndZeroAsEmpty()
    {
        var t = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
        var row = t.NewOrderRecomTopOrderLinesReferenceRow();
        t.AddOrderRecomTopOrderLinesReferenceRow(row);
        // The empty check is true for an unset value and for 0, and false for 12.
        Assert.True(row.IsProductionOrderDocEntryEmpty());
        row.ProductionOrderDocEntry = 0;
        Assert.True(row.IsProductionOrderDocEntryEmpty());
        row.ProductionOrderDocEntry = 12;
        Assert.False(row.IsProductionOrderDocEntryEmpty());
    }

    [Fact]
    public void EmptyIntegerCopiedFromARowStaysEmpty()
    {
        var row = new BxPPSDataSet.ResourceFeatureDataTable().NewResourceFeatureRow();
        row.FeatureLimitExt = row.FeatureLimitExt;   // read as the null integer, as the work center features grid copies it before a save
        Assert.True(row.IsFeatureLimitExtNull());
    }

    [Fact]
    public void RequirementsOtherThanWorkCenters()
    {
        var t = new BxPPSDataSet.OperationResourceRequirementsDataTable();
        t.AddOperationResourceRequirementsRow(t.NewOperationResourceRequirementsRow().Also(r => { r.Code = "1"; r.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter; }));
        t.AddOperationResourceRequirementsRow(t.NewOperationResourceRequirementsRow().Also(r => { r.Code = "2"; r.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.rtTool; }));
        // Returns a table that holds only the rows whose type is not WorkCenter; here that is just
        // the tool row, code 2.
        var others = t.FindRowsByResourceTypeNotWorkCenter();
        Assert.Single(others.Rows);
        Assert.Equal("2", others[0].Code);
    }
}

static class RowExtensions
{
    /// <summary>
    /// Runs the setter on the row and returns the same row, so a new row can be filled and added in
    /// one expression.
    /// </summary>
    public static T Also<T>(this T row, Action<T> set) { set(row); return row; }
}
