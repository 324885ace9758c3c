/*
 * Builds a signature work item from an XML form on top of the checkpoint-scanning work item,
 * storing to the Signatures table. GetXMLDocument can swap the comments form for a checkpoint
 * variant when the parent visit's customer has matching checkpoints, and puts Image on the draw
 * control. BeforeDialog finds the signer text box and employee combo among the rendered controls.
 * IsValid copies the chosen employee into a hidden signer box. AssignOverrideValues fills an empty
 * signer name from recovery or licence-disk rows. Save marks SignatureBy as changed and copies the
 * signature data into Data before the base save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Controller;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Signature WorkItem
    /// </summary>
    [WorkItemType(enumWorkItemTypes.Signature)] 
    public class SignatureWorkItem : ScanCheckPointWorkItem
    {
        public const string SignatureTableName = "Signatures";
        public const string XMLFileName = "ZenroLin.Mobile.WorkItems.Signature.Signature.xml";
        public const string XMLFileNameWithPrint = "ZenroLin.Mobile.WorkItems.Signature.SignatureWithPrint.xml";

        private TextBox txtSignatureBy;
        private ComboBox cboEmployeeNumber;


        /// <summary>
        /// When not empty, GetXMLDocument writes this value into the Image attribute of the draw
        /// control in the form XML.
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Defaults to true; when false, AssignOverrideValues passes the values to the base
        /// unchanged.
        /// </summary>
        public bool PrepopulateSignatureBy    { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SignatureWorkItem()
        {
            this.DisableSync = true;
            this.TableName = SignatureTableName;
            this.XmlForm = XMLFileName;
            this.SelfPersist = true;
            this.PrepopulateSignatureBy = true;
        }

        /// <summary>
        /// Before the form is showned
        /// </summary>
        public override void BeforeDialog()
        {
            base.BeforeDialog();

            try
            {
                // Only direct children of the rendered control are searched, and the as casts
                // leave a field null when a control with that name has another type.
                foreach (Control ctrl in this.xmlRenderControl.Controls)
                {
                    if ("SignatureBy".Equals(ctrl.Name, StringComparison.CurrentCultureIgnoreCase))
                        this.txtSignatureBy = ctrl as TextBox;

                    if ("EmployeeNumber".Equals(ctrl.Name, StringComparison.CurrentCultureIgnoreCase))
                        this.cboEmployeeNumber = ctrl as ComboBox;
                }

            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

        }

        protected override void AssignOverrideValues(Dictionary<string, object> values)
        {
            // Prepopulate the workitem
            if (this.PrepopulateSignatureBy)
            {
                var signatureBy = string.Empty;

                // Check if vehicle signature
                if (DataAccess.HasTable("VehicleRecoveries"))
                {
                    // Joins first name and surname with a space, dropping empty or null parts,
                    // from recovery rows tied to this item, its parent or the root work item; for
                    // example FirstName "Ann" with a null Surname gives "Ann ".
                    signatureBy = DataAccess.ExecuteScalarParams<string>(@"SELECT CASE WHEN VehicleRecoveries.FirstName = '' OR VehicleRecoveries.FirstName is null THEN '' ELSE VehicleRecoveries.FirstName + ' ' END + 
	                                                                    CASE WHEN VehicleRecoveries.Surname = '' OR VehicleRecoveries.Surname is null THEN '' ELSE VehicleRecoveries.Surname END 
                                                                    FROM VehicleRecoveries
                                                                    WHERE VehicleRecoveries.WorkItemGuid = @WorkItemGuid OR
	                                                                    VehicleRecoveries.WorkItemGuid = @ParentWorkItemGuid OR
	                                                                    VehicleRecoveries.WorkItemGuid = @RootWorkItemGuid",
                                                        new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", WorkItemGuid),
                                                        new System.Data.SqlServerCe.SqlCeParameter("ParentWorkItemGuid", ParentWorkItemGuid),
                                                        new System.Data.SqlServerCe.SqlCeParameter("RootWorkItemGuid", WIController.Current.RootWorkItemGuid));
                }

                // The licence disk is only a fallback, used when no recovery table exists or its
                // query gave no name.
                if (string.IsNullOrEmpty(signatureBy))
                {
                    // Alternatively the drivers name and surname can be used
                    if (DataAccess.HasTable("DriversLicenseDisks"))
                    {
                        // Matches the same three work item guids as the recovery query, but joins
                        // the two names without the empty checks.
                        signatureBy = DataAccess.ExecuteScalarParams<string>(@"select Firstname + ' ' + LastName from DriversLicenseDisks
                                                                    WHERE DriversLicenseDisks.WorkItemGuid = @WorkItemGuid OR
	                                                                    DriversLicenseDisks.WorkItemGuid = @ParentWorkItemGuid OR
	                                                                    DriversLicenseDisks.WorkItemGuid = @RootWorkItemGuid",
                                                        new System.Data.SqlServerCe.SqlCeParameter("WorkItemGuid", WorkItemGuid),
                                                        new System.Data.SqlServerCe.SqlCeParameter("ParentWorkItemGuid", ParentWorkItemGuid),
                                                        new System.Data.SqlServerCe.SqlCeParameter("RootWorkItemGuid", WIController.Current.RootWorkItemGuid));

                    }
                }

                // A found name only fills a missing, null or empty SignatureBy; a value already
                // present is kept.
                if (!string.IsNullOrEmpty(signatureBy))
                {
                    // Set the signature by if it is empty?
                    if (!values.ContainsKey("SignatureBy"))
                    {
                        values.Add("SignatureBy", signatureBy);
                    }
                    else
                    {
                        if (values["SignatureBy"] == null || string.IsNullOrEmpty(values["SignatureBy"].ToString()))
                            values["SignatureBy"] = signatureBy;
                    }
                }
            }


            // The base override runs on every call, whether or not a name was filled in.
            base.AssignOverrideValues(values);
        }

        protected override XmlDocument GetXMLDocument()
        {
            // Only the comments form on a customer checkpoint is considered; the query finds
            // checkpoints whose barcode, with '$' removed, equals the ID of the type 1 customer on
            // the parent's visit.
            if (XmlForm == "ZenroLin.Mobile.WorkItems.Signature.SignatureWithComments.xml" && this.IsCustomerCheckPoint)
            {
                this.CheckPointsSelectSQL = String.Format(
@"SELECT cp.[Barcode],cp.[CheckpointID], cp.[CheckpointName]
	FROM WorkItems wi 
		INNER JOIN  CustomerVisits cv
			ON cv.WorkItemGuid = wi.WorkItemGuid
			AND wi.WorkItemGuid = '{0}'
		INNER JOIN Customers c
			ON c.CustomerID = cv.CustomerID
			AND c.CustomerTypeID =1
		INNER JOIN CheckPoints cp
			ON REPLACE(cp.Barcode,'$','') = c.[CustomerID]",
                                ParentWorkItemGuid);

                loadBarcodes();
                
                // With at least one barcode, XmlForm switches to the checkpoint variant before the
                // base call below loads the document.
                if (barcodes.Count >= 1)
                {                
                    XmlForm = "ZenroLin.Mobile.WorkItems.Signature.SignatureWithCommentsCheckpoint.xml";
                }

            }

            XmlDocument xmlDoc = base.GetXMLDocument();

            // Modify the XML if needed...
            if (!string.IsNullOrEmpty(Image))
            {
                // Targets the first control of the draw-control type in the form XML.
                var node = xmlDoc.SelectSingleNode("//Control[@Type= 'ZenroLin.Mobile.Controls.WorkItemControls.DrawControl']");

                // Update the node..
                ((XmlElement)node).SetAttribute("Image", Image);
            }


            return xmlDoc;
        }

        public override bool IsValid(){
            var result = base.IsValid();
            // Only after base validation passes, and only when the signer text box is hidden and
            // the employee combo exists, is the selection copied into it.
            if (result && this.txtSignatureBy != null && !this.txtSignatureBy.Visible && this.cboEmployeeNumber != null)
            {
                ComboBoxItem selectedNumber = cboEmployeeNumber.SelectedComboBoxItem();
                if (selectedNumber != null)
                {
                    this.txtSignatureBy.Text = selectedNumber.Text;
                    // Marks the signer box as changed after its text is set from the combo.
                    this.xmlRenderControl.AddChanged(this.txtSignatureBy);
                }
            }
            return result;
        }

        /// <summary>
        /// Save the WorkItem
        /// </summary>
        /// <returns></returns>
        public override void Save()
        {
            try
            {
                // SignatureBy is added to the changed names at most once, whether or not the user
                // edited the field.
                if (!this.xmlRenderControl.ChangedNames.Contains("SignatureBy"))
                {
                    this.xmlRenderControl.ChangedNames.Add("SignatureBy");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }


            // Retrieve the data..
            try
            {
                // The signature data, when present, becomes this item's Data; a failure while
                // reading it is ignored, so base.Save still runs.
                if (this.xmlRenderControl.Values.ContainsKey("SignatureData"))
                {
                    this.Data = this.xmlRenderControl.Values["SignatureData"].ToString();
                }


            }
            catch (Exception)
            {
            }

            base.Save();
        }
    }
}
