/*
 * Scans a driver's license disk into the DriversLicenseDisks table, checking the barcode's
 * document type before the base scanning logic accepts it. A driver's license is accepted, and an
 * identity document only while AllowZAID is true. Anything else is rejected with a message, and
 * the scanner is reset for another try.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Controls.Xml;
using System.Windows.Forms;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Shared.Enums;
using ZenroLin.Exceptions;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.ScanDriversLicenseDisk)]
    public class ScanDriversLicenseDiskWorkItem : ScanLicenseDiskBase
    {
        public const string c_DriversLicenseDisks = "DriversLicenseDisks";

        //extends properties in the base class
        public bool AllowZAID { get; set; }

        public ScanDriversLicenseDiskWorkItem()
        {
            TableName = c_DriversLicenseDisks;
            XmlForm = "ZenroLin.Mobile.WorkItems.ScanLicenseDisk.DriversLicenseDisk.xml";
            LicenseDiskColumnName = "DriversLicenseDiskData";
            // Identity documents are accepted by default; set AllowZAID to false to require a
            // driver's license.
            AllowZAID = true;
            DoNextOnValidLicense = true;
        }

        public override void BeforeDialog()
        {
            try
            {
                base.BeforeDialog();
                // Focus moves to the scan box only when the base setup provided one; errors are
                // logged, not rethrown.
                if (txtLicenseDiskData != null)
                {
                    txtLicenseDiskData.TryFocus();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        protected override void txtLicenseDiskData_ScannedWithBarcodeReadEventArgs(object sender, BarcodeReadEventArgs e)
        {

            // E.g. DocumentType "ID ZA" passes when AllowZAID is true and is rejected when it is
            // false, while "DL ZA" passes either way.
            if ("DL ZA".Equals(e.DocumentType) || (AllowZAID && "ID ZA".Equals(e.DocumentType)))
            {
                base.txtLicenseDiskData_ScannedWithBarcodeReadEventArgs(sender, e);
            }
            else
            {
                string message = "It seems that you did not scan a valid drivers license.";
                if ("VL ZA".Equals(e.DocumentType))
                {
                    message = "It seems that you did not scan a drivers license, but a vehicle license disk instead.";
                }
                MessageBox.Show((Form)UIOwner, message, "Incorrect Scan", 20);
                // Clearing the box, switching the scanner back on and restoring the instruction
                // and its style return the form to its pre-scan state for another attempt.
                txtLicenseDiskData.Text = "";
                txtLicenseDiskData.SwitchScannerOn();
                UIOwner.Instruction = originalInstruction;
                setOriginalInstructionStyle();
            }
        }
    }
}
