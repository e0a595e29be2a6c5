/*
 * Tokens signed with each algorithm read back, and a changed payload or an unknown alg is refused
 * unless verification is off.
 */
using System.Text;
using Act.Web.Http.Services;
using Xunit;

namespace Act.Web.Http.Tests.Services
{
    public class JsonWebTokenParserTests
    {
        public class Claims
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// One key both signs and verifies, so every token here is made by this same parser.
        /// </summary>
        private readonly JsonWebTokenParser parser = new JsonWebTokenParser("secret");

        [Theory]
        [InlineData(JwtHashAlgorithm.HS256)]
        [InlineData(JwtHashAlgorithm.HS384)]
        [InlineData(JwtHashAlgorithm.HS512)]
        public void SignedPayloadReadsBack(JwtHashAlgorithm algorithm)
        {
            // Each HMAC variant must round-trip the claims through Encode and Decode.
            var token = this.parser.Encode(new Claims { Name = "ann" }, algorithm);

            Assert.Equal("ann", this.parser.Decode<Claims>(token).Name);
        }

        [Fact]
        public void ChangedTokenIsRefusedUnlessVerifyIsOff()
        {
            var parts = this.parser.Encode(new Claims { Name = "ann" }, JwtHashAlgorithm.HS256).Split('.');
            // The forged token keeps the original header and signature but carries a new payload,
            // so the signature no longer matches.
            var forged = parts[0] + "." + JsonWebTokenParser.Base64UrlEncode(Encoding.UTF8.GetBytes("{\"Name\":\"bob\"}")) + "." + parts[2];
            // This token keeps the payload and signature but has a header whose alg the parser
            // does not know, and the parser refuses it as a signature failure.
            var unknownAlg = JsonWebTokenParser.Base64UrlEncode(Encoding.UTF8.GetBytes("{\"alg\":\"none\"}")) + "." + parts[1] + "." + parts[2];

            Assert.Throws<JWTSignatureVerificationException>(() => this.parser.Decode<Claims>(forged));
            Assert.Throws<JWTSignatureVerificationException>(() => this.parser.Decode<Claims>(unknownAlg));
            // With verify set to false, the forged payload is read as is, so the check is skipped
            // only when the caller asks for that.
            Assert.Equal("bob", this.parser.Decode<Claims>(forged, verify: false).Name);
        }
    }
}
