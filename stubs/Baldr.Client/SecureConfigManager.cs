/*
 * STAND-IN for the maker's licensing client Baldr.Client, which is not to be had.
 * It holds only the members that LicensingService calls. It does no cryptography: the key is taken
 * and not used, and LoadConfig reads the secure config as plain "Name=Value" lines.
 */
using System;
using System.Collections.Generic;

namespace Baldr.Client
{
    public class SecureConfigManager
    {
        public SecureConfigManager(string key)
        {
        }

        public SecureConfig LoadConfig(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var split = line.IndexOf('=');
                if (split > 0)
                    values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
            return new SecureConfig(values);
        }
    }

    public class SecureConfig
    {
        private readonly Dictionary<string, string> values;

        public SecureConfig(Dictionary<string, string> values)
        {
            this.values = values;
        }

        public string GetValue(string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : null;
        }
    }
}
