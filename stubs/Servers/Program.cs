// Stand-in for the servers the game talks to: starts each one on 127.0.0.1 and runs until stopped.
namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
