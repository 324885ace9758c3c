/*
 * Hands out camera and scan-image controls; HasCamera reports whether a camera is present.
 */
namespace ZenroLin.Mobile.Devices
{
    public interface ICameraProvider
    {
        ICameraControl GetCameraControl();
        ICameraControl GetScanImageControl();
        bool HasCamera { get; }
    }
}
