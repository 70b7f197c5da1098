/*
 * Checks how a framework form moves values between its fields and a DataRow. RecordForm builds one
 * labeled field for each column of a two-column schema; the test saves empty fields into a new
 * row, then changes the row and loads it back.
 */
using System;
using System.Data;
using BxLib;
using Xunit;

namespace AddOnFramework.Tests
{
    /// <summary>A form with a field for each column of a small table.</summary>
    public class RecordForm : BxFormUI
    {
        /// <summary>
        /// Static, so every form and test shares it; AllowDBNull is false only on Code, which
        /// decides how an empty field is saved.
        /// </summary>
        public static readonly DataTable Schema = MakeSchema();
        public BxLabeledItem Code, Qty;

        private static DataTable MakeSchema()
        {
            DataTable t = new DataTable("TSTREC");
            t.Columns.Add("Code", typeof(string)).AllowDBNull = false;
            t.Columns.Add("Qty", typeof(int));
            return t;
        }

        public RecordForm(BxApplication app)
            : base(app, BxFormBorderStyle.fbs_Fixed, "TSTREC", "Record", 300, 120, 1, null, null)
        {
        }

        public override void InitializeComponent()
        {
            BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 2, true));
            Code = box.AddLabeledItemForDataTableColumn(Schema.Columns["Code"]);
            Qty = box.AddLabeledItemForDataTableColumn(Schema.Columns["Qty"]);
            base.InitializeComponent();
        }

        /// <summary>
        /// These wrap the protected framework methods so the test can call them.
        /// </summary>
        public void Save(DataRow row) { SaveToDataRow(row); }
        public void Load(DataRow row) { LoadFromDataRow(row); }
    }

    public class FormDataRowTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture myHost;
        public FormDataRowTests(HostFixture host) { myHost = host; }

        [Fact]
        public void EmptyFieldGivesDBNullOnlyWhereTheColumnAllowsIt()
        {
            var addOn = new PlainAddOn();
            addOn.Connect(myHost.Connect());
            var form = new RecordForm(addOn);
            DataRow row = RecordForm.Schema.NewRow();

            // An empty Qty is saved as DBNull, while the non-nullable Code column receives an
            // empty string instead.
            form.Qty.ValueAsString = "";
            form.Code.ValueAsString = "";
            form.Save(row);
            Assert.True(row.IsNull("Qty"));
            Assert.Equal("", row["Code"]);

            // Loading the changed row puts 7 back into the field, readable as an int.
            row["Qty"] = 7;
            form.Load(row);
            Assert.Equal(7, form.Qty.ValueAsInt);
        }
    }
}
