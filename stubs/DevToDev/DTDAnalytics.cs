// Stand-in for the DevToDev analytics SDK: the DevToDev.Analytics namespace that UnitySharedLogic
// imports, with a custom-event call that logs the event and its parameters instead of sending it.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DevToDev.Analytics
{
    public static class DTDAnalytics
    {
        public static void CustomEvent(string eventName, DTDCustomEventParameters parameters)
        {
            Debug.Log("[DevToDev] event " + eventName + (parameters == null ? string.Empty : " " + parameters));
        }
    }

    /// <summary>Named values sent with a custom event; Add returns the same object for chaining.</summary>
    public sealed class DTDCustomEventParameters
    {
        private readonly List<KeyValuePair<string, object>> _values = new List<KeyValuePair<string, object>>();

        public DTDCustomEventParameters Add(string key, string value)
        {
            _values.Add(new KeyValuePair<string, object>(key, value));
            return this;
        }

        public DTDCustomEventParameters Add(string key, long value)
        {
            _values.Add(new KeyValuePair<string, object>(key, value));
            return this;
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var pair in _values)
            {
                text.Append(text.Length == 0 ? "{" : ", ").Append(pair.Key).Append('=').Append(pair.Value);
            }
            return text.Append(text.Length == 0 ? "{}" : "}").ToString();
        }
    }
}
