// Stand-in for 32feet.NET's InTheHand.Net.BluetoothAddress: a device's 48-bit address.
// ToInt64 gives it as a number (AA:BB:CC:DD:EE:FF is 0xAABBCCDDEEFF), ToByteArray as its 6 bytes,
// least significant first.
namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        private readonly long address;

        internal BluetoothAddress(long address)
        {
            this.address = address;
        }

        public long ToInt64()
        {
            return address;
        }

        public byte[] ToByteArray()
        {
            byte[] bytes = new byte[6];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(address >> (8 * i));
            return bytes;
        }
    }
}
