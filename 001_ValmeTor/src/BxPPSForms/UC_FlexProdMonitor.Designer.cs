namespace ValmeTor.BxPPSForms
{
	partial class UC_FlexProdMonitor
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
			this.FlexProdMonitor = new BxPPSFlexProdMonitor.BxPPSFlexProdMonitorControl();
			this.SuspendLayout();
			// 
			// FlexProdMonitor
			// 
			this.FlexProdMonitor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(0)))), ((int)(((byte)(104)))));
			this.FlexProdMonitor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FlexProdMonitor.Font = new System.Drawing.Font("Arial", 24F);
			this.FlexProdMonitor.Location = new System.Drawing.Point(0, 0);
			this.FlexProdMonitor.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
			this.FlexProdMonitor.Name = "FlexProdMonitor";
			this.FlexProdMonitor.ServerURL = "http://microsoft.com";
			this.FlexProdMonitor.Size = new System.Drawing.Size(480, 320);
			this.FlexProdMonitor.TabIndex = 1;
			// 
			// UC_FlexProdMonitor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.FlexProdMonitor);
			this.Name = "UC_FlexProdMonitor";
			this.Size = new System.Drawing.Size(480, 320);
			this.ResumeLayout(false);

		}

		#endregion

		private BxPPSFlexProdMonitor.BxPPSFlexProdMonitorControl FlexProdMonitor;
	}
}
