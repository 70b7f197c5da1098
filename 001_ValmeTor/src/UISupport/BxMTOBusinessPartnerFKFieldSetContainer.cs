/*
 * Lets a form hosting an MTO business partner field set receive it and the new partner row.
 */
using BxPPSDataSets;


namespace ValmeTor.UISupport
{
    public interface BxMTOBusinessPartnerFKFieldSetContainer
    {
        void OnBusinessPartnerFKFieldSetValueChanged(BxMTOBusinessPartnerFKFieldSet fkFieldSet, BxPPSDataSet.BusinessPartnersRow bp);
    }
}
