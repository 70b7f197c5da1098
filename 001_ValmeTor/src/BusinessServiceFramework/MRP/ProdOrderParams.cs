using System;
using System.Collections.Generic;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules.QueryParamClasses
{
    /// <summary>
    /// The filter of a production order query (ProdOrdersQueryFilterWithLines): date range (of the
    /// date chosen by DateType), product, document number, series, sales order and project
    /// ranges, the statuses to include, item group, MTO scenario, custom code, explicit document
    /// entries/numbers, extra SQL conditions, sorting and what to load with the orders. Unset
    /// values do not filter.
    /// </summary>
    public class ProdOrderParams
    {
        public DateTime DateFrom = BxCoreUtility.NULL_Date;
        public DateTime DateTo = BxCoreUtility.NULL_Date;
        public BxPPSDataSet.ProductionOrdersRow.DateTypeEnum DateType = BxPPSDataSet.ProductionOrdersRow.DateTypeEnum.DueDate;
        public string ProductCodeFrom;
        public string ProductCodeTo;
        public int ProductionOrderFrom = BxCoreUtility.NULL_Int;
        public int ProductionOrderTo = BxCoreUtility.NULL_Int;
        public int SeriesFrom = BxCoreUtility.NULL_Int;
        public int SeriesTo = BxCoreUtility.NULL_Int;
        public int SalesOrderFrom = BxCoreUtility.NULL_Int;
        public int SalesOrderTo = BxCoreUtility.NULL_Int;
        public string ProjectCodeFrom;
        public string ProjectCodeTo;
        public bool IsPlanned;
        public bool IsReleased;
        public bool IsCancelled;
        public bool IsClosed;
        public bool OnlyErrors;
        public bool SortByItemCode;
        public bool SortByItemDescription;
        public string AdditionalFilters;
        public int ItemGroup = BxCoreUtility.NULL_Int;
        public List<int> DocEntriesFilter;
        public List<int> DocNumbersFilter;
        public string MTOScenario;
        public string CustomCode;
        public bool HideSubassemblyOrders;
        public bool ShowPmxData;
        public bool WithLines;
    }
}
