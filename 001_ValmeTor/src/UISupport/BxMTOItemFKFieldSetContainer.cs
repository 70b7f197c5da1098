/*
 * Lets the host of an MTO item field set receive it and the new item row.
 */
using BxPPSDataSets;


namespace ValmeTor.UISupport
{
    public interface BxMTOItemFKFieldSetContainer
    {
        void OnItemFKFieldSetValueChanged(BxMTOItemFKFieldSet fkFieldSet, BxPPSDataSet.ItemsRow item);
    }
}
