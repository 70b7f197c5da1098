// Costing (MaCC): the grid of the calculation result forms. It shows one of the result tables and
// opens what a linked cell names: the add-on's own records (schemas, work centers, resource
// features, manufacturing operations) and the trace of a traced result; items, bills of
// materials and profit centers are linked by the client itself.
using System.Collections.Generic;
using System.Data;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;
using BxLib;
using BxPPSBLLModules.MaCC;
using SAPbouiCOM;
using ValmeTor.BxPPSForms.MaCC;

namespace ValmeTor.BxPPSForms
{
    public class Grd_MaCCCalculationResult : BxGridDA
    {
        /// <summary>What a linked column's value names.</summary>
        public enum LinkType
        {
            Item,
            ProductTree,
            PriceSchema,
            CostSchema,
            WorkCenter,
            ProfitCenter,
            ResourceFeature,
            ManufacturingOperation,
            ProductTreeOperation,
            ExpressionForDebug
        }

        private readonly Dictionary<string, LinkType> myLinks = new Dictionary<string, LinkType>();
        private DataTable myData;

        public Grd_MaCCCalculationResult(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
            : base(app, parent, layoutConditions, uid, rows)
        {
        }

        protected new ValmeTor App { get { return (ValmeTor)base.App; } }

        /// <summary>The production order and the product of the rows shown (for the cost types of a structure line).</summary>
        public string ProductionOrder { get; set; }
        public string ProductTree { get; set; }
        /// <summary>Whether the structure line shown is the product's header line.</summary>
        public bool IsSelectedByHeader { get; set; }

        public int ToPane
        {
            get { return Item.ToPane; }
            set { Item.ToPane = value; }
        }

        public BxGridColumn AddColumnForLinkedDataColumn(DataColumn column, LinkType linkType)
        {
            BoLinkedObject linkedObject;
            switch (linkType)
            {
                case LinkType.Item: linkedObject = BoLinkedObject.lf_Items; break;
                case LinkType.ProductTree: linkedObject = BoLinkedObject.lf_ProductTree; break;
                case LinkType.ProfitCenter: linkedObject = BoLinkedObject.lf_ProfitCenter; break;
                case LinkType.ProductTreeOperation: linkedObject = BoLinkedObject.lf_None; break;
                default: linkedObject = BoLinkedObject.lf_UserDefinedObject; break;
            }
            BxGridColumn gridColumn = AddColumnForDataColumn(column, linkedObject);
            myLinks[gridColumn.UniqueID] = linkType;
            return gridColumn;
        }

        /// <summary>Maps the grid's columns to the table's before rows are loaded or read.</summary>
        public void MapColumns(DataTable table)
        {
            CalculateDataColumnMappings(table);
        }

        /// <summary>Shows the table's rows (the grid keeps the table to find a row's trace).</summary>
        public void SetData(DataTable table)
        {
            myData = table;
            LoadFromDataTable(table, true);
        }

        /// <summary>Adds a row to the table for each grid row.</summary>
        public void GetData(DataTable table)
        {
            SaveToDataTable(table);
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
            LinkType linkType;
            if (!eventData.BeforeAction || eventData.Row < 0 || eventData.Row >= RowCount || !myLinks.TryGetValue(eventData.ColUID, out linkType))
                return;
            string key = GetValueString(eventData.ColUID, eventData.Row);
            switch (linkType)
            {
                case LinkType.CostSchema: App.ServiceManager.UIFactory.NewFrm_MaCCCostSchema(key); break;
                case LinkType.PriceSchema: App.ServiceManager.UIFactory.NewFrm_MaCCPriceSchema(key); break;
                case LinkType.WorkCenter: App.ServiceManager.UIFactory.NewFrm_WorkCenter(key); break;
                case LinkType.ResourceFeature: App.ServiceManager.UIFactory.NewFrm_ResourceFeature(key); break;
                case LinkType.ManufacturingOperation: App.ServiceManager.UIFactory.NewFrm_ManufacturingOperation(key); break;
                case LinkType.ExpressionForDebug:
                    CalcExpressionDebugger debugger = myData == null || eventData.Row >= myData.Rows.Count ? null : CalcExpressionDebugger.Find(myData.Rows[eventData.Row]["Code"] as string);
                    if (debugger == null)
                        App.ShowBlueText(BxPPSLocalization.L.NoRowSelected);
                    else
                        new Frm_MaCCCalculationResultDebug(App, debugger);
                    break;
                default:
                    return;
            }
            bubbleEvent.Value = false;
        }
    }
}
