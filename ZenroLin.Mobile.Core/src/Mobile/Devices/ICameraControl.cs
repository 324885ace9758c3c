/*
 * Camera control with dirty tracking through IDirty, a file name, text, a Base64EncodeToText flag,
 * and preview and disconnect calls.
 */
using ZenroLin.Mobile.Controls;

namespace ZenroLin.Mobile.Devices
{
    public interface ICameraControl : IDirty
    {
        bool Base64EncodeToText { get; set; }
        string FileName { get; set; }
        string Text { get; set; }
        void StartPreview();
        void DisconnectCamera();
    }
}
