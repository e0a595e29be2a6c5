/*
 * A call that fails and then succeeds returns its value; one that keeps failing rethrows its last
 * exception after RetryCount retries, with one Trace summary of method and status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Act.Web.Http.Services;
using Xunit;

namespace Act.Web.Http.Tests.Services
{
    [Collection("Trace")]
    public class RetryServiceTests
    {
        /// <summary>
        /// Collects every message written to Trace, so the retry summary can be compared exactly.
        /// </summary>
        private class LineListener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();

            public override void Write(string message) => this.Lines.Add(message);

            public override void WriteLine(string message) => this.Lines.Add(message);
        }

        [Fact]
        public void RetriesThenReturnsOrRethrowsWithOneSummary()
        {
            // RetryCount and WaitMultiplier are static and apply to every RetryService, which is
            // why the class sits in the Trace collection.
            RetryService.RetryCount = 3;
            RetryService.WaitMultiplier = 1;
            var service = new RetryService();
            // Method and Status are the values that fill in the failure summary.
            var context = new Dictionary<string, object> { { "Method", "GET /orders" }, { "Status", "503" } };
            var listener = new LineListener();
            Trace.Listeners.Add(listener);
            try
            {
                var calls = 0;
                // Calls 1 and 2 throw and call 3 returns, so the value comes back within the retry
                // limit and no summary is written.
                Assert.Equal("ok", service.Execute(() => ++calls <= 2 ? throw new TimeoutException() : "ok", context));
                Assert.Empty(listener.Lines);

                calls = 0;
                // Every call throws, and with RetryCount 3 there are four calls in all: the first
                // and three retries. The fourth call's exception is rethrown.
                var thrown = Assert.Throws<InvalidOperationException>(
                    () => service.Execute<string>(() => throw new InvalidOperationException("try " + ++calls), context));
                Assert.Equal("try 4", thrown.Message);
                // Only one summary line is written, after the last retry has failed.
                Assert.Equal(new[] { "Tried 3 times to call GET /orders, and failed with code: 503" }, listener.Lines);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }
    }
}
