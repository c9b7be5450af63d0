using MessagePack;

namespace SharedLogic.Models
{
    /// <summary>The save as the server keeps it: the serialized state and that state's hash.</summary>
    [MessagePackObject]
    public class StructSaveData
    {
        [Key(0)]
        public byte[] DataByteArray;

        [Key(1)]
        public int DataHash;
    }

    /// <summary>A local patch (Data) over the state whose hash is HashAppliedTo; OwnHash is Data's hash.</summary>
    [MessagePackObject]
    public class SaveDeltaStruct
    {
        [Key(0)]
        public int OwnHash;

        [Key(1)]
        public int HashAppliedTo;

        [Key(2)]
        public byte[] Data;
    }
}
