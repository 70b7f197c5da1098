namespace ValmeTor.BxPPSForms
{
	partial class UC_BoMUsage
	{
		/// <summary> 
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		/// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region 구성 요소 디자이너에서 생성한 코드

		/// <summary> 
		/// 디자이너 지원에 필요한 메서드입니다.
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UC_BoMUsage));
			this.Tree = new BxLib.CustomControls.TxTreeControl();
			this.Images = new System.Windows.Forms.ImageList(this.components);
			this.BtnOk = new BxLib.TxWinButton();
			this.SuspendLayout();
			// 
			// Tree
			// 
			this.Tree.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.Tree.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.Tree.CanSelectNode = false;
			this.Tree.DoubleClickExpandOrCollapse = true;
			this.Tree.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Tree.ImageList = this.Images;
			this.Tree.Location = new System.Drawing.Point(3, 3);
			this.Tree.Name = "Tree";
			this.Tree.SelectedNode = null;
			this.Tree.ShowCheckboxes = false;
			this.Tree.Size = new System.Drawing.Size(828, 368);
			this.Tree.TabIndex = 0;
			this.Tree.YellowArrowClick += new BxLib.CustomControls.TxTreeControl.BxTreeControlEvent(this.Tree_YellowArrowClick);
			// 
			// Images
			// 
			this.Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Images.ImageStream")));
			this.Images.TransparentColor = System.Drawing.Color.Transparent;
			this.Images.Images.SetKeyName(0, "Product.png");
			this.Images.Images.SetKeyName(1, "Material.png");
			this.Images.Images.SetKeyName(2, "Operation.png");
			this.Images.Images.SetKeyName(3, "Cost.png");
			this.Images.Images.SetKeyName(4, "UnfinishedMaterial.png");
			this.Images.Images.SetKeyName(5, "UnfinishedProduct.png");
			this.Images.Images.SetKeyName(6, "PhantomItem.png");
			this.Images.Images.SetKeyName(7, "MaterialMake.png");
			this.Images.Images.SetKeyName(8, "SupplierMaterial.png");
			this.Images.Images.SetKeyName(9, "ByProduct.png");
			this.Images.Images.SetKeyName(IMAGEIDX_Check, "Check.png");
			// 
			// BtnOk
			// 
			this.BtnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.BtnOk.ButtonText = null;
			this.BtnOk.Location = new System.Drawing.Point(3, 377);
			this.BtnOk.Name = "BtnOk";
			this.BtnOk.Size = new System.Drawing.Size(64, 19);
			this.BtnOk.TabIndex = 1;
			this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
			// 
			// UC_BoMUsage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.BtnOk);
			this.Controls.Add(this.Tree);
			this.Name = "UC_BoMUsage";
			this.Size = new System.Drawing.Size(834, 399);
			this.ResumeLayout(false);

		}

		#endregion

		public BxLib.CustomControls.TxTreeControl Tree;
		private System.Windows.Forms.ImageList Images;
		public BxLib.TxWinButton BtnOk;
	}
}
