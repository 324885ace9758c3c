using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace ZenroLin.Mobile.DecoderService.Types
{
    /// <summary>
    /// A credential that names a person. The photo travels apart from the decoded fields, in the
    /// binary payload under FacialImageKey.
    /// </summary>
    public class OICredPerson : OICredBase
    {
        public const string FacialImageKey = "FacialImage";

        [DisplayName("First Name")]
        public string FirstName { get; set; }

        [DisplayName("Last Name")]
        public string LastName { get; set; }

        /// <summary>
        /// The photo as an image, from image bytes or an Image in the binary payload; null when
        /// there is none or the bytes are no image.
        /// </summary>
        public Image GetFacialImage(Dictionary<string, object> binaryPayload)
        {
            if (binaryPayload == null || !binaryPayload.ContainsKey(FacialImageKey))
            {
                return null;
            }

            object data = binaryPayload[FacialImageKey];
            if (data is Image)
            {
                return (Image)data;
            }

            byte[] bytes = data as byte[];
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            try
            {
                return new Bitmap(new MemoryStream(bytes));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
