using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.Items
{
    /// <summary>One storage slot: an item id and how many of it.</summary>
    [MessagePackObject]
    public class GameItemsStack
    {
        [Key(0)]
        public string ItemId;

        [Key(1)]
        public int Count;

        public bool IsEmpty()
        {
            return Count <= 0;
        }
    }
}
