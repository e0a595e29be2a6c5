/*
 * Validates that a property holds a collection whose item count lies between a minimum and an
 * optional maximum. The error message names the one bound or both.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Act.Web.Http.Models.Annotations
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class CollectionMinimumLengthAttribute : ValidationAttribute
    {
        private const string errorMessage = "{0} must contain at least {1} item(s).";
        private const string errorMessageWithMax = "{0} must contain between {1} and {2} item(s).";

        public int MinLength { get; private set; }
        public int? MaxLength { get; private set; }

        public CollectionMinimumLengthAttribute(int min)
        {
            this.MinLength = min;
            this.MaxLength = null;
        }

        public CollectionMinimumLengthAttribute(int min, int max)
        {
            this.MinLength = min;
            this.MaxLength = max;
        }

        public override string FormatErrorMessage(string name)
        {
            // With only a minimum of 2, a property Tags reports "Tags must contain at least 2
            // item(s).". With 1 and 3 the message says "between 1 and 3".
            if (!this.MaxLength.HasValue)
            {
                return string.Format(errorMessage, name, this.MinLength);
            }
            else
            {
                return string.Format(errorMessageWithMax, name, this.MinLength, this.MaxLength.Value);
            }
        }

        public override bool IsValid(object value)
        {
            IEnumerable<object> collection = (value as IEnumerable)?.Cast<object>();
            // A null value, or one that isn't an IEnumerable, fails. For min 1 and max 3,
            // four items pass 4 >= 1 and then fail 4 <= 3.
            return (collection != null) && (collection.Count() >= this.MinLength) && (!this.MaxLength.HasValue ? true : collection.Count() <= this.MaxLength);
        }
    }
}
