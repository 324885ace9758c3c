/*
 * Shows and checks the COD (cash on delivery) amounts at delivery for the vehicle recovery that
 * the current inspection belongs to. GetSelectStatement runs first: it finds the recovery, loads
 * any stored shortage reason, and points persistence at the recovery's work item. BeforeDialog
 * then shows the reason and authorisation controls when a reason was stored, and fills the
 * authoriser list with COD bank users. IsValid accepts the form only when the collected and
 * delivered amounts cover the COD amount, or when a shortage reason is given; otherwise it reveals
 * the hidden fields.
 */
using System;
using System.Collections.Generic;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(Shared.Enums.enumWorkItemTypes.CODAtDelivery)]
    public class CODAtDelivery : RootPersistableDynamicFormWorkItem
    {
        string CODReason;
        string CODAuthorization;
        string VehicleRecoveryID;
        private ComboBox cboAuthorisedBy;
        private Label lblAuthorizedBy_Label;

        /// <summary>
        /// The order matters here. The first query looks up the recovery by PersistanceWorkItemGuid
        /// before persistanceWorkItemGuid is overwritten below. If no inspection row matches, an
        /// exception is thrown that includes the SQL that failed.
        /// </summary>
        protected override string GetSelectStatement(Controls.Xml.XmlRenderControl rc, string tableName, string[] columns)
        {
            string.Join(",", rc.ValuesBoundKeys.ToArray());
            string vehicleRecoveryIdSql = string.Format("SELECT VehicleRecoveryID FROM VehicleRecoveryInspections WHERE WorkItemGuid = '{0}'", this.PersistanceWorkItemGuid);
            VehicleRecoveryID = DataAccess.ExecuteScalar<string>(vehicleRecoveryIdSql);
            if (string.IsNullOrEmpty(VehicleRecoveryID))
                throw new Exception("VehicleRecoveryID not found : " + vehicleRecoveryIdSql);
            // Strips every "_d" from the ID, so a value like "R7_d" becomes "R7" and matches the
            // VehicleRecoveries and form tables.
            VehicleRecoveryID = VehicleRecoveryID.Replace("_d", "");

            CODReason = DataAccess.ExecuteScalar<string>(
                string.Format(@"SELECT CODShortageReason FROM [{0}] WHERE VehicleRecoveryID = '{1}'", tableName, VehicleRecoveryID));

            // Later persistence uses the VehicleRecoveries work item rather than the inspection's
            // own work item.
            persistanceWorkItemGuid = DataAccess.ExecuteScalar<Guid>(string.Format("SELECT WorkItemGuid FROM VehicleRecoveries WHERE VehicleRecoveryID = '{0}'", VehicleRecoveryID));

            // A stored CODAmountAtDelivery of -1 is replaced by the outstanding balance. For
            // example, a CODAmount of 500 with 200 at collection shows 300 as the delivery amount.
            return string.Format(@"SELECT CODShortageReason, CODAmount, CODAmountAtCollection, CASE CODAmountAtDelivery WHEN -1 THEN CONVERT(float,CODAmount - CODAmountAtCollection) ELSE CODAmountAtDelivery END as CODAmountAtDelivery FROM [{0}] WHERE VehicleRecoveryID = '{1}'", tableName, VehicleRecoveryID);
        }

        /// <summary>
        /// The shortage reason controls are made visible only when GetSelectStatement loaded a
        /// non-empty CODReason. The CODAuthorization combo box is filled every time this runs.
        /// </summary>
        public override void BeforeDialog()
        {
            foreach (Control xmlControl in xmlRenderControl.Controls)
            {
                if (xmlControl.Name == "CODShortageReason" && !string.IsNullOrEmpty(CODReason))
                    xmlControl.Visible = true;
                if (xmlControl.Name == "CODShortageReason_Label" && !string.IsNullOrEmpty(CODReason))
                    xmlControl.Visible = true;
                if (xmlControl.Name == "CODAuthorization")
                {
                    if (!string.IsNullOrEmpty(CODAuthorization))
                        xmlControl.Visible = true;
                    cboAuthorisedBy = (ComboBox)xmlControl;
                    cboAuthorisedBy.ValueMember = "Value";
                    cboAuthorisedBy.DisplayMember = "Text";
                    // Lists users of the CODBank user type, ordered by first name. Each item
                    // stores the UserGuid as its value and shows "FirstName LastName" as its text.
                    List<object[]> usersList = DataAccess.ExecuteObjectArrayList(string.Format(@"SELECT [UserGuid], [FirstName] + ' ' + [LastName] as DisplayName FROM Users WHERE UserTypeID = {0} ORDER BY [FirstName]", (int) Shared.Enums.enumUserTypes.CODBank));
                    usersList.ForEach(p => cboAuthorisedBy.Items.Add(new ComboBoxItem { Value = p[0].ToString(),Text = p[1].ToString() }));
                }
                else if (xmlControl.Name == "CODAuthorization_Label")
                {
                    lblAuthorizedBy_Label = (Label)xmlControl;
                    if (!string.IsNullOrEmpty(CODAuthorization))
                        xmlControl.Visible = true;
                }
            }
        }

        public override bool IsValid()
        {
            if (!base.IsValid()) return false;

            if (xmlRenderControl == null)
                return false;

            // Uses the non-short-circuit "|", so all three values are read. Any empty amount
            // rejects the form before the amounts are converted to double.
            if (xmlRenderControl.Values["CODAmountAtCollection"].ToString() == string.Empty |
                xmlRenderControl.Values["CODAmountAtDelivery"].ToString() == string.Empty |
                xmlRenderControl.Values["CODAmount"].ToString() == string.Empty)
            {
                ValidationError = "Please enter a CODAmount.";
                return false;
            }

            double CODAmtColl = Convert.ToDouble(xmlRenderControl.Values["CODAmountAtCollection"]);
            double CODAmtDell = Convert.ToDouble(xmlRenderControl.Values["CODAmountAtDelivery"]);
            double CODAmt = Convert.ToDouble(xmlRenderControl.Values["CODAmount"]);
            // This local CODReason holds the form's current value and hides the field loaded from
            // the database.
            string CODReason = Convert.ToString(xmlRenderControl.Values["CODShortageReason"]);

            // Collection 200 plus delivery 250 against an amount of 500 gives 450, which is less
            // than 500. The form then passes only if a shortage reason has been typed.
            if ((CODAmtColl + CODAmtDell >= CODAmt) | CODReason != string.Empty)
                return true;

            // On a shortfall with no reason, the reason and authorisation controls are shown and
            // the reason box gets focus, so the user can complete them.
            ValidationError = "Please specify the reason for the COD shortage";
            foreach (Control xmlControl in xmlRenderControl.Controls)
            {
                if (xmlControl.Name == "CODShortageReason")
                {
                    xmlControl.Visible = true;
                    xmlControl.Focus();
                }
                if (xmlControl.Name == "CODShortageReason_Label")
                    xmlControl.Visible = true;
                if (xmlControl.Name == "CODAuthorization")
                    xmlControl.Visible = true;
                if (xmlControl.Name == "CODAuthorization_Label")
                    xmlControl.Visible = true;
            }
            return false;
        }
    }
}
