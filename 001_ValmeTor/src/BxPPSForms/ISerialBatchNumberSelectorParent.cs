/*
 * Lets a parent receive selected serial or batch numbers as string–decimal pairs grouped under int
 * keys.
 */
using System.Collections.Generic;
using BxLibCore;


namespace ValmeTor.BxPPSForms
{
    public interface ISerialBatchNumberSelectorParent
    {
        void SetSelectedSerialBatches(BxSortedDictionary<int, List<KeyValuePair<string, decimal>>> selectedSerialBatches);
    }
}
