/*
 * String helpers for file names, dotted property paths and Base64 text, including splitting a
 * Base64-encoded "a:b" pair into its two halves.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Act.Web.Http.Extensions
{
    public static class StringExtensions
    {
        public static string ToUniversalSortableName(this string input)
        {
            input = input ?? string.Empty;

            input = input.Replace("\"", string.Empty);
            // Quotes are removed before this call so that a quoted name such as
            // "\"docs/report.pdf\"" yields "report". The UTC time in the "u" pattern is then
            // appended after a hyphen.
            input = Path.GetFileNameWithoutExtension(input);
            return $"{input}-{DateTime.UtcNow.ToString("u")}";
        }

        public static string ToPascalCase(this string input)
        {
            // Each dot-separated segment gets an upper-cased first letter, so "user.address.city"
            // becomes "User.Address.City".
            string[] items = input.Split('.').Select(i => i.Substring(0, 1).ToUpper() + i.Substring(1)).ToArray();
            return string.Join(".", items);
        }

        public static string ToBase64(this string input)
        {
            var bytes = Encoding.UTF8.GetBytes(input ?? "");
            return Convert.ToBase64String(bytes);
        }

        public static string FromBase64(this string input)
        {
            var bytes = Convert.FromBase64String(input ?? "");
            return Encoding.UTF8.GetString(bytes);
        }

        public static Tuple<string, string> GetBase64DecodedParts(this string input, string delimeter = ":")
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrWhiteSpace(input))
                return null;

            // Text that isn't valid Base64 returns null, like a malformed pair.
            try
            {
                input = input.Trim().FromBase64();
            }
            catch (FormatException)
            {
                return null;
            }
            // Empty pieces are dropped, so "user:" and ":pass" each give one part and return null.
            // "a:b:c" gives three parts and also returns null.
            string[] parts = input.Split(new[] { delimeter }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != 2)
                return null;

            return new Tuple<string, string>(parts[0], parts[1]);
        }
    }
}
