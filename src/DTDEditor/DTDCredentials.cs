/*
 * Serializable record pairing a platform with a key and a secret string, written by XmlSerializer
 * as attributes named platform, key and secret.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace DTDEditor
{
    [Serializable]
    public class DTDCredentials
    {
        [XmlAttribute("platform")]
        public DTDPlatform Platform;

        [XmlAttribute("key")]
        public string Key;

        [XmlAttribute("secret")]
        public string Secret;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it starts with Android and empty
        /// strings, so no field begins as null.
        /// </summary>
        public DTDCredentials()
        {
            Platform = DTDPlatform.Android;
            Key = string.Empty;
            Secret = string.Empty;
        }

        public DTDCredentials(DTDPlatform platform, string key, string secret)
        {
            Platform = platform;
            Key = key;
            Secret = secret;
        }
    }
}
