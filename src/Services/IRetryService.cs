/*
 * Contract for running a function under a retry policy with context data.
 */
using System;
using System.Collections.Generic;

namespace Act.Web.Http.Services
{
    public interface IRetryService
    {
        TResult Execute<TResult>(Func<TResult> action, IDictionary<string, object> contextData);
    }
}
