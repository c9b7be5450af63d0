/*
 * Converts BuildContainer objects to and from MessagePack bytes as an array of eleven values,
 * identified by position rather than by name. Serialize writes them into the caller's buffer at a
 * given offset and returns how many bytes it added. Deserialize reads them back by array index and
 * reports the bytes it consumed through readSize, so the caller can move on to the next value. The
 * two methods share no state and agree only on the index order, so the write order and the case
 * numbers must change together. Unknown trailing elements are skipped, and elements missing at the
 * end leave their fields at zero.
 */
namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    /// <summary>
    /// Has no fields, so one instance can serve any number of Serialize and Deserialize calls.
    /// </summary>
    public sealed class BuildContainerFormatter : global::MessagePack.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.BuildContainer>
    {
        public BuildContainerFormatter()
        {
        }

        /// <summary>
        /// Writes value at offset and returns the number of bytes added; the caller advances its
        /// own position by that count. The bytes parameter is passed by ref because the
        /// MessagePackBinary write helpers may replace the array with a larger one when they run
        /// out of room.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.BuildContainer value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null value becomes a single nil byte, which Deserialize checks for before it reads
            // any header.
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            // The fixarray header form holds at most 15 elements. The count of 11 must equal the
            // number of writes that follow, or readers would misalign on the next value.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 11);
            // Meaning comes from position alone: index 0 is LocalPositionX and index 10 is Level,
            // mirroring the case numbers in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalPositionX);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalPositionY);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalPositionZ);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.Stability);
            // BuildPath goes out as a byte and the two IDs as 32-bit integers; Deserialize reads
            // each back with the reader of the same width.
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.BuildPath);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BuildID);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BuildParentID);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalRotationX);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalRotationY);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalRotationZ);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Level);
            return offset - startOffset;
        }

        /// <summary>
        /// Reads one BuildContainer starting at offset. It sets readSize to the total bytes
        /// consumed, including the header and any skipped elements.
        /// </summary>
        public global::ConcreteSharedLogic.Modules.BuildContainer Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Nil takes one byte, so readSize is 1 and the result is null.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            // length comes from the payload, not from the 11 that Serialize writes, so arrays that
            // are shorter or longer than that are still accepted.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // The locals start at zero, so any index missing from a short array leaves its field
            // at 0. For example, an 8-element array fills indices 0 to 7 and leaves
            // LocalRotationY, LocalRotationZ and Level at 0.
            float __LocalPositionX__ = default(float);
            float __LocalPositionY__ = default(float);
            float __LocalPositionZ__ = default(float);
            float __Stability__ = default(float);
            byte __BuildPath__ = default(byte);
            int __BuildID__ = default(int);
            int __BuildParentID__ = default(int);
            float __LocalRotationX__ = default(float);
            float __LocalRotationY__ = default(float);
            float __LocalRotationZ__ = default(float);
            int __Level__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __LocalPositionX__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 1:
                        __LocalPositionY__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 2:
                        __LocalPositionZ__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 3:
                        __Stability__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 4:
                        __BuildPath__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        break;
                    case 5:
                        __BuildID__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 6:
                        __BuildParentID__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 7:
                        __LocalRotationX__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 8:
                        __LocalRotationY__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 9:
                        __LocalRotationZ__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 10:
                        __Level__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    // Indices 11 and up have no field here. ReadNextBlock measures the whole
                    // element so that it can be stepped over; a 13-element array, for example,
                    // skips two.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                // Every branch has set readSize to the length of the element it handled, so offset
                // lands on the next element before the next index is read.
                offset += readSize;
            }
            // readSize was overwritten inside the loop, so it is recomputed here as the full span
            // from startOffset.
            readSize = offset - startOffset;

            // The object is created only after all reads succeed, through its parameterless
            // constructor and then the property setters.
            var result = new global::ConcreteSharedLogic.Modules.BuildContainer();
            result.LocalPositionX = __LocalPositionX__;
            result.LocalPositionY = __LocalPositionY__;
            result.LocalPositionZ = __LocalPositionZ__;
            result.Stability = __Stability__;
            result.BuildPath = __BuildPath__;
            result.BuildID = __BuildID__;
            result.BuildParentID = __BuildParentID__;
            result.LocalRotationX = __LocalRotationX__;
            result.LocalRotationY = __LocalRotationY__;
            result.LocalRotationZ = __LocalRotationZ__;
            result.Level = __Level__;
            return result;
        }
    }
}
