/*
 * Enum names become the token header's alg text, matched back when tokens are verified.
 */
namespace Act.Web.Http.Services
{
    public enum JwtHashAlgorithm
    {
        HS256,
        HS384,
        HS512
    }

    public interface IJsonWebTokenParser
    {
        string Encode(object payload, JwtHashAlgorithm algorithm);

        T Decode<T>(string token, bool verify = true);
    }
}
