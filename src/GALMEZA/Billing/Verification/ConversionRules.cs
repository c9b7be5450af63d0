/*
 * Converts payment ids between a long and 8 big-endian bytes. LongToBytes fills the array from its
 * last byte backwards, and GetLongFromBytes shifts each byte in starting from the first. For
 * example, 258 becomes 00 00 00 00 00 00 01 02.
 */
namespace GALMEZA.Billing.Verification
{
    // Payment ids on the wire: 8 bytes, network order (most significant byte first).
    public static class ConversionRules
    {
        public static byte[] LongToBytes(long value)
        {
            byte[] bytes = new byte[sizeof(long)];
            for (int i = bytes.Length - 1; i >= 0; i--)
            {
                bytes[i] = (byte)value;
                value >>= 8;
            }

            return bytes;
        }

        public static long GetLongFromBytes(byte[] data, int offset)
        {
            long value = 0;
            for (int i = 0; i < sizeof(long); i++)
            {
                value = (value << 8) | data[offset + i];
            }

            return value;
        }
    }
}
