/*
 * Looks up an item row by its key inside the caller's transaction, returning null when none exists
 * or throwing InvalidOperationException when the caller asks for that.
 */
using System;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPSDataSets;

namespace BxPPSDALModules
{
    public partial class BxPPSDALModule
    {
        /// <summary>The item with the code; null when there is none, unless throwIfNotFound.</summary>
        public BxPPSDataSet.ItemsRow ItemsGetByKey(BxIADONETTransaction tx, string itemCode, bool throwIfNotFound)
        {
            BxPPSDataSet.ItemsRow result = tx.GetByKey<BxPPSDataSet.ItemsDataTable, BxPPSDataSet.ItemsRow>(itemCode);
            if (result == null && throwIfNotFound)
                throw new InvalidOperationException("item " + itemCode + " not found");
            return result;
        }
    }
}
