/*
 * A request made by ClientFactory reaches an HttpListener on 127.0.0.1 with its method, headers
 * and body, and the listener's answer comes back.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Act.Web.Http.Services;
using Xunit;

namespace Act.Web.Http.Tests.Services
{
    public class ClientFactoryTests
    {
        [Fact]
        public async Task RequestCarriesHeadersAndBodyToTheGivenUrl()
        {
            // HttpListener needs a concrete port in its prefix, so a free port is found first.
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                // The listener waits on a worker thread because GetResponse below is synchronous,
                // and a blocking GetContext on the same thread could never be reached.
                var received = Task.Run(() =>
                    {
                        var context = listener.GetContext();
                        var request = context.Request;
                        // The method, path, the Authorization and Accept headers, the content type
                        // and the body are joined with bars, so one assertion covers them all.
                        var seen = string.Join("|", request.HttpMethod, request.Url.AbsolutePath, request.Headers["Authorization"],
                            request.Headers["Accept"], request.ContentType, new StreamReader(request.InputStream).ReadToEnd());
                        // A 201 status and a body let the test confirm that the response is passed
                        // back as the listener wrote it.
                        context.Response.StatusCode = 201;
                        using (var writer = new StreamWriter(context.Response.OutputStream))
                        {
                            writer.Write("done");
                        }

                        return seen;
                    });
                var factory = new ClientFactory();

                // The token is given without a scheme, and the listener sees it as a Bearer
                // Authorization header; the JSON body arrives as application/json in UTF-8.
                var response = factory.GetResponse(factory.CreateRequest(HttpMethod.Put, "{\"a\":1}"), $"http://127.0.0.1:{port}/orders/", "tok");

                Assert.Equal(HttpStatusCode.Created, response.StatusCode);
                Assert.Equal("done", await response.Content.ReadAsStringAsync());
                Assert.Equal("PUT|/orders/|Bearer tok|application/json|application/json; charset=utf-8|{\"a\":1}", await received);
                // A request made without a body has no content, and a null method falls back to
                // POST.
                Assert.Null(factory.CreateRequest(HttpMethod.Get).Content);
                Assert.Equal(HttpMethod.Post, factory.CreateRequest(null).Method);
            }
            finally
            {
                // Closing the listener in finally frees the port even when an assertion fails.
                listener.Close();
            }
        }

        /// <summary>
        /// Binds port zero on loopback so the system picks a free port, reads that port, then
        /// releases it for the HttpListener.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
