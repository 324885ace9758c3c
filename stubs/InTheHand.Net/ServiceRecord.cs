// Stand-in for 32feet.NET's service discovery records: InTheHand.Net.Bluetooth.ServiceRecord,
// ServiceAttribute, ServiceElement and AttributeIds.UniversalAttributeId. A record holds the one
// attribute the project reads, its ServiceRecordHandle; asking for another throws
// KeyNotFoundException.
using System.Collections.Generic;

namespace InTheHand.Net.Bluetooth.AttributeIds
{
    public static class UniversalAttributeId
    {
        public const ushort ServiceRecordHandle = 0x0000;
    }
}

namespace InTheHand.Net.Bluetooth
{
    using InTheHand.Net.Bluetooth.AttributeIds;

    public class ServiceRecord
    {
        private readonly uint handle;

        internal ServiceRecord(uint handle)
        {
            this.handle = handle;
        }

        public ServiceAttribute GetAttributeById(ushort id)
        {
            if (id != UniversalAttributeId.ServiceRecordHandle)
                throw new KeyNotFoundException("The service record has no attribute 0x" + id.ToString("X4") + ".");
            return new ServiceAttribute(new ServiceElement(handle));
        }
    }

    public class ServiceAttribute
    {
        internal ServiceAttribute(ServiceElement value)
        {
            Value = value;
        }

        public ServiceElement Value { get; private set; }
    }

    public class ServiceElement
    {
        internal ServiceElement(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
