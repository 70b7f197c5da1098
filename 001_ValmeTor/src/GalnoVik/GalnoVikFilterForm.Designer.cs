using BxPPSDataSets;
using BxPPSLocalization;

namespace GalnoVik
{
    partial class GalnoVikFilterForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GalnoVikFilterForm));
            this.TabPages = new System.Windows.Forms.TabControl();
            this.PageWorkCenters = new System.Windows.Forms.TabPage();
            this.TreeWorkCenters = new System.Windows.Forms.TreeView();
            this.ImageList = new System.Windows.Forms.ImageList(this.components);
            this.ChkWorkCenters = new System.Windows.Forms.CheckBox();
            this.PageEmployees = new System.Windows.Forms.TabPage();
            this.TreeEmployees = new System.Windows.Forms.TreeView();
            this.ChkEmployees = new System.Windows.Forms.CheckBox();
            this.PageTools = new System.Windows.Forms.TabPage();
            this.TreeTools = new System.Windows.Forms.TreeView();
            this.ChkTools = new System.Windows.Forms.CheckBox();
            this.PageProductionOrder = new System.Windows.Forms.TabPage();
            this.BoxBehavior = new System.Windows.Forms.GroupBox();
            this.RbtIntersect = new System.Windows.Forms.RadioButton();
            this.RbtUnion = new System.Windows.Forms.RadioButton();
            this.TxtProductionOrder = new System.Windows.Forms.TextBox();
            this.LblProductionOrder = new System.Windows.Forms.Label();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnOk = new System.Windows.Forms.Button();
            this.TabPages.SuspendLayout();
            this.PageWorkCenters.SuspendLayout();
            this.PageEmployees.SuspendLayout();
            this.PageTools.SuspendLayout();
            this.PageProductionOrder.SuspendLayout();
            this.BoxBehavior.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabPages
            // 
            this.TabPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TabPages.Controls.Add(this.PageWorkCenters);
            this.TabPages.Controls.Add(this.PageEmployees);
            this.TabPages.Controls.Add(this.PageTools);
            this.TabPages.Controls.Add(this.PageProductionOrder);
            this.TabPages.Location = new System.Drawing.Point(12, 12);
            this.TabPages.Name = "TabPages";
            this.TabPages.SelectedIndex = 0;
            this.TabPages.Size = new System.Drawing.Size(517, 332);
            this.TabPages.TabIndex = 0;
            // 
            // PageWorkCenters
            // 
            this.PageWorkCenters.Controls.Add(this.TreeWorkCenters);
            this.PageWorkCenters.Controls.Add(this.ChkWorkCenters);
            this.PageWorkCenters.Location = new System.Drawing.Point(4, 21);
            this.PageWorkCenters.Name = "PageWorkCenters";
            this.PageWorkCenters.Padding = new System.Windows.Forms.Padding(3);
            this.PageWorkCenters.Size = new System.Drawing.Size(509, 307);
            this.PageWorkCenters.TabIndex = 0;
            this.PageWorkCenters.Text = "Workcenters";
            this.PageWorkCenters.UseVisualStyleBackColor = true;
            // 
            // TreeWorkCenters
            // 
            this.TreeWorkCenters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TreeWorkCenters.CheckBoxes = true;
            this.TreeWorkCenters.ImageIndex = 0;
            this.TreeWorkCenters.ImageList = this.ImageList;
            this.TreeWorkCenters.Location = new System.Drawing.Point(8, 29);
            this.TreeWorkCenters.Name = "TreeWorkCenters";
            this.TreeWorkCenters.SelectedImageIndex = 0;
            this.TreeWorkCenters.Size = new System.Drawing.Size(495, 272);
            this.TreeWorkCenters.TabIndex = 1;
            this.TreeWorkCenters.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.Tree_AfterCheck);
            // 
            // ImageList
            // 
            this.ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
            this.ImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageList.Images.SetKeyName(0, "Star.png");
            this.ImageList.Images.SetKeyName(1, "WorkCenterFeature.png");
            this.ImageList.Images.SetKeyName(2, "WorkCenter.png");
            this.ImageList.Images.SetKeyName(3, "EmployeeFeature.png");
            this.ImageList.Images.SetKeyName(4, "Employee.png");
            this.ImageList.Images.SetKeyName(5, "ToolFeature.png");
            this.ImageList.Images.SetKeyName(6, "Tool.png");
            // 
            // ChkWorkCenters
            // 
            this.ChkWorkCenters.AutoSize = true;
            this.ChkWorkCenters.Location = new System.Drawing.Point(7, 7);
            this.ChkWorkCenters.Name = "ChkWorkCenters";
            this.ChkWorkCenters.Size = new System.Drawing.Size(142, 16);
            this.ChkWorkCenters.TabIndex = 0;
            this.ChkWorkCenters.Text = "Enable Work Center filters";
            this.ChkWorkCenters.UseVisualStyleBackColor = true;
            this.ChkWorkCenters.CheckedChanged += new System.EventHandler(this.ChkWorkCenters_CheckedChanged);
            // 
            // PageEmployees
            // 
            this.PageEmployees.Controls.Add(this.TreeEmployees);
            this.PageEmployees.Controls.Add(this.ChkEmployees);
            this.PageEmployees.Location = new System.Drawing.Point(4, 21);
            this.PageEmployees.Name = "PageEmployees";
            this.PageEmployees.Padding = new System.Windows.Forms.Padding(3);
            this.PageEmployees.Size = new System.Drawing.Size(509, 307);
            this.PageEmployees.TabIndex = 1;
            this.PageEmployees.Text = "Employees";
            this.PageEmployees.UseVisualStyleBackColor = true;
            // 
            // TreeEmployees
            // 
            this.TreeEmployees.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TreeEmployees.CheckBoxes = true;
            this.TreeEmployees.ImageIndex = 0;
            this.TreeEmployees.ImageList = this.ImageList;
            this.TreeEmployees.Location = new System.Drawing.Point(7, 28);
            this.TreeEmployees.Name = "TreeEmployees";
            this.TreeEmployees.SelectedImageIndex = 0;
            this.TreeEmployees.Size = new System.Drawing.Size(499, 276);
            this.TreeEmployees.TabIndex = 2;
            this.TreeEmployees.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.Tree_AfterCheck);
            // 
            // ChkEmployees
            // 
            this.ChkEmployees.AutoSize = true;
            this.ChkEmployees.Location = new System.Drawing.Point(3, 6);
            this.ChkEmployees.Name = "ChkEmployees";
            this.ChkEmployees.Size = new System.Drawing.Size(127, 16);
            this.ChkEmployees.TabIndex = 0;
            this.ChkEmployees.Text = "Enable Employee filters";
            this.ChkEmployees.UseVisualStyleBackColor = true;
            this.ChkEmployees.CheckedChanged += new System.EventHandler(this.ChkEmployees_CheckedChanged);
            // 
            // PageTools
            // 
            this.PageTools.Controls.Add(this.TreeTools);
            this.PageTools.Controls.Add(this.ChkTools);
            this.PageTools.Location = new System.Drawing.Point(4, 21);
            this.PageTools.Name = "PageTools";
            this.PageTools.Padding = new System.Windows.Forms.Padding(3);
            this.PageTools.Size = new System.Drawing.Size(509, 307);
            this.PageTools.TabIndex = 2;
            this.PageTools.Text = "Tools";
            this.PageTools.UseVisualStyleBackColor = true;
            // 
            // TreeTools
            // 
            this.TreeTools.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TreeTools.CheckBoxes = true;
            this.TreeTools.ImageIndex = 0;
            this.TreeTools.ImageList = this.ImageList;
            this.TreeTools.Location = new System.Drawing.Point(8, 29);
            this.TreeTools.Name = "TreeTools";
            this.TreeTools.SelectedImageIndex = 0;
            this.TreeTools.Size = new System.Drawing.Size(584, 291);
            this.TreeTools.TabIndex = 2;
            this.TreeTools.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.Tree_AfterCheck);
            // 
            // ChkTools
            // 
            this.ChkTools.AutoSize = true;
            this.ChkTools.Location = new System.Drawing.Point(6, 6);
            this.ChkTools.Name = "ChkTools";
            this.ChkTools.Size = new System.Drawing.Size(103, 16);
            this.ChkTools.TabIndex = 0;
            this.ChkTools.Text = "Enable Tool filters";
            this.ChkTools.UseVisualStyleBackColor = true;
            this.ChkTools.CheckedChanged += new System.EventHandler(this.ChkTools_CheckedChanged);
            // 
            // PageProductionOrder
            // 
            this.PageProductionOrder.Controls.Add(this.BoxBehavior);
            this.PageProductionOrder.Controls.Add(this.TxtProductionOrder);
            this.PageProductionOrder.Controls.Add(this.LblProductionOrder);
            this.PageProductionOrder.Location = new System.Drawing.Point(4, 21);
            this.PageProductionOrder.Name = "PageProductionOrder";
            this.PageProductionOrder.Padding = new System.Windows.Forms.Padding(3);
            this.PageProductionOrder.Size = new System.Drawing.Size(509, 307);
            this.PageProductionOrder.TabIndex = 3;
            this.PageProductionOrder.Text = "Production Order";
            this.PageProductionOrder.UseVisualStyleBackColor = true;
            // 
            // BoxBehavior
            // 
            this.BoxBehavior.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BoxBehavior.Controls.Add(this.RbtIntersect);
            this.BoxBehavior.Controls.Add(this.RbtUnion);
            this.BoxBehavior.Location = new System.Drawing.Point(8, 32);
            this.BoxBehavior.Name = "BoxBehavior";
            this.BoxBehavior.Size = new System.Drawing.Size(495, 57);
            this.BoxBehavior.TabIndex = 3;
            this.BoxBehavior.TabStop = false;
            this.BoxBehavior.Text = "Behavior of Filters";
            // 
            // RbtIntersect
            // 
            this.RbtIntersect.AutoSize = true;
            this.RbtIntersect.Dock = System.Windows.Forms.DockStyle.Top;
            this.RbtIntersect.Location = new System.Drawing.Point(3, 32);
            this.RbtIntersect.Name = "RbtIntersect";
            this.RbtIntersect.Size = new System.Drawing.Size(489, 16);
            this.RbtIntersect.TabIndex = 3;
            this.RbtIntersect.Text = "Intersect of Production Order and Resource Filters";
            this.RbtIntersect.UseVisualStyleBackColor = true;
            // 
            // RbtUnion
            // 
            this.RbtUnion.AutoSize = true;
            this.RbtUnion.Dock = System.Windows.Forms.DockStyle.Top;
            this.RbtUnion.Location = new System.Drawing.Point(3, 16);
            this.RbtUnion.Name = "RbtUnion";
            this.RbtUnion.Size = new System.Drawing.Size(489, 16);
            this.RbtUnion.TabIndex = 2;
            this.RbtUnion.Text = "Union of Production Order and Resource Filters";
            this.RbtUnion.UseVisualStyleBackColor = true;
            // 
            // TxtProductionOrder
            // 
            this.TxtProductionOrder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TxtProductionOrder.Location = new System.Drawing.Point(161, 6);
            this.TxtProductionOrder.Name = "TxtProductionOrder";
            this.TxtProductionOrder.Size = new System.Drawing.Size(342, 20);
            this.TxtProductionOrder.TabIndex = 1;
            this.TxtProductionOrder.TextChanged += new System.EventHandler(this.TxtProductionOrder_TextChanged);
            // 
            // LblProductionOrder
            // 
            this.LblProductionOrder.AutoSize = true;
            this.LblProductionOrder.Location = new System.Drawing.Point(6, 9);
            this.LblProductionOrder.Name = "LblProductionOrder";
            this.LblProductionOrder.Size = new System.Drawing.Size(143, 12);
            this.LblProductionOrder.TabIndex = 0;
            this.LblProductionOrder.Text = "Production Orders to highlight";
            // 
            // BtnCancel
            // 
            this.BtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.Location = new System.Drawing.Point(81, 349);
            this.BtnCancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(64, 21);
            this.BtnCancel.TabIndex = 24;
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.UseVisualStyleBackColor = true;
            // 
            // BtnOk
            // 
            this.BtnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnOk.Location = new System.Drawing.Point(12, 349);
            this.BtnOk.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(64, 21);
            this.BtnOk.TabIndex = 23;
            this.BtnOk.Text = "Ok";
            this.BtnOk.UseVisualStyleBackColor = true;
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // GalnoVikFilterForm
            // 
            this.AcceptButton = this.BtnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BtnCancel;
            this.ClientSize = new System.Drawing.Size(541, 381);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnOk);
            this.Controls.Add(this.TabPages);
            this.Font = new System.Drawing.Font("Tahoma", 7.5F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "GalnoVikFilterForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Filters";
            this.TabPages.ResumeLayout(false);
            this.PageWorkCenters.ResumeLayout(false);
            this.PageWorkCenters.PerformLayout();
            this.PageEmployees.ResumeLayout(false);
            this.PageEmployees.PerformLayout();
            this.PageTools.ResumeLayout(false);
            this.PageTools.PerformLayout();
            this.PageProductionOrder.ResumeLayout(false);
            this.PageProductionOrder.PerformLayout();
            this.BoxBehavior.ResumeLayout(false);
            this.BoxBehavior.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl TabPages;
        private System.Windows.Forms.TabPage PageWorkCenters;
        private System.Windows.Forms.TabPage PageEmployees;
        private System.Windows.Forms.Button BtnCancel;
        private System.Windows.Forms.Button BtnOk;
        private System.Windows.Forms.TabPage PageTools;
        private System.Windows.Forms.CheckBox ChkWorkCenters;
        private System.Windows.Forms.CheckBox ChkEmployees;
        private System.Windows.Forms.CheckBox ChkTools;
        private System.Windows.Forms.TreeView TreeWorkCenters;
        private System.Windows.Forms.TreeView TreeEmployees;
        private System.Windows.Forms.TreeView TreeTools;
        private System.Windows.Forms.ImageList ImageList;
        private System.Windows.Forms.TabPage PageProductionOrder;
        private System.Windows.Forms.GroupBox BoxBehavior;
        private System.Windows.Forms.RadioButton RbtIntersect;
        private System.Windows.Forms.RadioButton RbtUnion;
        private System.Windows.Forms.TextBox TxtProductionOrder;
        private System.Windows.Forms.Label LblProductionOrder;
    }
}
