namespace MessagePack
{
    // The generated formatters name the interface here; MessagePack 1.x declares it in MessagePack.Formatters.
    public interface IMessagePackFormatter<T> : MessagePack.Formatters.IMessagePackFormatter<T> { }
}
