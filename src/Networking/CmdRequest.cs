using System;
using System.IO;
using System.Text;

namespace Networking
{
    /// <summary>
    /// The commands the game server answers; the code is the first byte of each request.
    /// </summary>
    public enum CommandsCodes : byte
    {
        DateTimeSync = 1,
        Registration = 2,
        LoadData = 3,
        SaveData = 4
    }

    /// <summary>
    /// One request to the game server: its command, the player's token (empty before the first
    /// registration) and its payload. Time is the device clock, in Unix milliseconds, when the
    /// request was made; the time sync measures the round trip from it.
    /// </summary>
    public class CmdRequest
    {
        public CommandsCodes Code { get; private set; }
        public string Token { get; private set; }
        public int TimeoutSeconds { get; private set; }
        public byte[] Data { get; private set; }
        public long Time { get; private set; }

        public void Init(CommandsCodes code, string token, int timeoutSeconds, byte[] data = null)
        {
            Code = code;
            Token = token ?? string.Empty;
            TimeoutSeconds = timeoutSeconds;
            Data = data ?? new byte[0];
            Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    /// <summary>
    /// The Registration payload: the device's id and the social account's id (empty when not
    /// signed in), each as a length-prefixed UTF-8 string.
    /// </summary>
    public static class CmdRegistrationData
    {
        public static byte[] CreateData(string deviceUid, string socialId)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(deviceUid ?? string.Empty);
                writer.Write(socialId ?? string.Empty);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
