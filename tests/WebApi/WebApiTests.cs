/*
 * The start, the validation filter, image and multipart uploads and the log-safe summaries,
 * through an in-memory server that TestApplication sets up with Init.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using Act.Web.Http.Extensions;
using Act.Web.Http.Formatters;
using Act.Web.Http.Services;
using Xunit;

namespace Act.Web.Http.Tests.WebApi
{
    public class WebApiTests
    {
        [Fact]
        public async Task StartRunsHooksInOrderAndInjectsServices()
        {
            var application = new TestApplication();
            var client = application.Start();

            // The token comes from the injected parser; decoding it with a separate parser on the
            // same key confirms both the key and the claim name.
            var token = await (await client.GetAsync("tokens/ann")).Content.ReadAsAsync<string>();

            Assert.Equal("ann", new JsonWebTokenParser("secret").Decode<Dictionary<string, string>>(token)["name"]);
            // WebApiApplication must run the hooks in this order.
            Assert.Equal(
                new[] { "ConfigureContainer", "RegisterControllers", "RegisterComponents", "bootstrap", "PostRegisterComponents", "PostRegisterComponents with container" },
                application.Calls);
        }

        [Fact]
        public async Task InvalidModelGets400WithErrorMapAndValidOneReachesTheAction()
        {
            var client = new TestApplication().Start();

            // The invalid body breaks three rules at once: an email with no @, an empty tag list,
            // and an End one day before Start.
            var invalid = await client.PostAsJsonAsync("people", new { Email = "nope", Tags = new string[0], Start = "2026-01-02", End = "2026-01-01" });
            // The 400 body maps each property name, prefixed with the action's argument name, to
            // its messages.
            var errors = await invalid.Content.ReadAsAsync<Dictionary<string, string[]>>();
            var valid = await client.PostAsJsonAsync("people", new { Email = "ann@example.com", Tags = new[] { "a" }, Start = "2026-01-02", End = "2026-01-03" });

            Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
            // Sorting the keys makes the check independent of the order they arrive in.
            Assert.Equal(new[] { "person.Email", "person.End", "person.Tags" }, errors.Keys.OrderBy(k => k));
            Assert.Equal("Tags must contain at least 1 item(s).", errors["person.Tags"].Single());
            Assert.Equal("Value must be greater than Start", errors["person.End"].Single());
            // A valid model passes the filter, and the action echoes it back.
            Assert.Equal("ann@example.com", (await valid.Content.ReadAsAsync<Person>()).Email);
        }

        [Fact]
        public async Task ImageIsReadFromBareBodyAndFromFirstImagePart()
        {
            var client = new TestApplication().Start();
            var image = new ByteArrayContent(new byte[] { 1, 2, 3 });
            image.Headers.ContentType = new MediaTypeHeaderValue("image/png");
            // The form puts a text part before the image part, so reading the first part that is
            // an image means skipping the text.
            var form = new MultipartFormDataContent { { new StringContent("note"), "note" } };
            var part = new ByteArrayContent(new byte[] { 4, 5 });
            part.Headers.ContentType = new MediaTypeHeaderValue("image/gif");
            form.Add(part, "file", "a.gif");

            // The bare body has no file name, hence the leading space; from the form, the GIF part
            // is read with its name, type and two bytes.
            Assert.Equal(" image/png 3", await (await client.PostAsync("images", image)).Content.ReadAsAsync<string>());
            Assert.Equal("a.gif image/gif 2", await (await client.PostAsync("images", form)).Content.ReadAsAsync<string>());
        }

        [Fact]
        public async Task MultipartRequestReadsFirstPartAsModel()
        {
            var client = new TestApplication().Start();
            // A single JSON part named person, with an explicit application/json type.
            var form = new MultipartFormDataContent { { new StringContent("{\"Email\":\"ann@example.com\"}", System.Text.Encoding.UTF8, "application/json"), "person" } };

            var response = await client.PostAsync("uploads", form);

            // The action returns the email it read and the media type of the part.
            Assert.Equal("ann@example.com application/json", await response.Content.ReadAsAsync<string>());
        }

        [Fact]
        public async Task MultipartRequestIsRefusedWhenNotMultipartTooLargeOrUnformattable()
        {
            // Calls FromMultipartStream directly, with no server, and returns the status code and
            // reason of the HttpResponseException that it must throw; maxFileSize defaults to
            // 1000.
            async Task<string> Refusal(HttpContent content, MediaTypeFormatter formatter, long maxFileSize = 1000)
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/") { Content = content };
                var thrown = await Assert.ThrowsAsync<HttpResponseException>(() => request.FromMultipartStream<Person>(new[] { formatter }, maxFileSize));
                return $"{(int)thrown.Response.StatusCode} {thrown.Response.ReasonPhrase}";
            }

            var form = new MultipartFormDataContent { { new StringContent("{}"), "person" } };

            // A plain body is refused with 415 before any part is read.
            Assert.Equal("415 Not a MIME Multipart request", await Refusal(new StringContent("{}"), new JsonMediaTypeFormatter()));
            // A limit of 10 makes even this small form too large, so it answers 413, and the
            // reason states the limit as it was given.
            Assert.Equal("413 Size exceeeded 10 megabytes", await Refusal(form, new JsonMediaTypeFormatter(), 10));
            // The image formatter cannot read the JSON part, so it answers 415.
            Assert.Equal("415 The format specified is not supported", await Refusal(form, new ImageMediaTypeFormatter()));
        }

        [Fact]
        public async Task LoggingContextsSummarizeWithoutSecretHeaders()
        {
            var client = new TestApplication().Start();
            // Authorization and Cookie are the headers to leave out; X-Trace has two values, so
            // their joining can be checked.
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/tokens/ann");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "x");
            request.Headers.Add("Cookie", "a=1");
            request.Headers.Add("X-Trace", new[] { "7", "8" });

            // The request context is taken before sending, so it reflects the request exactly as
            // it was built.
            var sent = request.GetLoggingContext();
            var response = await client.SendAsync(request);
            response.Headers.Add("Set-Cookie", "b=2");
            response.Headers.Add("X-Id", "9");
            var received = response.GetLoggingContext();

            // The Authorization and Cookie headers are left out of the summary, and a header's
            // several values are joined with commas.
            Assert.Equal(new[] { "GET", "http://localhost/api/tokens/ann", "X-Trace:7,8" }, new[] { sent.Method, sent.RequestUri, sent.Headers });
            // Set-Cookie is dropped from the response summary, while the other headers stay.
            Assert.Equal(new[] { "OK", "X-Id:9" }, new[] { received.StatusCode, received.Headers });
            Assert.Equal(new[] { "GET", "/api/tokens/ann" }, sent.Tags);
            // The response's tags equal the request's tags, and a response with no request has no
            // tags at all.
            Assert.Equal(sent.Tags, received.Tags);
            Assert.Null(new HttpResponseMessage().GetLoggingContext().Tags);
            // The disallowed-header check ignores case, since a lowercase cookie is still caught.
            Assert.True(HttpHeadersExtension.ContainsDisallowedHeader("cookie"));
        }
    }
}
