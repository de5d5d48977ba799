using System;
using System.Text;

namespace Platform
{
    public static class MD5
    {
        /// <summary>
        /// The MD5 hash of the UTF-8 text as 32 lower-case hex digits; it cannot be turned back.
        /// </summary>
        public static string Encrypt(string value)
        {
            var hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
