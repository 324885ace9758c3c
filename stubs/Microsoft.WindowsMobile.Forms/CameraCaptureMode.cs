// Stand-in for the Windows Mobile SDK's Microsoft.WindowsMobile.Forms.CameraCaptureMode: what
// CameraCaptureDialog.Mode asks the camera to capture. Its values match the project's own
// ZenroLin.Mobile.Controls.WorkItemControls.CaptureMode, so the two cast into each other.
namespace Microsoft.WindowsMobile.Forms
{
    public enum CameraCaptureMode
    {
        Still = 0,
        VideoOnly = 1,
        VideoWithAudio = 2
    }
}
