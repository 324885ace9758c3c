using System;

namespace ZenroLin.Mobile.Devices.Scanners
{
    /// <summary>
    /// Outcome of a document capture: the image and its file on success, the error text
    /// otherwise.
    /// </summary>
    public class DocumentReadEventArgs : EventArgs
    {
        public bool Success { get; set; }

        public byte[] Image { get; set; }

        public string FileName { get; set; }

        public string ErrorMessage { get; set; }
    }
}
