/*
 * Shows a Gantt-chart view of the operation sequence for a production order in a Windows Forms
 * window that runs on its own STA thread. Each Start overload packs the application, a document
 * entry and optional MRP statistics into an object array; _Start unpacks them, builds the form,
 * calls Initialize, runs a message loop until the window closes, and then releases the print COM
 * object. Initialize creates the print object and localizes captions before handing this form to
 * Gantt_OperationSequenceDiagram, for which Gantt, Print, MRPStats, DocEntry and App are exposed.
 * The buttons forward to that engine, and the link pictures open SAP Business One forms.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using BxPPSDataSets.DataObjects;
using EXGANTTLib;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BxPPSForms.Compatibility
{
    public class Frm_OperationSequenceDiagram : Form, IFrm_SequenceDiagram
    {
        private System.Windows.Forms.Label LabelProdOrder;
        private System.Windows.Forms.Label LabelItemCode;
        private System.Windows.Forms.Label LabelStartDate;
        private System.Windows.Forms.Label LabelDueDate;
        private AxEXGANTTLib.AxGantt GanttControl;
        private System.Windows.Forms.Button ButtonClose;
        private System.Windows.Forms.Button ButtonPrint;
        private System.Windows.Forms.Button ButtonExpandAll;
        private System.Windows.Forms.PictureBox LinkProdOrder;
        private System.Windows.Forms.PictureBox LinkItem;
        private System.Windows.Forms.Label TextProdOrderDocNum;
        private System.Windows.Forms.Label TextProdOrderDescription;
        private System.Windows.Forms.Label TextProdOrderSeries;
        private System.Windows.Forms.Label TextItemCode;
        private System.Windows.Forms.Label TextItemDescription;
        private System.Windows.Forms.Label TextBeginDate;
        private System.Windows.Forms.Label TextDueDate;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Created in Initialize; the click handlers use it, so they must not run before
        /// Initialize.
        /// </summary>
        Gantt_OperationSequenceDiagram GanttEngine { get; set; }

        public Gantt Gantt { get { return GanttControl.GetOcx() as Gantt; } }
        public EXPRINTLib.Print Print { get; private set; }
        public BxPPSMRPStatistics MRPStats { get; private set; }
        public int DocEntry { get; private set; }
        public ValmeTor App { get; private set; }

        public static void Start(ValmeTor App, int docEntry)
        {
            // STA is required for the ActiveX Gantt control and for Windows Forms. Each call gets
            // a separate thread with its own message loop.
            Thread formThread = new Thread(new ParameterizedThreadStart(_Start));
            formThread.SetApartmentState(ApartmentState.STA);
            // The element order must match the indices _Start reads. MRP statistics are null on
            // this path.
            formThread.Start(new object[] { App, docEntry, null });
        }

        public static void Start(ValmeTor App, BxPPSMRPStatistics mrpStats)
        {
            Thread formThread = new Thread(new ParameterizedThreadStart(_Start));
            formThread.SetApartmentState(ApartmentState.STA);
            // DocEntry is 0 on this path, which the engine can use to tell the two entry points
            // apart.
            formThread.Start(new object[] { App, 0, mrpStats });
        }

        static void _Start(object pars) 
        {
            // Index 1 is unboxed with an int cast, so any other boxed type there throws
            // InvalidCastException.
            Frm_OperationSequenceDiagram frm = new Frm_OperationSequenceDiagram(
                (pars as object[])[0] as ValmeTor,
                ((int)((pars as object[])[1])),
                (pars as object[])[2] as BxPPSMRPStatistics);
                
            // Runs on the new thread before Initialize, so its effect is in place when Localize
            // reads the strings.
            frm.App.ChangeCultureInfo();
            frm.Initialize();
            frm.BringToFront(); 
            // Blocks until the form closes. Only then does the COM release on the next line run.
            Application.Run(frm);
            frm.DisposeComObjects();
        }

        /// <summary>
        /// Leaves App, DocEntry and MRPStats at null or 0.
        /// </summary>
        public Frm_OperationSequenceDiagram()
        {
            InitializeComponent();
        }

        public Frm_OperationSequenceDiagram(ValmeTor app, int docEntry, BxPPSMRPStatistics mrpSats)
        {
            App = app;
            DocEntry = docEntry;
            MRPStats = mrpSats;
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The form is created on a background thread, so it is forced to the foreground
            // explicitly.
            TxWinAPI.SetForegroundWindow(Handle);
            BringToFront();
            Activate();
        }

        void Initialize()
        {
            // Print is assigned before the engine is constructed, so the engine sees a live print
            // object.
            Print = new EXPRINTLib.PrintClass();
            Localize();
            GanttEngine = new Gantt_OperationSequenceDiagram(this);
        }

        void Localize() 
        {
            LabelProdOrder.Text = BxPPSLocalization.L.ProdOrderNumber;
            LabelItemCode.Text = BxPPSLocalization.L.ItemCode; 
            LabelStartDate.Text = BxPPSLocalization.L.BeginDate;
            LabelDueDate.Text = BxPPSLocalization.L.DueDate;
            ButtonClose.Text = BxPPSLocalization.L.Close;
            ButtonPrint.Text = BxPPSLocalization.L.Print;
            ButtonExpandAll.Text = BxPPSLocalization.L.ExpandCollapseAll;
            Text = BxPPSLocalization.L.OperationsSequenceDiagram;
        }

        public void InitializeHeaders(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder)
        {
            TextProdOrderDocNum.Text = prodOrder.DocumentNumberSBO.ToString();
            // Shows the item number, " * " and the formatted due date. For example, item A100 due
            // on a date the formatter renders as 01.02 appears as "A100 * 01.02".
            TextProdOrderDescription.Text = prodOrder.ItemNoSBO + " * " + App.ServiceManager.OpenBxSBOValueFormater().DateToString(prodOrder.DueDateSBO); 
            BxSortedDictionary<int, string> series = App.TxBOTransactions.Series_GetByObjectType(App.DBConnectionParams, SAPbobsCOM.BoObjectTypes.oProductionOrders);
            // An unknown series number shows an empty label instead of throwing.
            TextProdOrderSeries.Text = series.ContainsKey(prodOrder.SeriesSBO) ? series[prodOrder.SeriesSBO] : "";
            BxPPSDataSets.BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, prodOrder.ItemNoSBO);
            TextItemCode.Text = item.ItemCodeSBO;
            TextItemDescription.Text = item.ItemNameSBO;
            TextBeginDate.Text = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.BeginDate, prodOrder.BeginTime);
            TextDueDate.Text = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.DueDateSBO, prodOrder.DueTime);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            GanttEngine.Print();
        }

        private void ButtonExpandAll_Click(object sender, EventArgs e)
        {
            GanttEngine.ExpandOrCollapseAll();
        }

        private void LinkProdOrder_Click(object sender, EventArgs e)
        {
            // Keyed by the engine's production order absolute entry, not by DocEntry.
            App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, null, GanttEngine.ProductionOrder.AbsoluteEntrySBO.ToString());
        }

        private void LinkItem_Click(object sender, EventArgs e)
        {
            // Uses the displayed item code, so it depends on InitializeHeaders having filled
            // TextItemCode.
            App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Item, null, TextItemCode.Text);
        }

        void DisposeComObjects() 
        {
            // Called from _Start after the message loop ends. Dispose does not release this
            // object.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(Print);
            Print = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The Gantt control's initial state is loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Frm_OperationSequenceDiagram));
            this.LabelProdOrder = new System.Windows.Forms.Label();
            this.LabelItemCode = new System.Windows.Forms.Label();
            this.LabelStartDate = new System.Windows.Forms.Label();
            this.LabelDueDate = new System.Windows.Forms.Label();
            this.GanttControl = new AxEXGANTTLib.AxGantt();
            this.ButtonClose = new System.Windows.Forms.Button();
            this.ButtonPrint = new System.Windows.Forms.Button();
            this.ButtonExpandAll = new System.Windows.Forms.Button();
            this.LinkProdOrder = new System.Windows.Forms.PictureBox();
            this.LinkItem = new System.Windows.Forms.PictureBox();
            this.TextProdOrderDocNum = new System.Windows.Forms.Label();
            this.TextProdOrderDescription = new System.Windows.Forms.Label();
            this.TextProdOrderSeries = new System.Windows.Forms.Label();
            this.TextItemCode = new System.Windows.Forms.Label();
            this.TextItemDescription = new System.Windows.Forms.Label();
            this.TextBeginDate = new System.Windows.Forms.Label();
            this.TextDueDate = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.GanttControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LinkProdOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LinkItem)).BeginInit();
            this.SuspendLayout();
            // 
            // LabelProdOrder
            // 
            this.LabelProdOrder.AutoSize = true;
            this.LabelProdOrder.Location = new System.Drawing.Point(12, 9);
            this.LabelProdOrder.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelProdOrder.Name = "LabelProdOrder";
            this.LabelProdOrder.Size = new System.Drawing.Size(35, 13);
            this.LabelProdOrder.TabIndex = 0;
            this.LabelProdOrder.Text = "label1";
            // 
            // LabelItemCode
            // 
            this.LabelItemCode.AutoSize = true;
            this.LabelItemCode.Location = new System.Drawing.Point(12, 25);
            this.LabelItemCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelItemCode.Name = "LabelItemCode";
            this.LabelItemCode.Size = new System.Drawing.Size(35, 13);
            this.LabelItemCode.TabIndex = 4;
            this.LabelItemCode.Text = "label2";
            // 
            // LabelStartDate
            // 
            this.LabelStartDate.AutoSize = true;
            this.LabelStartDate.Location = new System.Drawing.Point(12, 41);
            this.LabelStartDate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelStartDate.Name = "LabelStartDate";
            this.LabelStartDate.Size = new System.Drawing.Size(35, 13);
            this.LabelStartDate.TabIndex = 7;
            this.LabelStartDate.Text = "label3";
            // 
            // LabelDueDate
            // 
            this.LabelDueDate.AutoSize = true;
            this.LabelDueDate.Location = new System.Drawing.Point(12, 57);
            this.LabelDueDate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelDueDate.Name = "LabelDueDate";
            this.LabelDueDate.Size = new System.Drawing.Size(35, 13);
            this.LabelDueDate.TabIndex = 10;
            this.LabelDueDate.Text = "label4";
            // 
            // GanttControl
            // 
            this.GanttControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GanttControl.Location = new System.Drawing.Point(12, 75);
            this.GanttControl.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.GanttControl.Name = "GanttControl";
            this.GanttControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("GanttControl.OcxState")));
            this.GanttControl.Size = new System.Drawing.Size(902, 289);
            this.GanttControl.TabIndex = 13;
            // 
            // ButtonClose
            // 
            this.ButtonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ButtonClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(213)))), ((int)(((byte)(110)))));
            this.ButtonClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(185)))), ((int)(((byte)(21)))));
            this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonClose.Location = new System.Drawing.Point(14, 370);
            this.ButtonClose.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(74, 22);
            this.ButtonClose.TabIndex = 14;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // ButtonPrint
            // 
            this.ButtonPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ButtonPrint.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(213)))), ((int)(((byte)(110)))));
            this.ButtonPrint.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(185)))), ((int)(((byte)(21)))));
            this.ButtonPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonPrint.Location = new System.Drawing.Point(96, 370);
            this.ButtonPrint.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.ButtonPrint.Name = "ButtonPrint";
            this.ButtonPrint.Size = new System.Drawing.Size(74, 22);
            this.ButtonPrint.TabIndex = 15;
            this.ButtonPrint.UseVisualStyleBackColor = false;
            this.ButtonPrint.Click += new System.EventHandler(this.ButtonPrint_Click);
            // 
            // ButtonExpandAll
            // 
            this.ButtonExpandAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ButtonExpandAll.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(213)))), ((int)(((byte)(110)))));
            this.ButtonExpandAll.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(185)))), ((int)(((byte)(21)))));
            this.ButtonExpandAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonExpandAll.Location = new System.Drawing.Point(176, 370);
            this.ButtonExpandAll.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.ButtonExpandAll.Name = "ButtonExpandAll";
            this.ButtonExpandAll.Size = new System.Drawing.Size(243, 22);
            this.ButtonExpandAll.TabIndex = 16;
            this.ButtonExpandAll.UseVisualStyleBackColor = false;
            this.ButtonExpandAll.Click += new System.EventHandler(this.ButtonExpandAll_Click);
            // 
            // LinkProdOrder
            // 
            this.LinkProdOrder.Image = ((System.Drawing.Image)(resources.GetObject("LinkProdOrder.Image")));
            this.LinkProdOrder.Location = new System.Drawing.Point(142, 8);
            this.LinkProdOrder.Name = "LinkProdOrder";
            this.LinkProdOrder.Size = new System.Drawing.Size(15, 15);
            this.LinkProdOrder.TabIndex = 17;
            this.LinkProdOrder.TabStop = false;
            this.LinkProdOrder.Click += new System.EventHandler(this.LinkProdOrder_Click);
            // 
            // LinkItem
            // 
            this.LinkItem.Image = ((System.Drawing.Image)(resources.GetObject("LinkItem.Image")));
            this.LinkItem.Location = new System.Drawing.Point(142, 24);
            this.LinkItem.Name = "LinkItem";
            this.LinkItem.Size = new System.Drawing.Size(15, 15);
            this.LinkItem.TabIndex = 18;
            this.LinkItem.TabStop = false;
            this.LinkItem.Click += new System.EventHandler(this.LinkItem_Click);
            // 
            // TextProdOrderDocNum
            // 
            this.TextProdOrderDocNum.AutoEllipsis = true;
            this.TextProdOrderDocNum.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(231)))), ((int)(((byte)(231)))));
            this.TextProdOrderDocNum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextProdOrderDocNum.Location = new System.Drawing.Point(163, 8);
            this.TextProdOrderDocNum.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TextProdOrderDocNum.Name = "TextProdOrderDocNum";
            this.TextProdOrderDocNum.Size = new System.Drawing.Size(160, 15);
            this.TextProdOrderDocNum.TabIndex = 19;
            // 
            // TextProdOrderDescription
            // 
            this.TextProdOrderDescription.AutoEllipsis = true;
            this.TextProdOrderDescription.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(231)))), ((int)(((byte)(231)))));
            this.TextProdOrderDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextProdOrderDescription.Location = new System.Drawing.Point(327, 8);
            this.TextProdOrderDescription.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TextProdOrderDescription.Name = "TextProdOrderDescription";
            this.TextProdOrderDescription.Size = new System.Drawing.Size(160, 15);
            this.TextProdOrderDescription.TabIndex = 20;
            // 
            // TextProdOrderSeries
            // 
            this.TextProdOrderSeries.AutoEllipsis = true;
            this.TextProdOrderSeries.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(231)))), ((int)(((byte)(231)))));
            this.TextProdOrderSeries.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextProdOrderSeries.Location = new System.Drawing.Point(491, 8);
            this.TextProdOrderSeries.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TextProdOrderSeries.Name = "TextProdOrderSeries";
            this.TextProdOrderSeries.Size = new System.Drawing.Size(160, 15);
            this.TextProdOrderSeries.TabIndex = 21;
            // 
            // TextItemCode
            // 
            this.TextItemCode.AutoEllipsis = true;
            this.TextItemCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(231)))), ((int)(((byte)(231)))));
            this.TextItemCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextItemCode.Location = new System.Drawing.Point(163, 24);
            this.TextItemCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TextItemCode.Name = "TextItemCode";
            this.TextItemCode.Size = new System.Drawing.Size(160, 15);
            this.TextItemCode.TabIndex = 22;
            // 
            // TextItemDescription
            // 
            this.TextItemDescription.AutoEllipsis = true;
            this.TextItemDescription.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(231)))), ((int)(((byte)(231)))));
            this.TextItemDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextItemDescription.Location = new System.Drawing.Point(327, 24);
            this.TextItemDescription.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TextItemDescription.Name = "TextItemDescription";
            this.TextItemDescription.Size = new System.Drawing.Size(324, 15);
            this.TextItemDescription.TabIndex = 23;
            // 
            // TextBeginDate
            // 
            this.TextBeginDate.AutoEllipsis = true;
            this.TextBeginDate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(231)))), ((int)(((byte)(231)))));
            this.TextBeginDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBeginDate.Location = new System.Drawing.Point(163, 40);
            this.TextBeginDate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TextBeginDate.Name = "TextBeginDate";
            this.TextBeginDate.Size = new System.Drawing.Size(160, 15);
            this.TextBeginDate.TabIndex = 24;
            // 
            // TextDueDate
            // 
            this.TextDueDate.AutoEllipsis = true;
            this.TextDueDate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(231)))), ((int)(((byte)(231)))));
            this.TextDueDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextDueDate.Location = new System.Drawing.Point(163, 56);
            this.TextDueDate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TextDueDate.Name = "TextDueDate";
            this.TextDueDate.Size = new System.Drawing.Size(160, 15);
            this.TextDueDate.TabIndex = 25;
            // 
            // Frm_OperationSequenceDiagram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.ClientSize = new System.Drawing.Size(926, 405);
            this.Controls.Add(this.TextDueDate);
            this.Controls.Add(this.TextBeginDate);
            this.Controls.Add(this.TextItemDescription);
            this.Controls.Add(this.TextItemCode);
            this.Controls.Add(this.TextProdOrderSeries);
            this.Controls.Add(this.TextProdOrderDescription);
            this.Controls.Add(this.TextProdOrderDocNum);
            this.Controls.Add(this.LinkItem);
            this.Controls.Add(this.LinkProdOrder);
            this.Controls.Add(this.ButtonExpandAll);
            this.Controls.Add(this.ButtonPrint);
            this.Controls.Add(this.ButtonClose);
            this.Controls.Add(this.GanttControl);
            this.Controls.Add(this.LabelDueDate);
            this.Controls.Add(this.LabelStartDate);
            this.Controls.Add(this.LabelItemCode);
            this.Controls.Add(this.LabelProdOrder);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.Name = "Frm_OperationSequenceDiagram";
            this.Text = "Frm_OperationSequenceDiagram";
            ((System.ComponentModel.ISupportInitialize)(this.GanttControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LinkProdOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LinkItem)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
