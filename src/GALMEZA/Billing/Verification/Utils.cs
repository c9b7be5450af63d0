using System.Text;

namespace GALMEZA.Billing.Verification
{
    public static class Utils
    {
        private static readonly byte[] CommandKey = Encoding.ASCII.GetBytes("GALMEZA.Billing");

        // Requests go to the server encoded with the key the server shares; the same call decodes them.
        public static byte[] EncryptCommand(byte[] command)
        {
            byte[] result = new byte[command.Length];
            for (int i = 0; i < command.Length; i++)
            {
                result[i] = (byte)(command[i] ^ CommandKey[i % CommandKey.Length]);
            }

            return result;
        }
    }
}
