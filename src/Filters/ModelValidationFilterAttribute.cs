/*
 * Stops an action before it runs when model binding left errors. It answers 400 with a body that
 * maps each ModelState key to its error messages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Act.Web.Http.Filters
{
    public class ModelValidationFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (!actionContext.ModelState.IsValid)
            {
                Dictionary<string, IEnumerable<string>> errors = new Dictionary<string, IEnumerable<string>>();

                foreach (var pair in actionContext.ModelState)
                    errors[pair.Key] = pair.Value.Errors.Select(e => e.ErrorMessage);

                // Setting Response short-circuits the pipeline, so the action method never
                // executes.
                actionContext.Response = actionContext
                    .Request
                    .CreateResponse(HttpStatusCode.BadRequest, errors);
            }
        }
    }
}
