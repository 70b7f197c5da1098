/*
 * Host callbacks for an employee field set: a change passes the employee row, an erase only the
 * set.
 */
using BxPPSDataSets;


namespace ValmeTor.UISupport
{
    public interface BxPPSEmployeeFKFieldSetContainer
    {
        void OnEmployeeFKFieldSetValueChanged(BxPPSEmployeeFKFieldSet fkFieldSet, BxPPSDataSet.EmployeesRow emp);
        void OnEmployeeFKFieldSetValueErased(BxPPSEmployeeFKFieldSet fkFieldSet);
    }
}
