// Stand-in for the enumerations of the SAP Business One DI API (SAPbobsCOM); members the callers name.

namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        oBusinessPartners = 2, oItems = 4, oUsers = 12, oInvoices = 13, oPurchaseInvoices = 18, oOrders = 17,
        oPurchaseOrders = 22, oQuotations = 23, oItemGroups = 52, oInventoryGenEntry = 59, oProductTrees = 66,
        oDrafts = 112, oPurchaseDeliveryNotes = 20, oPurchaseReturns = 21, oInventoryGenExit = 60, oStockTransfer = 67, oPurchaseQuotations = 540000006,
        oUserFields = 152, oUserTables = 153, oEmployeesInfo = 171, oProductionOrders = 202, BoRecordset = 300,
        oDeliveryNotes = 15, oPurchaseRequest = 1470000113
    }
    public enum BoWfTransOpt { wf_Commit = 0, wf_RollBack = 1 }
    /// <summary>Client releases a feature check names.</summary>
    public enum BoSuppSysInfo { ssiSAPBusinessOne90 = 900000 }
    public enum BoYesNoEnum { tNO = 0, tYES = 1 }
    public enum BoStatus { bost_Open = 0, bost_Close = 1, bost_Paid = 2, bost_Delivered = 3 }
    public enum BoProductionOrderStatusEnum { boposPlanned = 0, boposReleased = 1, boposClosed = 2, boposCancelled = 3 }
    public enum BoProductionOrderTypeEnum { bopotStandard = 0, bopotSpecial = 1, bopotDisassembly = 2 }
    public enum ProductionItemType { pit_Item = 4, pit_Resource = 290, pit_Text = -18 }
    public enum BoItemTreeTypes { iNotATree = 0, iAssemblyTree = 1, iSalesTree = 2, iProductionTree = 3, iTemplateTree = 4, iIngredient = 5 }
    public enum BoIssueMethod { im_Backflush = 0, im_Manual = 1 }
    public enum BoProcurementMethod { bom_Buy = 66, bom_Make = 77 }
    public enum BoPlanningSystem { bop_MRP = 77, bop_None = 78 }
    public enum BoInventorySystem { bis_Standard = 0, bis_MovingAverage = 1, bis_FIFO = 2 }
    public enum BoFieldTypes { db_Alpha = 0, db_Memo = 1, db_Numeric = 2, db_Date = 3, db_Float = 4 }
    public enum BoFldSubTypes { st_None = 0, st_Address = 63, st_Phone = 35, st_Time = 84, st_Rate = 82, st_Sum = 83, st_Price = 80, st_Quantity = 81, st_Percentage = 37, st_Measurement = 77, st_Link = 66, st_Image = 73 }
    public enum BoDateTemplate { dt_DDMMYY = 0, dt_DDMMCCYY = 1, dt_MMDDYY = 2, dt_MMDDCCYY = 3, dt_CCYYMMDD = 4, dt_DDMonthYYYY = 5 }
    public enum BoUTBTableType { bott_NoObject = 0, bott_MasterData = 1, bott_MasterDataLines = 2, bott_Document = 3, bott_DocumentLines = 4, bott_NoObjectAutoIncrement = 5 }
    public enum BoDataServerTypes { dst_MSSQL = 1, dst_DB_2 = 2, dst_SYBASE = 3, dst_MSSQL2005 = 4, dst_MAXDB = 5, dst_MSSQL2008 = 6, dst_MSSQL2012 = 7, dst_MSSQL2014 = 8, dst_HANADB = 9, dst_MSSQL2016 = 10, dst_MSSQL2017 = 11, dst_MSSQL2019 = 15 }
}
