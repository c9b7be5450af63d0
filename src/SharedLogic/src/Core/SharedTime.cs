using System;

namespace SharedLogic.SharedLogic.src.Core
{
    /// <summary>
    /// The clock shared with the game server. SyncTime takes the server's time (Unix milliseconds,
    /// little-endian) from the DateTimeSync reply and adds half the round trip measured from the
    /// request's time. A device clock further than MaxClockOffset from the server's raises
    /// UnsyncTimeDetect.
    /// </summary>
    public static class SharedTime
    {
        public static readonly TimeSpan MaxClockOffset = TimeSpan.FromMinutes(10);

        public static Action UnsyncTimeDetect = () => { };

        public static bool IsSynced { get; private set; }

        public static void SyncTime(byte[] data, long requestTime)
        {
            long deviceNow = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            long serverNow = BitConverter.ToInt64(data, 0) + (deviceNow - requestTime) / 2;
            IsSynced = true;
            if (Math.Abs(serverNow - deviceNow) > MaxClockOffset.TotalMilliseconds)
                UnsyncTimeDetect();
        }
    }
}
