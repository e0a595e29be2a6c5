/*
 * Pairs one model that failed validation with the ValidationResult entries that explain why, as
 * collected by BulkModelValidatorService.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Act.Web.Http.Services
{
    public sealed class ModelValidationResult<T>
    {
        public ModelValidationResult(IEnumerable<ValidationResult> results, T model)
        {
            ValidationResults = results;
            Model = model;
        }

        /// <summary>
        /// The results are stored as given, without copying.
        /// </summary>
        public IEnumerable<ValidationResult> ValidationResults { get; private set; }
        public T Model { get; private set; }
    }
}
