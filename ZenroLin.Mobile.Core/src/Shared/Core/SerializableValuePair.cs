/*
 * Generic key/value pair that XmlSerializer writes as XML attributes instead of child elements.
 */
using System;
using System.Xml.Serialization;

namespace ZenroLin.Shared.Core
{
    [Serializable]
    public class SerializableValuePair<kType, vType>
    {
        [XmlAttribute]
        public kType Key { get; set; }
        [XmlAttribute]
        public vType Value { get; set; }
    }
}
