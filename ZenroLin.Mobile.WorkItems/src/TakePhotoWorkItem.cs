/*
 * Captures a photo for a work item and stores it as Base64 text in the Photos table, keyed by
 * WorkItemGuid. DoWork picks a camera control, preloads any saved photo, shows the dialog and
 * keeps either the encoded text or the file name. Save encodes the file when needed, updates or
 * inserts the row, then calls PromptRepeat. IsValid reads the camera control, so it relies on
 * DoWork having run.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;

using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Devices;
using ZenroLin.Mobile.Controller;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.TakePhoto)]  
    public class TakePhotoWorkItem : WorkItemBase
    {
        /// <summary>
        /// Table name passed to DeleteWorkItemData when the work item is deleted.
        /// </summary>
        public const string c_Photos = "Photos";

        /// <summary>
        /// When true, IsValid fails unless the camera control reports a change.
        /// </summary>
        public bool ValidateRequired { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TakePhotoWorkItem()
        {
            DisableSync = true;            
        }

        protected virtual ICameraControl GetICameraControl()
        {
            // Uses the device camera provider's control when a camera exists; otherwise falls back
            // to the plain CameraControl.
            if (CameraFactory.HasCamera)
            {                
                return CameraFactory.GetCameraProvider().GetCameraControl();
            }
            else
            {
                return new CameraControl();
            }
        }


        /// <summary>
        /// Ensure validations are working only if required
        /// </summary>
        /// <returns></returns>
        public override bool IsValid()
        {
            var result = base.IsValid();
            // The required check runs only if base validation passed; an unchanged control fails
            // it.
            if (result && this.ValidateRequired && !cc.IsDirty)
            {
                this.ValidationError = UIOwner.WorkItem.Name + " is required.";
                return false;
            }

            return result;
        }


        /// <summary>
        /// Specifies which file path/ how to name the photo.
        /// </summary>
        protected string photoFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Specifies whether to save to base64 and store to local file
        /// </summary>
        public bool Base64EncodeToText
        {
            get;
            set;
        }
 
        private ICameraControl cc;

        private string photoBase64;

        protected override void DoWork()
        {
            // Create and initialise the control
            cc = this.GetICameraControl();
            // The encoding mode is copied to the control before the dialog, so the control knows
            // whether to produce Base64 text.
            cc.Base64EncodeToText = Base64EncodeToText;

           var obj = DataAccess.ExecuteScalar(
              string.Format(
                 QueryHelper.Photo_Select,
                 WorkItemGuid));

            // A null or DBNull result means no photo is stored yet; otherwise the saved text is
            // loaded into the control.
            if (obj != null && obj != DBNull.Value)
            {
                photoBase64 = obj.ToString();
                cc.Text = photoBase64;
            }

            
            WorkItemForm wi = WorkItemForm.GetWIForm(this, (Control)cc);
            wi.CapturePhoneButtons = false;

            if (wi.ShowDialog() == DialogResult.OK)
            {
                // In text mode the control's Text holds the captured image; otherwise only the
                // file name is kept, and photoBase64 keeps any value loaded earlier.
                if (Base64EncodeToText)
                {
                    photoBase64 = cc.Text;
                }
                photoFileName = cc.FileName;
            }
            else
            {
                // Set this to true, so that subsequent WIs are not triggered ...
                Cancel = true;
            }

            // Disconnect the camera ...
            cc.DisconnectCamera();
                    
            wi.Dispose();
            wi = null;
            
        }


    
        /// <summary>
        /// Save the WorkItem
        /// </summary>
        /// <returns></returns>
        public override void Save()
        {
            DataAccess.FlushConnection();
            // The file is read into Base64 when no text is held or text mode is off, and a file
            // name exists. With text mode off, a stored photo is replaced by the new file's
            // contents; with text mode on and text present, the file is not read.
            if ((photoBase64 == null || !Base64EncodeToText) && !string.IsNullOrEmpty(photoFileName))
            {
                photoBase64 = StyleManager.BinaryToBase64String(photoFileName);
            }
            
            // check if exists ...
            if (System.Convert.ToInt32(DataAccess.ExecuteScalar(string.Format("SELECT count(*) FROM Photos WHERE WorkItemGuid = '{0}'", this.WorkItemGuid))) > 0)
            {
                // update
                DataAccess.ExecuteNonQueryAndFlushConnection(
                    string.Format(
                        QueryHelper.PhotoSave_Update,
                        this.WorkItemGuid,
                        photoBase64,
                        photoFileName, "", 0, 0, ""));

            }
            else
            {
                // insert into photos table
                DataAccess.ExecuteNonQueryAndFlushConnection(
                    string.Format(
                        QueryHelper.PhotoSave_Insert,
                        Guid.NewGuid(),
                        this.WorkItemGuid,
                        photoBase64,
                        photoFileName, "", "", 0, 0, ""));
            }


            // Called only after the photo row has been written.
            PromptRepeat(this.WorkItemGuid);
            
        }

        public override void Delete()
        {
            // Passes the Photos table, the PhotoGuid column and this WorkItemGuid to QueryHelper's
            // delete.
            QueryHelper.DeleteWorkItemData(c_Photos, "PhotoGuid", WorkItemGuid);
        }

    }
}
