/*
 * Carries one text value, set at construction and writable afterwards only by subclasses.
 */
namespace Core
{
    public class CommandEventArgs
    {
        public string Info { get; protected set; }       

        public CommandEventArgs(string info)
        {
            Info = info;
        }
    }
}
