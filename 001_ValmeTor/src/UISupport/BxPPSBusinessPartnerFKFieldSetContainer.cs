/*
 * Host callbacks for a business partner field set: a change passes the new row, while an erase
 * passes only the field set.
 */
using BxPPSDataSets;


namespace ValmeTor.UISupport
{
    public interface BxPPSBusinessPartnerFKFieldSetContainer
    {
        void OnBusinessPartnerFKFieldSetValueChanged(BxPPSBusinessPartnerFKFieldSet fkFieldSet, BxPPSDataSet.BusinessPartnersRow bp);
        void OnBusinessPartnerFKFieldSetValueErased(BxPPSBusinessPartnerFKFieldSet fkFieldSet);
    }
}
