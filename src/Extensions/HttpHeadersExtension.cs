/*
 * Renders a set of HTTP headers as one log-friendly line. Headers named in DisallowedHeaders are
 * dropped in any letter case, as checked through ContainsDisallowedHeader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace Act.Web.Http.Extensions
{
    public static class HttpHeadersExtension
    {
        public static readonly List<string> DisallowedHeaders = new List<string>
        {
            "Authorization",
            "Set-Cookie",
            "Cookie",
        };

        public static string SafeHeaderString(this HttpHeaders headers)
        {
            // Each kept header becomes "Name:v1,v2" with CRLF removed, so a multi-valued header
            // still stays on one line.
            IEnumerable<string> all = headers
                .Where(k => !ContainsDisallowedHeader(k.Key))
                .Select(k => $"{k.Key}:{string.Join(",", k.Value).Replace("\r\n", "")}");
            return string.Join(",", all).Replace("\r\n", "");
        }

        public static bool ContainsDisallowedHeader(string header)
        {
            return DisallowedHeaders.Contains(header, StringComparer.OrdinalIgnoreCase);
        }
    }
}
