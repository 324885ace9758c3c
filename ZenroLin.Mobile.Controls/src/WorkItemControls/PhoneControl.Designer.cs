using ZenroLin.Mobile.WinApi;
using System.Windows.Forms;


namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public partial class PhoneControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhoneControl));
            this.lblDestination = new System.Windows.Forms.Label();
            this.pcbPhone = new System.Windows.Forms.PictureBox();
            this.stbStatus = new System.Windows.Forms.StatusBar();
            this.SuspendLayout();
            // 
            // lblDestination
            // 
            this.lblDestination.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDestination.Location = new System.Drawing.Point(0, 0);
            this.lblDestination.Name = "lblDestination";
            this.lblDestination.Size = new System.Drawing.Size(265, 20);
            this.lblDestination.Text = "Destination:";
            // 
            // pcbPhone
            // 
            this.pcbPhone.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.pcbPhone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pcbPhone.Image = ((System.Drawing.Image)(resources.GetObject("pcbPhone.Image")));
            this.pcbPhone.Location = new System.Drawing.Point(0, 20);
            this.pcbPhone.Name = "pcbPhone";
            this.pcbPhone.Size = new System.Drawing.Size(265, 253);
            this.pcbPhone.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // stbStatus
            // 
            this.stbStatus.Location = new System.Drawing.Point(0, 273);
            this.stbStatus.Name = "stbStatus";
            this.stbStatus.Size = new System.Drawing.Size(265, 22);
            // 
            // PhoneControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pcbPhone);
            this.Controls.Add(this.stbStatus);
            this.Controls.Add(this.lblDestination);
            this.Name = "PhoneControl";
            this.Size = new System.Drawing.Size(265, 295);
            this.ResumeLayout(false);

        }
    }
}
