/*
 * The string helpers, and reading a stream whole.
 */
using System;
using System.IO;
using System.Text;
using Act.Web.Http.Extensions;
using Xunit;

namespace Act.Web.Http.Tests.Extensions
{
    public class StringAndStreamExtensionsTests
    {
        [Fact]
        public void StringHelpers()
        {
            // The name must lose its quotes, its folder and its extension and gain a UTC
            // timestamp, so only the pattern is checked, not the clock value.
            Assert.Matches(@"^report-\d{4}-\d\d-\d\d \d\d:\d\d:\d\dZ$", "\"docs/report.pdf\"".ToUniversalSortableName());
            Assert.Equal("User.Address.City", "user.address.city".ToPascalCase());
            Assert.Equal("YW5uOnDDqQ==", "ann:pé".ToBase64());
            Assert.Equal("ann:pé", "YW5uOnDDqQ==".FromBase64());
            // The surrounding spaces are trimmed before decoding, and the decoded text is split at
            // the colon into a pair.
            Assert.Equal(Tuple.Create("ann", "pé"), " YW5uOnDDqQ== ".GetBase64DecodedParts());
            // An empty part after the colon gives null instead of a pair, and so does blank input.
            Assert.Null("ann:".ToBase64().GetBase64DecodedParts());
            Assert.Null(" ".GetBase64DecodedParts());
        }

        [Fact]
        public void StreamIsReadWhole()
        {
            var bytes = Encoding.UTF8.GetBytes("line one\nline two");

            // Each reader gets its own stream, so neither result depends on the other call leaving
            // the position at the start.
            Assert.Equal(bytes, new MemoryStream(bytes).ReadFully());
            Assert.Equal("line one\nline two", new MemoryStream(bytes).ReadAsString());
        }
    }
}
