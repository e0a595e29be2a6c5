/*
 * Makes a random identifier for URLs. stringSize sets how many random non-zero bytes are drawn,
 * and JsonWebTokenParser.Base64UrlEncode turns them into the returned string.
 */
using System.Security.Cryptography;
using Act.Web.Http.Services;

namespace Act.Web.Http.Security
{
    public static class CryptoFactory
    {
        public static string GenerateURLID(int stringSize)
        {
            byte[] bytes = new byte[stringSize];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetNonZeroBytes(bytes);
            }
            return JsonWebTokenParser.Base64UrlEncode(bytes);
        }
    }
}
