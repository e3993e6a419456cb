/*
 * Returns the MD5 digest of a string's ASCII bytes as 32 uppercase hex characters. Encoding.ASCII
 * turns non-ASCII characters into '?' before hashing.
 */
using System.Security.Cryptography;
using System.Text;

namespace AcarsLib.Utils
{
    public static class Hash
    {
        // https://stackoverflow.com/a/24031467
        public static string MD5(string input)
        {
            using var hash = System.Security.Cryptography.MD5.Create();
            var bytes = Encoding.ASCII.GetBytes(input);
            var hashBuilder = new StringBuilder();
            var hashed = hash.ComputeHash(bytes);
            foreach (var b in hashed)
                hashBuilder.Append(b.ToString("X2"));
            return hashBuilder.ToString();
        }
    }
}
