/*
 * Document imaging control with dirty tracking through IDirty: preview and end calls, plus photo
 * file name, text, an ANPR flag, metadata, OCR text, country code, confidence level and
 * recognition time.
 */
using ZenroLin.Mobile.Controls;

namespace ZenroLin.Mobile.Devices.Scanners
{
    public interface IDocumentImagingControl : IDirty
    {
        void StartPreview();
        void EndScanning();
        string photoFileName { get; set; }
        string Text { get; set; }
        bool ANPR { get; set; }
        string Metadata { get; set; }
        string OCRText { get; set; }
        string CountryCode { get; set; }
        int ConfidenceLevel { get; set; }
        int RecognitionTime { get; set; }
    }
}
