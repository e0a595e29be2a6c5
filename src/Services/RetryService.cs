/*
 * Runs a function under a Polly policy that catches any exception and retries it RetryCount times
 * with linearly growing waits, writing one summary line to Trace as the last retry is about to
 * start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Polly;

namespace Act.Web.Http.Services
{
    public class RetryService : IRetryService
    {
        /// <summary>
        /// Read once, when the constructor builds the policy, so changing it later affects only new
        /// instances; WaitMultiplier is read on every wait.
        /// </summary>
        public static int RetryCount { get; set; }

        public static int WaitMultiplier { get; set; }

        private const string StatusKey = "Status";
        private const string MethodKey = "Method";
        private readonly Policy policy;
        private int count;

        static RetryService()
        {
            WaitMultiplier = 100;
            RetryCount = 3;
        }

        public RetryService()
        {
            this.policy = Policy
                .Handle<Exception>()
                .WaitAndRetry(
                    RetryCount,
                    retryAttempt =>
                        {
                            this.count = retryAttempt;
                            // Waits grow by WaitMultiplier per attempt: with the defaults 100 and
                            // 3, retries wait 100, 200 and 300 ms.
                            return TimeSpan.FromMilliseconds(WaitMultiplier * retryAttempt);
                        },
                    (exception, timespan, context) =>
                        {
                            // count is set by the delay function before this callback runs, so the
                            // summary fires only for the last retry; count is shared by every
                            // caller of this instance.
                            if (this.count != RetryCount) return;
                            object status;
                            var statusSet = context.TryGetValue(StatusKey, out status);
                            object method;
                            var methodSet = context.TryGetValue(MethodKey, out method);
                            Trace.WriteLine(
                                string.Format(
                                    "Tried {0} times to call {1}, and failed with code: {2}",
                                    RetryCount,
                                    methodSet ? method : "",
                                    statusSet ? status : ""));
                        });
        }

        #region IRetryService Implementation

        public TResult Execute<TResult>(Func<TResult> action, IDictionary<string, object> contextData)
        {
            // An exception from the final attempt propagates to the caller; contextData becomes
            // the Polly context seen by the retry callback.
            return this.policy.Execute(action, contextData);
        }

        #endregion
    }
}
