using System.IO;
using MessagePack;
using MessagePack.Resolvers;

namespace SharedLogic.Core
{
    /// <summary>MessagePack with the game's resolver: the generated formatters, then the standard ones.</summary>
    public static class Serializer
    {
        public static byte[] Serialize<T>(T value)
        {
            return MessagePackSerializer.Serialize(value, SharedLogicResolver.Instance);
        }

        public static void SerializeUnsafeToStream<T>(T value, Stream stream)
        {
            var bytes = MessagePackSerializer.SerializeUnsafe(value, SharedLogicResolver.Instance);
            stream.Write(bytes.Array, bytes.Offset, bytes.Count);
        }

        /// <summary>Reads the first object; bytes after it are ignored.</summary>
        public static T Deserialize<T>(byte[] bytes)
        {
            return MessagePackSerializer.Deserialize<T>(bytes, SharedLogicResolver.Instance);
        }
    }
}
