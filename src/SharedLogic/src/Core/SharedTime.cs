using System;
using System.Diagnostics;

namespace SharedLogic.SharedLogic.src.Core
{
    /// <summary>
    /// The clock shared with the game server. SyncTime takes the server's time (Unix milliseconds,
    /// little-endian) from the DateTimeSync reply, adds half the round trip measured from the
    /// request's time, and from then on Now runs from that on a monotonic timer. A device clock
    /// further than MaxClockOffset from the server's raises UnsyncTimeDetect.
    /// </summary>
    public static class SharedTime
    {
        public static readonly TimeSpan MaxClockOffset = TimeSpan.FromMinutes(10);

        public static Action UnsyncTimeDetect = () => { };

        private static long _serverTimeAtSync;
        private static readonly Stopwatch _sinceSync = new Stopwatch();

        public static bool IsSynced
        {
            get { return _sinceSync.IsRunning; }
        }

        /// <summary>The server's time now, in Unix milliseconds; the device's before the first sync.</summary>
        public static long Now
        {
            get
            {
                return IsSynced ? _serverTimeAtSync + _sinceSync.ElapsedMilliseconds : DeviceNow;
            }
        }

        private static long DeviceNow
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        public static void SyncTime(byte[] data, long requestTime)
        {
            long deviceNow = DeviceNow;
            _serverTimeAtSync = BitConverter.ToInt64(data, 0) + (deviceNow - requestTime) / 2;
            _sinceSync.Restart();
            if (Math.Abs(_serverTimeAtSync - deviceNow) > MaxClockOffset.TotalMilliseconds)
                UnsyncTimeDetect();
        }
    }
}
