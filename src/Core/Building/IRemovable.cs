namespace Core.Building
{
    /// <summary>
    /// A placed unit the player can take down.
    /// </summary>
    public interface IRemovable
    {
        void Remove();
    }
}
