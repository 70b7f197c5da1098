/*
 * Checks that a field created with BxDataType.Integer refuses text that is not a number.
 * QuantityForm holds one labeled edit text with UID QTY, and the test enters values through the
 * client's item host, the way a user would.
 */
using BxLib;
using Xunit;

namespace AddOnFramework.Tests
{
    /// <summary>A framework form with one integer field in an item box.</summary>
    public class QuantityForm : BxFormUI
    {
        public BxLabeledItem Quantity;

        public QuantityForm(BxApplication app)
            : base(app, BxFormBorderStyle.fbs_Fixed, "TSTQTY", "Quantity", 300, 120, 1, null, null)
        {
        }

        public override void InitializeComponent()
        {
            BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 1, true));
            Quantity = box.AddLabeledEditText("Quantity", "QTY", 0u, BxLinkedObject.None, "QTY", null, BxDataType.Integer, 10);
            AddOKButton();
            base.InitializeComponent();
        }
    }

    /// <summary>An add-on with no menus of its own.</summary>
    public class PlainAddOn : BxApplication
    {
    }

    public class FormFieldTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture myHost;
        public FormFieldTests(HostFixture host) { myHost = host; }

        [Fact]
        public void TypedFieldRefusesTextThatIsNotItsType()
        {
            SAPbouiCOM.Application sbo = myHost.Connect();
            var addOn = new PlainAddOn();
            addOn.Connect(sbo);
            var form = new QuantityForm(addOn);
            // The cast to the client-side item type gives access to UserSetValue, which reports
            // whether the value was accepted.
            var field = (SAPbouiCOM.Host.ItemHost)sbo.Forms.Item(form.UniqueID).Items.Item("QTY");

            // A refused value leaves the field empty; an accepted one is readable as an int.
            Assert.False(field.UserSetValue("12a"));
            Assert.Equal("", form.Quantity.ValueAsString);
            Assert.True(field.UserSetValue("42"));
            Assert.Equal(42, form.Quantity.ValueAsInt);
        }
    }
}
