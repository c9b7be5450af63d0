/*
 * Value types that keep a number XOR-masked with a random per-instance key, beside a check derived
 * from the plain value and the key. Reading unmasks the number, recomputes the check and calls the
 * shared cheat hook on a mismatch, yet still returns the unmasked number.
 */
using System;

namespace SharedLogic
{
    /// <summary>
    /// Keeps SafeLong and SafeInt values masked in memory, each with a check; OnCheatDetect is
    /// raised when a value is read whose check no longer matches.
    /// </summary>
    public static class CryptoData
    {
        public static Action OnCheatDetect;

        private static readonly Random _random = new Random();

        internal static long NewKey()
        {
            lock (_random)
            {
                // Random is not thread-safe, so key generation is serialized on the shared
                // instance.
                return _random.NextInt64();
            }
        }

        // Zero for a zero value and key, so default(SafeLong) reads as 0 without an alarm.
        internal static long Check(long value, long key)
        {
            return unchecked(value * 31 + key * 0x5DEECE66DL);
        }

        internal static void CheatDetected()
        {
            if (OnCheatDetect != null)
                OnCheatDetect();
        }
    }

    public struct SafeLong
    {
        private long _key;
        private long _hidden;
        private long _check;

        public SafeLong(long value)
        {
            // Every construction, including each implicit conversion from long, draws a new key,
            // so the same value is masked differently after each assignment.
            _key = CryptoData.NewKey();
            _hidden = value ^ _key;
            _check = CryptoData.Check(value, _key);
        }

        public long Value
        {
            get
            {
                var value = _hidden ^ _key;
                // The check is recomputed from the unmasked value, so changing _hidden without a
                // matching _check is reported.
                if (CryptoData.Check(value, _key) != _check)
                    CryptoData.CheatDetected();
                return value;
            }
        }

        public static implicit operator SafeLong(long value)
        {
            return new SafeLong(value);
        }

        public static implicit operator long(SafeLong value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public struct SafeInt
    {
        /// <summary>
        /// SafeInt keeps its number in a SafeLong, so it shares that masking and check; reading
        /// narrows it back to int.
        /// </summary>
        private SafeLong _value;

        public SafeInt(int value)
        {
            _value = value;
        }

        public static implicit operator SafeInt(int value)
        {
            return new SafeInt(value);
        }

        public static implicit operator int(SafeInt value)
        {
            return (int)value._value.Value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
