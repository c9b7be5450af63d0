using System.Text;

namespace SharedLogic.Extensions
{
    /// <summary>
    /// 32-bit FNV-1a: the same on every run and machine, unlike string.GetHashCode, since quest and
    /// item ids are stored hashed and saves are compared by hash.
    /// </summary>
    public static class HashExtensions
    {
        public static int ComputeHash(this string value)
        {
            return Encoding.UTF8.GetBytes(value).ComputeHash();
        }

        public static int ComputeHash(this byte[] data)
        {
            unchecked
            {
                uint hash = 2166136261;
                for (int i = 0; i < data.Length; i++)
                {
                    hash = (hash ^ data[i]) * 16777619;
                }
                return (int)hash;
            }
        }
    }
}
