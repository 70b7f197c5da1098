/*
 * Host callbacks for an item field set: a change passes the item row, an erase only the set.
 */
using BxPPSDataSets;


namespace ValmeTor.UISupport
{
    public interface BxPPSItemFKFieldSetContainer
    {
        void OnItemFKFieldSetValueChanged(BxPPSItemFKFieldSet fkFieldSet, BxPPSDataSet.ItemsRow item);
        void OnItemFKFieldSetValueErased(BxPPSItemFKFieldSet fkFieldSet);
    }
}
