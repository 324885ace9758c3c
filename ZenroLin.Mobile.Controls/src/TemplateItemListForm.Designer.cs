namespace ZenroLin.Mobile.Controls
{
    partial class TemplateItemListForm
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

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnBack = new System.Windows.Forms.MenuItem();
            this.mnuCreate = new System.Windows.Forms.MenuItem();
            this.templateItemsControl1 = new ZenroLin.Mobile.Controls.TemplateItemsControl();
            this.headerControl1 = new ZenroLin.Mobile.Controls.HeaderControl();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.btnBack);
            this.mainMenu1.MenuItems.Add(this.mnuCreate);
            // 
            // btnBack
            // 
            this.btnBack.Text = "Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // mnuCreate
            // 
            this.mnuCreate.Text = "Create";
            this.mnuCreate.Click += new System.EventHandler(this.mnuCreate_Click);
            // 
            // templateItemsControl1
            // 
            this.templateItemsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.templateItemsControl1.Location = new System.Drawing.Point(0, 40);
            this.templateItemsControl1.Name = "templateItemsControl1";
            this.templateItemsControl1.Size = new System.Drawing.Size(240, 228);
            this.templateItemsControl1.TabIndex = 0;
            // 
            // headerControl1
            // 
            this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl1.FilterValue = false;
            this.headerControl1.Location = new System.Drawing.Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.PaintWhenWorking = true;
            this.headerControl1.ShowFilterForIncompleteOnly = true;
            this.headerControl1.Size = new System.Drawing.Size(240, 40);
            this.headerControl1.TabIndex = 1;
            this.headerControl1.TabStop = false;
            // 
            // TemplateItemListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.templateItemsControl1);
            this.Controls.Add(this.headerControl1);
            this.Menu = this.mainMenu1;
            this.Name = "TemplateItemListForm";
            this.Text = "Template List";
            this.GotFocus += new System.EventHandler(this.TemplateItemListForm_GotFocus);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem btnBack;
        private System.Windows.Forms.MenuItem mnuCreate;
        private TemplateItemsControl templateItemsControl1;
        private HeaderControl headerControl1;
    }
}
