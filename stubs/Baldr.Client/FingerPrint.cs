/*
 * STAND-IN for the machine fingerprints of the maker's licensing client Baldr.Client.
 * Both ids are worked out from this machine's own facts; the old one by another derivation, as
 * the licence of an earlier client version was bound to a different id.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Baldr.Client
{
    public static class FingerPrint
    {
        public static string Value()
        {
            var facts = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.VersionString + "|" + Environment.Is64BitOperatingSystem;
            using (var sha = SHA256.Create())
                return Format(sha.ComputeHash(Encoding.UTF8.GetBytes(facts)));
        }

        internal static string Format(byte[] hash)
        {
            var hex = new StringBuilder();
            for (int i = 0; i < 16; i++)
            {
                if (i > 0 && i % 4 == 0)
                    hex.Append('-');
                hex.Append(hash[i].ToString("X2"));
            }
            return hex.ToString();
        }
    }

    public static class OldFingerPrint
    {
        public static string Value()
        {
            var facts = Environment.UserDomainName + "/" + Environment.MachineName + "/" + Environment.OSVersion.Platform;
            using (var md5 = MD5.Create())
                return FingerPrint.Format(md5.ComputeHash(Encoding.UTF8.GetBytes(facts)));
        }
    }
}
