// Stand-in for BsDiff's BinaryPatchUtility (binary delta of the local save): Create writes a patch
// in this stand-in's own format and Apply rebuilds the new bytes from the old ones and that patch.
// Format: "RPD1", the new length (7-bit int), then operations until that length is written:
// 0 = copy (old offset, length), 1 = add (length, literal bytes).
using System;
using System.Collections.Generic;
using System.IO;

namespace BsDiff
{
    public static class BinaryPatchUtility
    {
        private const int MinMatch = 4;
        private const byte OpCopy = 0;
        private const byte OpAdd = 1;
        private static readonly byte[] Magic = { (byte)'R', (byte)'P', (byte)'D', (byte)'1' };

        public static void Create(byte[] oldData, byte[] newData, Stream output)
        {
            // First position in the old data of every 4-byte sequence.
            var index = new Dictionary<int, int>();
            for (int i = 0; i + MinMatch <= oldData.Length; i++)
            {
                index.TryAdd(BitConverter.ToInt32(oldData, i), i);
            }

            var writer = new BinaryWriter(output);
            // The library's BinaryPatchUtility writes the bsdiff format, headed BSDIFF40 and
            // holding bzip2-compressed blocks, and its Apply rejects any other header. Patches
            // made by this stub and by the library therefore can't be applied by the other.
            writer.Write(Magic);
            writer.Write7BitEncodedInt(newData.Length);

            int pos = 0;
            int literalStart = 0;
            while (pos + MinMatch <= newData.Length)
            {
                int at;
                if (!index.TryGetValue(BitConverter.ToInt32(newData, pos), out at))
                {
                    pos++;
                    continue;
                }
                int length = 0;
                while (at + length < oldData.Length && pos + length < newData.Length && oldData[at + length] == newData[pos + length])
                {
                    length++;
                }
                WriteAdd(writer, newData, literalStart, pos);
                writer.Write(OpCopy);
                writer.Write7BitEncodedInt(at);
                writer.Write7BitEncodedInt(length);
                pos += length;
                literalStart = pos;
            }
            WriteAdd(writer, newData, literalStart, newData.Length);
            writer.Flush();
        }

        private static void WriteAdd(BinaryWriter writer, byte[] data, int from, int to)
        {
            if (to > from)
            {
                writer.Write(OpAdd);
                writer.Write7BitEncodedInt(to - from);
                writer.Write(data, from, to - from);
            }
        }

        public static void Apply(Stream input, Func<Stream> openPatchStream, Stream output)
        {
            var old = new MemoryStream();
            input.CopyTo(old);
            var oldData = old.ToArray();

            // This stub opens the patch stream once. The library's Apply calls openPatchStream
            // several times to read its blocks side by side, so there the factory must return a
            // fresh stream on each call.
            using (var reader = new BinaryReader(openPatchStream()))
            {
                var magic = reader.ReadBytes(Magic.Length);
                if (magic.Length != Magic.Length || magic[0] != Magic[0] || magic[1] != Magic[1] || magic[2] != Magic[2] || magic[3] != Magic[3])
                {
                    throw new InvalidDataException("Not a patch");
                }
                int newLength = reader.Read7BitEncodedInt();
                int written = 0;
                while (written < newLength)
                {
                    byte op = reader.ReadByte();
                    if (op == OpCopy)
                    {
                        int at = reader.Read7BitEncodedInt();
                        int length = reader.Read7BitEncodedInt();
                        if (at < 0 || length < 0 || at + length > oldData.Length || written + length > newLength)
                        {
                            throw new InvalidDataException("Patch copies outside the old data");
                        }
                        output.Write(oldData, at, length);
                        written += length;
                    }
                    else if (op == OpAdd)
                    {
                        int length = reader.Read7BitEncodedInt();
                        var bytes = reader.ReadBytes(length);
                        if (length < 0 || bytes.Length != length || written + length > newLength)
                        {
                            throw new InvalidDataException("Patch is truncated");
                        }
                        output.Write(bytes, 0, length);
                        written += length;
                    }
                    else
                    {
                        throw new InvalidDataException("Unknown patch operation " + op);
                    }
                }
            }
        }
    }
}
