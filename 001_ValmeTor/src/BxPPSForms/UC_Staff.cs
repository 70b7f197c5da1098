using System.Windows.Forms;
using BxLib;

namespace ValmeTor.BxPPSForms
{
    /// <summary>"The Staff" (About box, hidden entry): the company's employees, by last name.</summary>
    public class UC_Staff : TxUserControl
    {
        private readonly ListBox myList = new ListBox();

        public UC_Staff()
        {
            myList.Dock = DockStyle.Fill;
            Controls.Add(myList);
        }

        public override void Initialize(object param)
        {
            ValmeTor app = (ValmeTor)App;
            foreach (BxPPSDataSets.BxPPSDataSet.EmployeesRow row in app.BLLModulesManager.GetBLLModule().EmployeesQuery(app.DBConnectionParams, null).Select("", "LastNameSBO"))
                myList.Items.Add((row["FirstNameSBO"] + " " + row["LastNameSBO"]).Trim());
        }
    }
}
