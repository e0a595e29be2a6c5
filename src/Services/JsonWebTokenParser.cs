/*
 * Creates and reads compact three-part tokens signed with HMAC. A JSON header and a JSON payload
 * are each base64url-encoded, joined with a dot and signed with the UTF-8 bytes of the constructor
 * key. Encode builds the header from the chosen algorithm and appends the signature. Decode splits
 * a token, recomputes the signature with the algorithm its header names, compares it byte by byte
 * and returns the payload JSON, which Decode<T> deserializes. The static algorithm table and
 * base64url helpers serve both directions.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Act.Web.Http.Services
{
    public class JsonWebTokenParser : IJsonWebTokenParser
    {
        /// <summary>
        /// Maps each algorithm to a function of (key, data) returning the HMAC; a new hasher is
        /// created and disposed on every call, so the table holds no per-call state.
        /// </summary>
        private static readonly Dictionary<JwtHashAlgorithm, Func<byte[], byte[], byte[]>> HashAlgorithms = new Dictionary<JwtHashAlgorithm, Func<byte[], byte[], byte[]>>() 
        {
            {
                JwtHashAlgorithm.HS256,
                (
                    (k, v) =>
                    {
                        using (var o = new HMACSHA256(k))
                        {
                            return o.ComputeHash(v);
                        }
                    }
                )
            },
            {
                JwtHashAlgorithm.HS384, 
                (
                    (k, v) =>
                    {
                        using (var o = new HMACSHA384(k))
                        {
                            return o.ComputeHash(v);
                        }
                    }
                )
            },
            {
                JwtHashAlgorithm.HS512,
                (
                    (k, v) =>
                    {
                        using (var o = new HMACSHA512(k))
                        {
                            return o.ComputeHash(v);
                        }
                    }
                )
            }
        };

        private readonly string key;

        public JsonWebTokenParser(string key)
        {
            this.key = key;
        }

        #region IJsonWebTokenParser Implementation

        public string Encode(object payload, JwtHashAlgorithm algorithm)
        {
            return this.Encode(payload, Encoding.UTF8.GetBytes(this.key), algorithm);
        }

        /// <summary>
        /// With verify false the signature is never checked; when it is checked, a mismatch throws
        /// JWTSignatureVerificationException before any deserialization happens.
        /// </summary>
        public T Decode<T>(string token, bool verify = true)
        {
            var data = this.Decode(token, Encoding.UTF8.GetBytes(this.key), verify);

            return JsonConvert.DeserializeObject<T>(data);
        }

        #endregion

        private string Encode(object payload, byte[] key, JwtHashAlgorithm algorithm)
        {
            var segments = new List<string>();
            // The alg text is the enum name, e.g. HS256, which is exactly the string
            // GetHashAlgorithm accepts, so tokens made here decode here.
            var header = new
                {
                    typ = "JWT",
                    alg = algorithm.ToString()
                };

            var headerBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(header));
            var payloadBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload));

            segments.Add(Base64UrlEncode(headerBytes));
            segments.Add(Base64UrlEncode(payloadBytes));

            // The signature covers the encoded header and payload text joined by a dot, not the
            // raw JSON, so Decode must sign the segments exactly as they appear in the token.
            var stringToSign = string.Join(".", segments.ToArray());
            var bytesToSign = Encoding.UTF8.GetBytes(stringToSign);
            var signature = HashAlgorithms[algorithm](key, bytesToSign);

            segments.Add(Base64UrlEncode(signature));

            return string.Join(".", segments.ToArray());
        }

        private string Decode(string token, byte[] key, bool verify = true)
        {
            // A token needs at least three dot-separated parts; fewer throws an index exception,
            // and any parts past the third are ignored.
            var parts = token.Split('.');
            var headerRawData = parts[0];
            var payloadRawData = parts[1];
            var crypto = Base64UrlDecode(parts[2]);

            var headerJson = Encoding.UTF8.GetString(Base64UrlDecode(headerRawData));
            var header = JsonConvert.DeserializeObject<Dictionary<string, object>>(headerJson);
            var payloadJson = Encoding.UTF8.GetString(Base64UrlDecode(payloadRawData));

            if (verify)
            {
                var bytesToSign = Encoding.UTF8.GetBytes(headerRawData + "." + payloadRawData);
                // When verifying, the header must hold alg: a missing entry throws
                // KeyNotFoundException and an unknown name throws
                // JWTSignatureVerificationException.
                var algorithm = (string)header["alg"];

                var signature = HashAlgorithms[GetHashAlgorithm(algorithm)](key, bytesToSign);

                if (!FixedTimeEquals(crypto, signature))
                {
                    throw new JWTSignatureVerificationException("Invalid signature.");
                }
            }

            return payloadJson;
        }

        /// <summary>
        /// Starts from the XOR of the lengths so unequal lengths never compare equal, then ORs
        /// every byte difference over the shorter length without stopping early, so the time taken
        /// does not depend on where the first mismatch is.
        /// </summary>
        private static bool FixedTimeEquals(byte[] left, byte[] right)
        {
            var difference = left.Length ^ right.Length;

            for (var i = 0; i < left.Length && i < right.Length; i++)
            {
                difference |= left[i] ^ right[i];
            }

            return difference == 0;
        }

        private static JwtHashAlgorithm GetHashAlgorithm(string algorithm)
        {
            switch (algorithm)
            {
                case "HS256": return JwtHashAlgorithm.HS256;
                case "HS384": return JwtHashAlgorithm.HS384;
                case "HS512": return JwtHashAlgorithm.HS512;
                default: throw new JWTSignatureVerificationException("Algorithm not supported.");
            }
        }

        /// <summary>
        /// Example: bytes FB FF give standard base64 +/8=, which becomes -_8 once the padding is
        /// cut and the two symbols are swapped.
        /// </summary>
        public static string Base64UrlEncode(byte[] input)
        {
            var output = Convert.ToBase64String(input);

            output = output.Split('=')[0]; // Remove any trailing '='s
            output = output.Replace('+', '-'); // 62nd char of encoding
            output = output.Replace('/', '_'); // 63rd char of encoding

            return output;
        }

        public static byte[] Base64UrlDecode(string input)
        {
            var output = input;

            output = output.Replace('-', '+');
            output = output.Replace('_', '/');

            // Restores padding from the length: a remainder of 2 needs two '=' and 3 needs one,
            // e.g. -_8 becomes +/8=; a remainder of 1 cannot come from base64 and throws.
            switch (output.Length % 4)
            {
                case 0: break;
                case 2: output += "=="; break;
                case 3: output += "="; break;
                default: throw new Exception("Illegal base64url string!");
            }

            return Convert.FromBase64String(output);
        }
    }
}
