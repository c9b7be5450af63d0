/*
 * Writes SafeLong and SafeInt as plain MessagePack integers and reads them back, relying on the
 * conversions between each safe type and long or int that the calls use. Serialize returns the
 * number of bytes it wrote at offset, and Deserialize reports the bytes it consumed through
 * readSize. GeneratedResolver hands out these formatters for the two types.
 */
namespace MessagePack.Formatters.SharedLogic
{
    /// <summary>Stores the plain number, so a save moves between devices whatever the in-memory key.</summary>
    public sealed class SafeLongFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.SafeLong>
    {
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.SafeLong value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value);
        }

        public global::SharedLogic.SafeLong Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // The value is read as an Int64 and converted back into a SafeLong.
            return global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
        }
    }

    public sealed class SafeIntFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.SafeInt>
    {
        /// <summary>
        /// SafeInt follows the same scheme as SafeLong, but as a 32-bit integer.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.SafeInt value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value);
        }

        public global::SharedLogic.SafeInt Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
