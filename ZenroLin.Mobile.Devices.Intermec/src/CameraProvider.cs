/*
 * Reports that no camera is available: both control getters return null and HasCamera is always
 * false, so callers should check HasCamera or a null result before using a control.
 */
namespace ZenroLin.Mobile.Devices
{

    /// <summary>
    /// Dummy implementation of ICameraProvider
    /// </summary>
    public class CameraProvider : ICameraProvider
    {

        #region ICameraProvider Members

        public ICameraControl GetCameraControl()
        {
            return null;
        }

        public ICameraControl GetScanImageControl()
        {
            return null;
        }

        public bool HasCamera
        {
            get { return false; }
        }
        #endregion
    }
}
