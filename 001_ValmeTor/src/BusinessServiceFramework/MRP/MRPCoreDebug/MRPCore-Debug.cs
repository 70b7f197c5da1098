/*
 * Message objects for an MRP debug log, layered by inheritance: a remove carries an ID, an update
 * adds date, quantity and tool tip, an add adds item code and log type, and a log item adds X, Y
 * and a new flag. A log item is created from an add message, refreshed in place from an update
 * message and copied with CloneItem.
 */
using BxLibCore;
using ValmeTor.BusinessObjectFramework;
using System;
using BxDataSets = BxPPSDataSets.BxPPSDataSet;
using BxLib = BxLibCore;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using ValmeTor;
using BxLibCore.Localization;
using BxPPSDataSets;
using BxLibCore.UI;
using BxLibCore.DalUtilities;
using BxDALInterfaces;
using BxExtSapWrappers;
using BxPPSLocalization;

using BxPPSModBxExtensionModules;

using BxPPSNullable;

namespace ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug
{
    public class MRPDebugSeparatorItem : IMRPDebugItem
    {
        /// <summary>
        /// Left null by the parameterless constructor.
        /// </summary>
        public string Text;
        public MRPDebugSeparatorItem()
        { }
        public MRPDebugSeparatorItem(string text)
        {
            Text = text;
        }
    }

    public class MRPDebugRemoveItem : IMRPDebugItem
    {
        public int ID;
        public MRPDebugRemoveItem(int id)
        {
            ID = id;
        }
    }
    public class MRPDebugUpdateItem : MRPDebugRemoveItem
    {
        public string ToolTip;
        public DateTime Date;
        public decimal Quantity;

        public MRPDebugUpdateItem(int id, DateTime date, decimal quantity, string toolTip)
            : base(id)
        {
            ToolTip = toolTip;
            Date = date;
            Quantity = quantity;
        }
    }
    public class MRPDebugAddItem : MRPDebugUpdateItem
    {
        public string ItemCode;
        public MRPDebugLogType Type;


        public MRPDebugAddItem(int id, string itemCode, DateTime date, decimal quantity, string toolTip, MRPDebugLogType type)
            : base(id, date, quantity, toolTip)
        {
            ItemCode = itemCode;
            Type = type;
        }
    }

    public class MRPDebugLogItem : MRPDebugAddItem
    {
        public int X;
        public int Y;
        public bool IsNew;

        public MRPDebugLogItem(int id, string itemCode, DateTime date, decimal quantity, string toolTip, MRPDebugLogType type, int x, int y, bool isNew)
            : base(id, itemCode, date, quantity, toolTip, type)
        {
            X = x;
            Y = y;
            IsNew = isNew;
        }

        /// <summary>
        /// A log item built from an add message gets int.MinValue for both X and Y and starts with
        /// IsNew set.
        /// </summary>
        public MRPDebugLogItem(MRPDebugAddItem item)
            : this(item.ID, item.ItemCode, item.Date, item.Quantity, item.ToolTip, item.Type, int.MinValue, int.MinValue, true)
        { }

        /// <summary>
        /// The copy keeps ID and data but not the position: X and Y go back to int.MinValue and
        /// IsNew is false.
        /// </summary>
        public MRPDebugLogItem CloneItem()
        {
            return new MRPDebugLogItem(ID, ItemCode, Date, Quantity, ToolTip, Type, int.MinValue, int.MinValue, false);
        }

        /// <summary>
        /// Takes only the three fields an update carries; ID, item code, type and position stay as
        /// they were, and IsNew is set again.
        /// </summary>
        public void Update(MRPDebugUpdateItem item)
        {
            Date = item.Date;
            Quantity = item.Quantity;
            ToolTip = item.ToolTip;
            IsNew = true;
        }
    }
}
