/*
 * Shows caller-supplied controls in a panel that fills the form, under an Accept and a Reject menu
 * item. Callers fill ControlHost and may set OnAccept or OnReject, and choosing a menu item runs
 * that callback before setting DialogResult. Setting DialogResult ends a form shown with
 * ShowDialog.
 */
using System;
using System.Windows.Forms;

namespace ZenroLin.Mobile.WorkItems
{
    public class WorkItemSubForm : ZenroLin.Mobile.Style.StyledForm
    {
        public Action OnAccept { get; set; }
        public Action OnReject { get; set; }
        /// <summary>
        /// Returns the fill-docked panel, so added controls share the whole client area below the
        /// menu.
        /// </summary>
        public Panel ControlHost
        {
            get { return pnlHost; }
        }

        private void InitializeComponent()
        { 
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuAccept = new System.Windows.Forms.MenuItem();
            this.mnuReject = new System.Windows.Forms.MenuItem();
            this.pnlHost = new System.Windows.Forms.Panel();
            this.SuspendLayout(); 
            // 
            // mainMenu1 
            // 
            this.mainMenu1.MenuItems.Add(this.mnuAccept);
            this.mainMenu1.MenuItems.Add(this.mnuReject);
            // 
            // mnuAccept 
            // 
            this.mnuAccept.Text = "Accept"; 
            // 
            // mnuReject 
            // 
            this.mnuReject.Text = "Reject";
            this.mnuAccept.Click +=new EventHandler(mnuAccept_Click);
            this.mnuReject.Click +=new EventHandler(mnuReject_Click);
            // 
            // pnlHost 
            // 
            this.pnlHost.Dock = System.Windows.Forms.DockStyle.Fill; 
            this.pnlHost.Location = new System.Drawing.Point(0, 0); 
            this.pnlHost.Name = "pnlHost"; 
            this.pnlHost.Size = new System.Drawing.Size(240, 268); 
            // 
            // WorkItemSubForm 
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F); 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi; 
            this.AutoScroll = true; 
            this.ClientSize = new System.Drawing.Size(240, 268); 
            this.Controls.Add(this.pnlHost); 
            this.Menu = this.mainMenu1;
            this.Name = "WorkItemSubForm"; 
            this.Text = "WorkItemSubForm";
            this.ResumeLayout(false); 
 
        }

        public WorkItemSubForm()
        {
            InitializeComponent();
        }
 
        #region Event Handlers 
        #region Menu Events 
        private void mnuAccept_Click(object sender, EventArgs e) 
        { 
            try
            {
                // A null callback is skipped, and the form still returns OK.
                if(OnAccept != null)
                    OnAccept();
                // This runs only after the callback returns, so if the callback throws, the catch
                // leaves DialogResult unset and the form stays open.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            catch(Exception ex)
            {
                Exceptions.ExceptionHandling.HandleException(ex, true);
            }
        } 
 
        private void mnuReject_Click(object sender, EventArgs e) 
        {
            try
            {
                if (OnReject != null)
                    OnReject();
                // Reached only when OnReject did not throw.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandling.HandleException(ex, true);
            }
        } 
        #endregion Menu Events 
        #endregion Event Handlers 
 
        #region Controls 
        private System.ComponentModel.IContainer components; 
        private MainMenu mainMenu1; 
        private System.Windows.Forms.MenuItem mnuAccept; 
        private System.Windows.Forms.MenuItem mnuReject; 
        private System.Windows.Forms.Panel pnlHost; 
        #endregion Controls 
         
        /// <summary> 
        /// Clean up any resources being used. 
        /// </summary> 
        protected override void Dispose(bool disposing) 
        { 
            if (disposing && components != null) 
            { 
                components.Dispose(); 
            } 
            base.Dispose(disposing); 
        } 
    } 
}
