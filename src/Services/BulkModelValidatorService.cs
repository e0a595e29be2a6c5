/*
 * Splits a batch of models by running their data annotations. Each model that fails is appended,
 * with its errors, to the caller's validationResults. The rest are returned in a new list, in
 * input order.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Act.Web.Http.Services
{
    public class BulkModelValidatorService : IBulkModelValidatorService
    {
        public IEnumerable<T> Validate<T>(IEnumerable<T> models, ICollection<ModelValidationResult<T>> validationResults)
        {
            var validResults = new List<T>();

            foreach (T model in models)
            {
                var results = new List<ValidationResult>();

                // The true argument checks every property attribute, not only Required ones. A
                // null model makes the ValidationContext constructor throw.
                if (!Validator.TryValidateObject(model, new ValidationContext(model), results, true))
                {
                    var modelResult = new ModelValidationResult<T>(results, model);
                    validationResults.Add(modelResult);
                }
                else
                {
                    validResults.Add(model);
                }
            }

            return validResults;
        }
    }
}
