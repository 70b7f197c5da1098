/*
 * Lets the user pick one day from a set of production schedule results and shows that day in an
 * embedded overview control. Initialize expects an object array holding a date-keyed sorted
 * dictionary of results and a display configuration. It passes both to the overview, then fills
 * the date combo with one entry per key in ascending date order. Each selection change refreshes
 * the overview for the chosen date.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BxLib;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms.FlexProd
{
    public class UC_ProductionOverviewParent : TxUserControl
    {
        SortedDictionary<DateTime, ProductionScheduleResults> myDayResults;
        ProductionDisplayConfiguration myConfiguration;

        private UC_FPProductionOverview ProductionOverview;
        private TxWinButton ButtonClose;
        private System.Windows.Forms.ComboBox ComboDate;
        private System.Windows.Forms.Label LabelDate;
        private System.ComponentModel.IContainer components = null;

        public UC_ProductionOverviewParent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls are not created here; InitializeControls builds them and sets localized
        /// captions.
        /// </summary>
        public UC_ProductionOverviewParent(ValmeTor app, BxFormUI parentForm) : base(app, parentForm) 
        {
            Font = app.GetSBOFontFromXML();
        }

        public override void Initialize(object param)
        {
            // A wrong array shape or wrong element types throws here through the casts.
            myDayResults = (SortedDictionary<DateTime, ProductionScheduleResults>)(param as object[])[0];
            myConfiguration = (ProductionDisplayConfiguration)(param as object[])[1];
            ProductionOverview.InitializeForSBO(App as ValmeTor, myDayResults, myConfiguration);
            BxSBOValueFormaterService valueFormaterService = App.ServiceManager.OpenBxSBOValueFormater();
            foreach (DateTime day in myDayResults.Keys)
            {
                ComboDate.Items.Add(new DateItem(day, valueFormaterService.DateToString(day)));
            }
            // Selecting the first entry fires SelectedIndexChanged, which does the first
            // RefreshData. An empty dictionary makes Items[0] throw.
            ComboDate.SelectedItem = ComboDate.Items[0];
        }

        protected override void InitializeControls()
        {
            InitializeComponent();

            ButtonClose.ButtonText = BxPPSLocalization.L.Close;
            LabelDate.Text = BxPPSLocalization.L.Date;
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ComboDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProductionOverview.RefreshData((ComboDate.SelectedItem as DateItem).Value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ButtonClose = new TxWinButton();
            this.ProductionOverview = new UC_FPProductionOverview();
            this.ComboDate = new System.Windows.Forms.ComboBox();
            this.LabelDate = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ButtonClose
            // 
            this.ButtonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ButtonClose.ButtonText = "Close";
            this.ButtonClose.Location = new System.Drawing.Point(5, 274);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(64, 19);
            this.ButtonClose.TabIndex = 1;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // ProductionOverview
            // 
            this.ProductionOverview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ProductionOverview.Location = new System.Drawing.Point(5, 42);
            this.ProductionOverview.Name = "ProductionOverview";
            this.ProductionOverview.Size = new System.Drawing.Size(390, 226);
            this.ProductionOverview.TabIndex = 0;
            // 
            // ComboDate
            // 
            this.ComboDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboDate.FormattingEnabled = true;
            this.ComboDate.Location = new System.Drawing.Point(137, 8);
            this.ComboDate.Name = "ComboDate";
            this.ComboDate.Size = new System.Drawing.Size(156, 21);
            this.ComboDate.TabIndex = 2;
            this.ComboDate.SelectedIndexChanged += new System.EventHandler(this.ComboDate_SelectedIndexChanged);
            // 
            // LabelDate
            // 
            this.LabelDate.Location = new System.Drawing.Point(3, 11);
            this.LabelDate.Name = "LabelDate";
            this.LabelDate.Size = new System.Drawing.Size(128, 14);
            this.LabelDate.TabIndex = 3;
            this.LabelDate.Text = "Date";
            // 
            // UC_ProductionOverviewParent
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.LabelDate);
            this.Controls.Add(this.ComboDate);
            this.Controls.Add(this.ButtonClose);
            this.Controls.Add(this.ProductionOverview);
            this.Name = "UC_ProductionOverviewParent";
            this.Size = new System.Drawing.Size(400, 300);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The combo displays ToString, the formatted date, while Value keeps the DateTime for
        /// refreshing.
        /// </summary>
        public class DateItem
        {
            DateTime myValue;
            string myText;

            public DateTime Value { get { return myValue; } }

            public DateItem(DateTime value, string text)
            {
                myValue = value;
                myText = text;
            }

            public override string ToString()
            {
                return myText;
            }
        }
    }
}
