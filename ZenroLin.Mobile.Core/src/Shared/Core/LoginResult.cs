/*
 * Carries the values returned by a login as a plain data object for XML serialization, with most
 * properties written as attributes on a single element.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using ZenroLin.Shared.WinApi;

namespace ZenroLin.Shared.Core
{
    [Serializable]
    public class LoginResult
    {
        [XmlAttribute]
        public Guid UserGuid { get; set; }

        [XmlAttribute]
        public string UserName { get; set; }

        [XmlAttribute]
        public int DatabaseVersionNo { get; set; }

        [XmlAttribute]
        public DateTime ServerUtcDateTime { get; set; }

        [XmlAttribute]
        public int VehicleTypeID { get; set; }

        [XmlAttribute]
        public int UserTypeID { get; set; }

        /// <summary>
        /// Without an XmlAttribute mark, XmlSerializer writes this value as a child element instead
        /// of an attribute.
        /// </summary>
        public TIME_ZONE_INFORMATION ServerTimeZoneInformation { get; set; }

        [XmlAttribute]
        public string Message { get; set; }

        [XmlAttribute]
        public DateTime LastDeviceAcceptanceDate { get; set; }

        /// <summary>
        /// XmlIgnore keeps this flag out of the XML output.
        /// </summary>
        [XmlIgnore]
        public bool WebException { get; set; }
    }
}
