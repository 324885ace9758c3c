/*
 * Lets a work item capture a document image through a scanner or camera control and store it as a
 * row in the Photos table. DoWork gets or creates the shared control and loads any stored image
 * for this work item. It then shows the control in a dialog and, on OK, copies the image, file
 * name, OCR text, country code and recognition figures into fields. IsValid checks those values on
 * the live control while the dialog is open. Save later writes the fields back, reading the image
 * from the photo file when no inline image was kept.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Style;
using ZenroLin.Exceptions;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    using System.Data.SqlServerCe;
    [WorkItemType(enumWorkItemTypes.DocumentImaging)]
    public class DocumentImagingWorkItem : WorkItemBase
    {
        public DocumentImagingWorkItem()
        {
            // Turns off sync for this work item type.
            DisableSync = true;
        }

        protected string photoFileName { get; set; }
        /// <summary>
        /// Holds the image as text. It comes from the database or the control's Text, and it is
        /// null while the image is still only in the file at photoFileName.
        /// </summary>
        string imageBase64;
        #region Scan Properties

        protected string metadata { get; set; }

        #endregion

        #region ANPR Properties

        protected string ocrText { get; set; }

        protected string countryCode { get; set; }

        protected int confidenceLevel { get; set; }

        protected int recognitionTime { get; set; }
        #endregion

        #region Validation Properties

        public bool ValidateRequired { get; set; }

        public bool ANPR { get; set; }

        #endregion

        /// <summary>
        /// One control per work item. GetImageScannerControl creates it, and IsValid, DoWork and
        /// Save all read from it.
        /// </summary>
        IDocumentImagingControl cc = null;
        /// <summary>
        /// Get the auto detect image scanner control
        /// </summary>
        protected virtual IDocumentImagingControl GetImageScannerControl()
        {
            // The scanner provider's control is tried first. DocumentImagingControl is the
            // fallback when the provider returns none.
            if (cc == null)
            {
                cc = ScannerFactory.GetScannerProvider().GetImageScannerControl();
            }

            if (cc == null)
                cc = new DocumentImagingControl();

            // ANPR is copied on every call, so a change to the property takes effect the next time
            // the control is fetched.
            cc.ANPR = ANPR;

            // Only controls that also implement IDocumentScanner report feedback and get a live
            // preview; a plain imaging control skips both.
            IDocumentScanner scanner = cc as IDocumentScanner;
            if (scanner != null)
            {
                scanner.Feedback += new EventHandler<FeedbackArgs>(DocumentImagingWorkItem_Feedback);
                cc.StartPreview();
            }

            return cc;

        }

        void DocumentImagingWorkItem_Feedback(object sender, FeedbackArgs e)
        {
            // A null Status means the scan is still in progress. The short sleep gives the pending
            // message time to show before the next feedback arrives.
            if (!e.Status.HasValue)
            {
                this.SetStatusPending(e.FeedbackMessage);
                System.Threading.Thread.Sleep(100);
            }
            else if (e.Status.Value && String.IsNullOrEmpty(e.CountryCode))
                this.SetStatusWarning(e.FeedbackMessage);
            else
                this.SetStatus(e.Status.Value, e.FeedbackMessage);
        }

        public override bool IsValid()
        {
            bool isValid = base.IsValid();

            // The required checks run only while the control is still alive, because they read its
            // current state.
            if (isValid && ValidateRequired && !((Control)cc).IsDisposed)
            {
                if (!cc.IsDirty)
                {
                    ValidationError = UIOwner.WorkItem.Name + " is required.";
                    return false;
                }

                if (ANPR && String.IsNullOrEmpty(cc.OCRText))
                {
                    ValidationError = UIOwner.WorkItem.Name + " is required.";
                    return false;
                }

                // A missing country code is not a hard failure. ValidationConfirm turns the error
                // into a yes/no question, so the user can accept the read plate or retake it.
                if (ANPR && String.IsNullOrEmpty(cc.CountryCode))
                {
                    ValidationConfirm = true;
                    ValidationError = String.Format("Are you sure '{0}' is correct. Press NO to Retake", cc.OCRText);
                    return false;
                }
            }

            return isValid;
        }

        protected override void DoWork()
        {
            GetImageScannerControl();

            // Preloads any image already saved for this work item, so reopening the item shows the
            // earlier capture.
            object _result = DataAccess.ExecuteScalar(String.Format(QueryHelper.Photo_Select, this.WorkItemGuid));
            if (_result != null && _result != DBNull.Value)
            {
                imageBase64 = _result.ToString();
                cc.Text = imageBase64;
            }

            WorkItemForm<Control> _wif = WorkItemForm.GetWIForm<Control>(this, (Control)cc);

            if (_wif.ShowDialog() == DialogResult.OK)
            {
                //save fields to protected properties for descendants.
                photoFileName = cc.photoFileName;
                metadata = cc.Metadata;
                ocrText = cc.OCRText;
                countryCode = cc.CountryCode;
                confidenceLevel = cc.ConfidenceLevel;
                recognitionTime = cc.RecognitionTime;
                // With no file name, the image lives only in the control's Text and is kept here.
                // With a file name it is cleared, so Save reads the file again.
                if (String.IsNullOrEmpty(photoFileName))
                {
                    imageBase64 = cc.Text;
                }
                else
                    imageBase64 = null;
            }
            else
                this.Cancel = true;

            try
            {
                // Scanning is ended and a camera is disconnected whether the user pressed OK or
                // cancelled. Any error is handled here so that the form is still disposed.
                cc.EndScanning();
                if (cc is ICameraControl)
                    ((ICameraControl)cc).DisconnectCamera();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            _wif.Dispose();
            _wif = null;
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. For
            // example, O'Neil becomes O''Neil. Null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        public override void Save()
        {
            try
            {
                DataAccess.FlushConnection();

                if (imageBase64 == null && !String.IsNullOrEmpty(photoFileName))
                {
                    imageBase64 = StyleManager.BinaryToBase64String(photoFileName);
                }

                // An existing row for this work item decides between update and insert, so saving
                // twice leaves one row.
                object obj = DataAccess.ExecuteScalar(String.Format("SELECT count(*) FROM Photos WHERE WorkItemGuid = '{0}'", WorkItemGuid));

                if (((int)obj) > 0)
                {
                    DataAccess.ExecuteNonQueryAndFlushConnection(String.Format(QueryHelper.PhotoSave_Update,
                        WorkItemGuid,
                        EscapeSql(imageBase64),
                        EscapeSql(photoFileName),
                        EscapeSql(ocrText),
                        EscapeSql(countryCode),
                        confidenceLevel.ToString(),
                        recognitionTime.ToString(),
                        EscapeSql(metadata)));
                }
                else
                {
                    DataAccess.ExecuteNonQueryAndFlushConnection(String.Format(QueryHelper.PhotoSave_Insert,
                        Guid.NewGuid(),
                        WorkItemGuid,
                        EscapeSql(imageBase64),
                        EscapeSql(photoFileName),
                        EscapeSql(ocrText),
                        EscapeSql(countryCode),
                        confidenceLevel.ToString(),
                        recognitionTime.ToString(),
                        EscapeSql(metadata)));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are handled here and are not rethrown to the caller of Save.
                ZenroLin.Exceptions.ExceptionHandling.HandleException(ex , false);
            }
        }


        public override void Delete()
        {
            QueryHelper.DeleteWorkItemData("Photos", "PhotoGuid", this.WorkItemGuid);
        }
    }
}
