/*
 * Adds an odometer reading to the license disk scan form. After a scan whose document type equals
 * "VL ZA", focus moves to the OdometerReading textbox.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.Scanners;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(Shared.Enums.enumWorkItemTypes.ScanLicOdometerReading)]
    public class ScanLicOdometerReadingWorkItem : ScanLicenseDiskWorkItem
    {
        private System.Windows.Forms.TextBox txtOdo;

        public ScanLicOdometerReadingWorkItem()
        {
            XmlForm = @"ZenroLin.Mobile.WorkItems.ScanLicenseDisk.ScanLicOdometerReadingWorkItem.xml";
            // DoNextOnValidLicense is cleared here, and the scan handler below instead moves focus
            // to the odometer box.
            DoNextOnValidLicense = false;
        }

        public override void BeforeDialog()
        {
            base.BeforeDialog();
            // txtOdo is null if the control is missing or is not a TextBox. It is set only once
            // BeforeDialog has run.
            txtOdo = xmlRenderControl.Controls.Find("OdometerReading") as System.Windows.Forms.TextBox;
        }

        protected override void txtLicenseDiskData_ScannedWithBarcodeReadEventArgs(object sender, BarcodeReadEventArgs e)
        {
            base.txtLicenseDiskData_ScannedWithBarcodeReadEventArgs(sender, e);
            if ("VL ZA".Equals(e.DocumentType))
                txtOdo.TryFocus();
        }

    }
}
