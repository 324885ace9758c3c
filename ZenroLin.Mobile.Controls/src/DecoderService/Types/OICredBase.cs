using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZenroLin.Mobile.DecoderService.Types
{
    /// <summary>
    /// A credential decoded from a scanned document (driving licence, licence disc, ID). A
    /// decoder fills the properties its document carries; GetFields lists them for display and
    /// storage. The bookkeeping properties are not displayed.
    /// </summary>
    public class OICredBase
    {
        /// <summary>
        /// The scanned document's type, e.g. "DL ZA", "VL ZA" or "ID ZA".
        /// </summary>
        [Browsable(false)]
        public string DocumentType { get; set; }

        [Browsable(false)]
        public string ClassName { get; set; }

        [Browsable(false)]
        public DateTime? DecodingTime { get; set; }

        [Browsable(false)]
        public int? RawDataIndex { get; set; }

        [DisplayName("Valid Until")]
        public DateTime? DocumentExpiryDate { get; set; }

        public virtual List<DecodedPayloadExtension.FieldInformation> GetFields()
        {
            return DecodedPayloadExtension.GetFields(this);
        }
    }
}
