/*
 * Thrown by JsonWebTokenParser on a signature mismatch or unsupported alg.
 */
using System;

namespace Act.Web.Http.Services
{
    public class JWTSignatureVerificationException : Exception
    {
        public JWTSignatureVerificationException(string message)
            : base(message)
        {
        }
    }
}
