namespace ValmeTor.BxPPSForms.FlexProd {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using BxLib;
    using BxLib.Widgets;
    using TxBOImplementations;
    using BxPPSDataSets;
    using BxPPSLocalization;
    using BxLib.Exceptions;
    using BxPPSBLLModules;

    partial class UC_FPProductionOverview {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.VScrollBar = new BxLib.CustomControls.TxVScrollBar();
            this.HScrollBar = new BxLib.CustomControls.TxHScrollBar();
            this.SuspendLayout();
            // 
            // VScrollBar
            // 
            this.VScrollBar.Anchor = AnchorStyles.None;
            this.VScrollBar.Location = new System.Drawing.Point(355, 0);
            this.VScrollBar.Maximum = WORKCENERHEADER_WIDTH;
            this.VScrollBar.Name = "VScrollBar";
            this.VScrollBar.Size = new System.Drawing.Size(17, 308);
            this.VScrollBar.SmallChange = 1;
            this.VScrollBar.TabIndex = 0;
            this.VScrollBar.Value = 0;
            this.VScrollBar.ValueChanged += new System.EventHandler(VScrollBar_ValueChanged);
            // 
            // HScrollBar
            // 
            this.HScrollBar.Anchor = AnchorStyles.None;
            this.HScrollBar.Location = new System.Drawing.Point(WORKCENERHEADER_WIDTH, 308);
            this.HScrollBar.Maximum = WORKCENERHEADER_WIDTH;
            this.HScrollBar.Name = "HScrollBar";
            this.HScrollBar.Size = new System.Drawing.Size(255, 17);
            this.HScrollBar.SmallChange = 1;
            this.HScrollBar.TabIndex = 1;
            this.HScrollBar.Value = 0;
            this.HScrollBar.ValueChanged += new System.EventHandler(HScrollBar_ValueChanged);
            // 
            // UC_FPProductionOverview
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.HScrollBar);
            this.Controls.Add(this.VScrollBar);
            this.DoubleBuffered = true;
            this.Name = "UC_FPProductionOverview";
            this.Size = new System.Drawing.Size(372, 325);
            this.MouseMove += new MouseEventHandler(UC_FPProductionOverview_MouseMove);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
