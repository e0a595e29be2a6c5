/*
 * Contract for validating many models in one call, with a caller-supplied results collection.
 */
namespace Act.Web.Http.Services
{
    using System.Collections.Generic;

    public interface IBulkModelValidatorService
    {
        IEnumerable<T> Validate<T>(
            IEnumerable<T> models,
            ICollection<ModelValidationResult<T>> validationResults);
    }
}
