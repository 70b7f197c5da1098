/*
 * A foreign-key field pair for an employee: the left edit field holds the employee ID and the
 * right field holds the full name. Both are linked to the HR employees object, with a
 * choose-from-list on empID. Field lengths come from the employee data set's columns.
 * SetValuesForEmployee writes the ID and the concatenated name, then notifies the container form.
 */
using BxLibCore;
using BxLib;
using BxPPSDataSets;

using SAPbouiCOM;
using BxDALforSBODIAPI;


namespace ValmeTor.UISupport
{
    public class BxPPSEmployeeFKFieldSet :
        BxFKFieldSet
    {
        protected BxPPSEmployeeFKFieldSetContainer myContainerForm;

        protected bool myIsBoundToUDS;
        public bool IsBoundToUDS
        {
            get
            {
                return myIsBoundToUDS;
            }
        }

        protected bool myIsMandatory;
        public bool IsMandatory
        {
            get
            {
                return myIsMandatory;
            }
        }

        public ValmeTor App
        {
            get
            {
                return (ValmeTor)base.App;
            }
        }

        /// <summary>
        /// When no right UID is given, it is derived from the left one. For example, leftUid "Emp"
        /// gives "RIEmp".
        /// </summary>
        public BxPPSEmployeeFKFieldSet(ValmeTor app, BxPPSEmployeeFKFieldSetContainer containerForm,
            BxItemBox box, string leftUid, string caption,
            bool bindToUDS, bool isMandatory, bool withCFLButton)
            : this(app, containerForm, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory,
            withCFLButton)
        {
        }

        /// <summary>
        /// Both item-type ternaries yield edit, so withCFLButton only sets the flag: without the
        /// button, the data entry field is read-only. With bindToUDS, each field is bound to a user
        /// data source named after its own UID; otherwise, no source is given. The name length is
        /// the sum of the first, middle and last name column lengths.
        /// </summary>
        public BxPPSEmployeeFKFieldSet(ValmeTor app, BxPPSEmployeeFKFieldSetContainer containerForm,
            BxItemBox box, string leftUid, string rightUid, string caption,
            bool bindToUDS, bool isMandatory, bool withCFLButton)
            :
            base(app, box, 0, caption,
            leftUid, rightUid,
            withCFLButton ? BxFormItemTypes.edit : BxFormItemTypes.edit,
            withCFLButton ? BxFormItemTypes.edit : BxFormItemTypes.edit,
            withCFLButton ? (uint)0 : (uint)BxFlags.DataEntryReadOnly,
            BxLinkedObject.HR_Employees,
            bindToUDS ? leftUid : null, null,
            BxDataType.Alpha_String,
            BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Employees.EmployeeIDSBOColumn),
            bindToUDS ? rightUid : null, null,
            BxDataType.Alpha_String,
            BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Employees.FirstNameSBOColumn) +
            BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Employees.MiddleNameSBOColumn) +
            BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Employees.LastNameSBOColumn),
            null,
            0.6, false)
        {
            myContainerForm = containerForm;

            myIsBoundToUDS = bindToUDS;
            myIsMandatory = isMandatory;

            // The choose-from-list is registered on the base ContainerForm property, not on
            // myContainerForm.
            AddChooseFromList(ContainerForm, (int)SAPbouiCOM.BoLinkedObject.lf_Employee, "empID");
        }

        /// <summary>
        /// The fields are set before the container is notified, so OnEmployeeFKFieldSetValueChanged
        /// sees the new ID and name. The name is joined using App.Language.
        /// </summary>
        public virtual void SetValuesForEmployee(BxPPSDataSet.EmployeesRow emp)
        {
            SetValues(emp.EmployeeIDSBO.ToString(), BxUtility.ConcatenateFullName(emp.FirstNameSBO,
            emp.MiddleNameSBO, emp.LastNameSBO, App.Language));
            myContainerForm.OnEmployeeFKFieldSetValueChanged(this, emp);
        }

    }
}
