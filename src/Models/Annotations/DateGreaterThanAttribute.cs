/*
 * Validates that a DateTime property is later than another DateTime property of the same object,
 * named by OtherPropertyName. With AllowEqual, an equal time also passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.ModelBinding;

namespace Act.Web.Http.Models.Annotations
{
    public class DateGreaterThanAttribute : ValidationAttribute
    {
        public DateGreaterThanAttribute(string otherPropertyName, bool allowNull = true, bool allowEqual = false)
            : base($"Value must be greater than {otherPropertyName}")
        {
            OtherPropertyName = otherPropertyName;
            AllowNull = allowNull;
            AllowEqual = allowEqual;
        }

        public bool AllowNull { get; private set; }
        public bool AllowEqual { get; private set; }
        public string OtherPropertyName { get; private set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (AllowNull && value == null)
                return ValidationResult.Success;

            // A null value passes when AllowNull is true, which is the default, and fails
            // otherwise. Both cases are settled before any type check.
            if (!AllowNull && value == null)
                return new ValidationResult("An error occurred while validating the property. Value cannot be null");

            if (!(value is DateTime))
                return new ValidationResult("An error occurred while validating the property. Value must be a DateTime");

            var result = ValidationResult.Success;
            // Metadata is taken from the instance being validated, so other.Model holds the
            // current value of the named property. First throws InvalidOperationException if no
            // property has that name.
            ModelMetadata meta = ModelMetadataProviders.Current.GetMetadataForType(() => validationContext.ObjectInstance, validationContext.ObjectType);
            ModelMetadata other = meta.Properties.First(p => p.PropertyName == OtherPropertyName);

            if (other.ModelType == typeof(DateTime) || other.ModelType == typeof(DateTime?))
            {
                var bTime = (DateTime)value;

                // A nullable other property that is null fails rather than being skipped.
                if (other.Model == null)
                    return new ValidationResult("An error occurred while validating the property. OtherProperty must contain a value");

                var aTime = (DateTime)other.Model;
                // opt is the smallest CompareTo result that passes: 0 with AllowEqual, otherwise
                // 1. So without AllowEqual, a value equal to the other property fails with
                // ErrorMessageString.
                int opt = (AllowEqual ? 0 : 1);

                if (bTime.CompareTo(aTime) < opt)
                    result = new ValidationResult(ErrorMessageString);
            }
            else
            {
                result = new ValidationResult("An error occurred while validating the property. OtherProperty is not of type DateTime");
            }

            return result;
        }
    }
}
