namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    partial class MapShapeControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapShapeControl));
            this.mapShape = new MapShapeImageControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnZoom = new System.Windows.Forms.Button();
            this.btnZoomCurrentLocation = new System.Windows.Forms.Button();
            this.btnZoomOut = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mapShape)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mapShape
            // 
            resources.ApplyResources(this.mapShape, "mapShape");
            this.mapShape.Name = "mapShape";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.btnZoom);
            this.panel1.Controls.Add(this.btnZoomCurrentLocation);
            this.panel1.Controls.Add(this.btnZoomOut);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btnZoom
            // 
            resources.ApplyResources(this.btnZoom, "btnZoom");
            this.btnZoom.Name = "btnZoom";
            this.btnZoom.Click += new System.EventHandler(this.btnZoom_Click);
            // 
            // btnZoomCurrentLocation
            // 
            resources.ApplyResources(this.btnZoomCurrentLocation, "btnZoomCurrentLocation");
            this.btnZoomCurrentLocation.Name = "btnZoomCurrentLocation";
            this.btnZoomCurrentLocation.Click += new System.EventHandler(this.btnZoomCurrentLocation_Click);
            // 
            // btnZoomOut
            // 
            resources.ApplyResources(this.btnZoomOut, "btnZoomOut");
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // MapShapeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Controls.Add(this.mapShape);
            this.Controls.Add(this.panel1);
            this.Name = "MapShapeControl";
            ((System.ComponentModel.ISupportInitialize)(this.mapShape)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private MapShapeImageControl mapShape;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnZoom;
        private System.Windows.Forms.Button btnZoomCurrentLocation;
        private System.Windows.Forms.Button btnZoomOut;
    }
}
