namespace ZenroLin.Mobile.Controls
{
	partial class RefuelingStationControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.pnlHeader = new System.Windows.Forms.Panel();
			this.btnClearVehicleRegNo = new System.Windows.Forms.Button();
			this.cboVehicleBarcodes = new BarcodeScannerComboBox();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.tabs = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.tabAttendantSignature = new System.Windows.Forms.TabPage();
			this.tabDriverSignature = new System.Windows.Forms.TabPage();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.pnlHeader.SuspendLayout();
			this.pnlMain.SuspendLayout();
			this.tabs.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.BackColor = System.Drawing.SystemColors.Info;
			this.pnlHeader.Controls.Add(this.btnClearVehicleRegNo);
			this.pnlHeader.Controls.Add(this.cboVehicleBarcodes);
			this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(240, 30);
			// 
			// btnClearVehicleRegNo
			// 
			this.btnClearVehicleRegNo.Enabled = false;
			this.btnClearVehicleRegNo.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.btnClearVehicleRegNo.Location = new System.Drawing.Point(215, 3);
			this.btnClearVehicleRegNo.Name = "btnClearVehicleRegNo";
			this.btnClearVehicleRegNo.Size = new System.Drawing.Size(22, 21);
			this.btnClearVehicleRegNo.TabIndex = 2;
			this.btnClearVehicleRegNo.Text = " X";
			this.btnClearVehicleRegNo.Click += new System.EventHandler(this.btnClearVehicleRegNo_Click);
			// 
			// cboVehicleBarcodes
			// 
			this.cboVehicleBarcodes.Location = new System.Drawing.Point(4, 4);
			this.cboVehicleBarcodes.Name = "cboVehicleBarcodes";
			this.cboVehicleBarcodes.Size = new System.Drawing.Size(209, 20);
			this.cboVehicleBarcodes.TabIndex = 0;
			this.cboVehicleBarcodes.Text = "barcodeScannerComboBox1";
			this.cboVehicleBarcodes.SelectedIndexChanged += new System.EventHandler(this.cboVehicleBarcodes_SelectedIndexChanged);
			// 
			// pnlMain
			// 
			this.pnlMain.BackColor = System.Drawing.SystemColors.Control;
			this.pnlMain.Controls.Add(this.tabs);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 30);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(240, 245);
			// 
			// tabs
			// 
			this.tabs.Controls.Add(this.tabGeneral);
			this.tabs.Controls.Add(this.tabAttendantSignature);
			this.tabs.Controls.Add(this.tabDriverSignature);
			this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabs.Location = new System.Drawing.Point(0, 0);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(240, 245);
			this.tabs.TabIndex = 3;
			this.tabs.Visible = false;
			// 
			// tabGeneral
			// 
			this.tabGeneral.Location = new System.Drawing.Point(0, 0);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Size = new System.Drawing.Size(240, 222);
			this.tabGeneral.Text = "General";
			// 
			// tabAttendantSignature
			// 
			this.tabAttendantSignature.Location = new System.Drawing.Point(0, 0);
			this.tabAttendantSignature.Name = "tabAttendantSignature";
			this.tabAttendantSignature.Size = new System.Drawing.Size(232, 219);
			this.tabAttendantSignature.Text = "Attendant";
			// 
			// tabDriverSignature
			// 
			this.tabDriverSignature.Location = new System.Drawing.Point(0, 0);
			this.tabDriverSignature.Name = "tabDriverSignature";
			this.tabDriverSignature.Size = new System.Drawing.Size(232, 219);
			this.tabDriverSignature.Text = "Driver";
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 275);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(240, 22);
			this.statusBar1.Text = "Idle";
			// 
			// RefuelingStationControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.pnlMain);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.pnlHeader);
			this.Name = "RefuelingStationControl";
			this.Size = new System.Drawing.Size(240, 297);
			this.pnlHeader.ResumeLayout(false);
			this.pnlMain.ResumeLayout(false);
			this.tabs.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel pnlHeader;
		private System.Windows.Forms.Button btnClearVehicleRegNo;
		private BarcodeScannerComboBox cboVehicleBarcodes;
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.TabControl tabs;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.TabPage tabAttendantSignature;
		private System.Windows.Forms.TabPage tabDriverSignature;
	}
}
