/*
 * A date must be later than the named property, with AllowEqual and AllowNull, and the other
 * property must be a DateTime that holds a value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Act.Web.Http.Models.Annotations;
using Xunit;

namespace Act.Web.Http.Tests.Models
{
    public class DateGreaterThanAttributeTests
    {
        /// <summary>
        /// The object behind the validation context: Start is a set date, Stop stays null and Label
        /// is a string, which gives the three kinds of other property that the rules tell apart.
        /// </summary>
        public class Trip
        {
            public DateTime Start { get; set; }

            public DateTime? Stop { get; set; }

            public string Label { get; set; }
        }

        private static readonly DateTime Start = new DateTime(2026, 1, 2);

        /// <summary>
        /// Validates value as if it belonged to a new Trip whose Start is the fixed date, and
        /// returns the error message, or null when the value passes.
        /// </summary>
        private static string Check(DateGreaterThanAttribute attribute, object value)
        {
            var trip = new Trip { Start = Start, Label = "x" };
            return attribute.GetValidationResult(value, new ValidationContext(trip))?.ErrorMessage;
        }

        [Fact]
        public void LaterDatePassesAndOthersFail()
        {
            var greater = new DateGreaterThanAttribute("Start");

            // Against Start, one day later passes, while one day earlier and the same moment both
            // fail; allowEqual lets the same moment pass.
            Assert.Null(Check(greater, Start.AddDays(1)));
            Assert.Equal("Value must be greater than Start", Check(greater, Start.AddDays(-1)));
            Assert.Equal("Value must be greater than Start", Check(greater, Start));
            Assert.Null(Check(new DateGreaterThanAttribute("Start", allowEqual: true), Start));
        }

        [Fact]
        public void NullAndOtherPropertyRules()
        {
            // Problems with the input itself or with the other property come back with this
            // prefix, unlike the plain comparison message.
            const string prefix = "An error occurred while validating the property. ";

            // A null value passes unless allowNull is false.
            Assert.Null(Check(new DateGreaterThanAttribute("Start"), null));
            Assert.Equal(prefix + "Value cannot be null", Check(new DateGreaterThanAttribute("Start", allowNull: false), null));
            // Label is a string and Stop is an empty DateTime?, so each is refused as the property
            // to compare against.
            Assert.Equal(prefix + "OtherProperty is not of type DateTime", Check(new DateGreaterThanAttribute("Label"), Start));
            Assert.Equal(prefix + "OtherProperty must contain a value", Check(new DateGreaterThanAttribute("Stop"), Start));
        }
    }
}
