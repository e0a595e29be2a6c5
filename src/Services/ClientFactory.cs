/*
 * Builds HttpClient instances preset with a base address, JSON accept header and Authorization
 * header. It also builds request messages with string bodies and sends a request through a fresh
 * client, blocking until the response arrives.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Act.Web.Http.Services
{
    public interface IClientFactory
    {
        HttpClient GetClient();

        string PolicyLoggingStatusKey { get; }

        string PolicyLoggingMethodKey { get; }

        HttpClient GetClient(string address, string authorization, string authType = "Bearer");

        HttpRequestMessage CreateRequest(HttpMethod method, string content = "", string contentType = "application/json");

        HttpResponseMessage GetResponse(HttpRequestMessage request, string url, string authorization, string authType = "Bearer");
    }

    public class ClientFactory : IClientFactory
    {
        /// <summary>
        /// Has the same text as RetryService's context key, so a value stored under
        /// PolicyLoggingStatusKey is what its failure message reports.
        /// </summary>
        private const string POLICY_STATUS = "Status";
        private const string POLICY_METHOD = "Method";

        public string PolicyLoggingStatusKey => POLICY_STATUS;

        public string PolicyLoggingMethodKey => POLICY_METHOD;

        public virtual HttpClient GetClient()
        {
            return new HttpClient();
        }

        public virtual HttpClient GetClient(string address, string authorization, string authType = "Bearer")
        {
            var client = this.GetClient();

            client.BaseAddress = new Uri(address);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(authType, authorization);

            return client;
        }

        public virtual HttpRequestMessage CreateRequest(HttpMethod method, string content = "", string contentType = "application/json")
        {
            // A null method becomes Post and, since null is not Get, gets a body; every method
            // except Get gets a StringContent body, empty by default.
            var request = new HttpRequestMessage { Method = method ?? HttpMethod.Post };
            if (method != HttpMethod.Get)
            {
                request.Content = new StringContent(content, Encoding.UTF8, contentType);
            }

            return request;
        }

        public virtual HttpResponseMessage GetResponse(HttpRequestMessage request, string url, string authorization, string authType = "Bearer")
        {
            // A request without a RequestUri, as CreateRequest makes, goes to url as the client's
            // base address; the client is disposed once the response returns, and errors surface
            // wrapped in AggregateException from Result.
            using (var client = this.GetClient(url, authorization, authType))
            {
                return client.SendAsync(request).Result;
            }
        }
    }
}
