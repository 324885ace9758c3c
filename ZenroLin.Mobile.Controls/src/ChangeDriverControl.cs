using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Represents a Driver
    /// </summary>
    class Driver
    {
        /// <summary>
        /// Gets or sets the user's guid.
        /// </summary>
        public Guid UserGuid { get; set; }
        /// <summary>
        /// Gets or sets the user's fullname.
        /// </summary>
        public String FullName { get; set; }
    }

    /// <summary>
    /// ChangeDriverControl
    /// </summary>
    public partial class ChangeDriverControl : UserControl
    {
        /// <summary>
        /// ChangeDriverControl constructor.
        /// </summary>
        public ChangeDriverControl()
        {
            // The signature control is created before InitializeComponent because the designer
            // code only positions and adds the existing instance; it never constructs it.
            signatureControl = new ZenroLin.Mobile.Controls.SignatureControl(false);
            signatureControl.Load();

            InitializeComponent();

            // The instruction text carries a "{Driver}" placeholder that is replaced with the
            // signed-in user's display name.
            this.lblInstruction.Text = this.lblInstruction.Text.Replace("{Driver}", GlobalData.CurrentUser.DisplayName);
            this.signatureControl.SignatureBy = GlobalData.CurrentUser.DisplayName;

            this.cmbDrivers.ValueMember = "UserGuid";
            this.cmbDrivers.DisplayMember = "FullName";
            // The placeholder entry always sits at index 0 with Guid.Empty, so NewDriver returns
            // Guid.Empty until a real driver is chosen.
            this.cmbDrivers.Items.Add(new Driver
                                        {
                                            FullName = "-- Select --",
                                            UserGuid = Guid.Empty
                                        });
            this.cmbDrivers.SelectedIndex = 0;

            // Column 0 of each row is read as the user guid and columns 3 and 4 are joined with a
            // space as the full name, e.g. "Anna" and "Berg" give "Anna Berg".
            List<object[]> result = DataAccess.ExecuteObjectArrayList(QueryHelper.UsersSelect);
            //Add all drivers.
            result.ForEach(p => cmbDrivers.Items.Add(new Driver
                                                        {
                                                            FullName = Convert.ToString(p[3]) + " " + Convert.ToString(p[4]),
                                                            UserGuid = (Guid)p[0]
                                                        }));
        }

        #region Public Properties
        /// <summary>
        /// Gets or sets the name of the user who signed.
        /// </summary>
        public string SignatureBy
        {
            get { return this.signatureControl.SignatureBy; }
            set { this.signatureControl.SignatureBy = value; }
        }
        /// <summary>
        /// Gets or sets the signature data.
        /// </summary>
        public string SignatureData
        {
            get { return this.signatureControl.SignatureData; }
            set { this.signatureControl.SignatureData = value; }
        }
        /// <summary>
        /// Gets the new driver's user guid
        /// </summary>
        public Guid NewDriver
        {
            get { return ((Driver)this.cmbDrivers.SelectedItem).UserGuid; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Cleans up resources used by this instance.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
