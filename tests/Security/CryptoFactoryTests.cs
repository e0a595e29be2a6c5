/*
 * A URL id is the base64url text of that many random non-zero bytes.
 */
using System.Linq;
using Act.Web.Http.Security;
using Act.Web.Http.Services;
using Xunit;

namespace Act.Web.Http.Tests.Security
{
    public class CryptoFactoryTests
    {
        [Fact]
        public void UrlIdIsBase64UrlOfRandomBytes()
        {
            var id = CryptoFactory.GenerateURLID(32);
            var bytes = JsonWebTokenParser.Base64UrlDecode(id);

            Assert.Matches("^[A-Za-z0-9_-]+$", id);
            Assert.Equal(32, bytes.Length);
            Assert.DoesNotContain((byte)0, bytes);
            Assert.NotEqual(id, CryptoFactory.GenerateURLID(32));
        }
    }
}
