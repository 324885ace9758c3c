namespace ZenroLin.Mobile.Controls
{
    partial class ChangeDriverControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.nextTimer = new System.Windows.Forms.Timer();
            this.lblInstruction = new System.Windows.Forms.Label();
            this.cmbDrivers = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // lblInstruction
            // 
            this.lblInstruction.Location = new System.Drawing.Point(3, 11);
            this.lblInstruction.Name = "lblInstruction";
            this.lblInstruction.Size = new System.Drawing.Size(237, 32);
            this.lblInstruction.Text = "I {Driver} hand over all my uncompleted workitems to:";
            // 
            // cmbDrivers
            // 
            this.cmbDrivers.Location = new System.Drawing.Point(15, 47);
            this.cmbDrivers.Name = "cmbDrivers";
            this.cmbDrivers.Size = new System.Drawing.Size(206, 22);
            this.cmbDrivers.TabIndex = 6;
            // 
            // signatureControl
            // 
            this.signatureControl.Location = new System.Drawing.Point(0, 77);
            this.signatureControl.Name = "signatureControl";
            this.signatureControl.Size = new System.Drawing.Size(240, 196);
            this.signatureControl.TabIndex = 13;
            // 
            // ChangeDriverControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.signatureControl);
            this.Controls.Add(this.cmbDrivers);
            this.Controls.Add(this.lblInstruction);
            this.Name = "ChangeDriverControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Timer nextTimer;
        private System.Windows.Forms.Label lblInstruction;
        private System.Windows.Forms.ComboBox cmbDrivers;
        private SignatureControl signatureControl;
    }
}
