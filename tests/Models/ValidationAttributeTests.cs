/*
 * The e-mail check with its options, and the collection size check with its messages.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Act.Web.Http.Models.Annotations;
using Xunit;

namespace Act.Web.Http.Tests.Models
{
    public class ValidationAttributeTests
    {
        [Fact]
        public void EmailFollowsFrameworkRuleAndItsOptions()
        {
            var plain = new EmailAttribute();
            var strict = new EmailAttribute { PreventSpecialCharacters = true };
            // The display name supplies the field name in the default message.
            var context = new ValidationContext(new object()) { DisplayName = "Email" };

            // With no options, a plus in the local part is accepted, a value with no @ fails with
            // the framework's message, and an empty string fails unless AllowEmptyString is set.
            Assert.True(plain.IsValid("a+b@example.com"));
            Assert.Equal("The Email field is not a valid e-mail address.", plain.GetValidationResult("nope", context).ErrorMessage);
            Assert.NotNull(plain.GetValidationResult("", context));
            Assert.Null(new EmailAttribute { AllowEmptyString = true }.GetValidationResult("", context));
            Assert.True(strict.IsValid("ann@example.com"));
            // PreventSpecialCharacters refuses each of these characters when it sits in the local
            // part; one address is checked per character.
            Assert.All("+$?=,%&/:;", c => Assert.False(strict.IsValid($"a{c}b@example.com")));
        }

        [Fact]
        public void CollectionSizeIsBoundedAndNamedInMessage()
        {
            // One argument sets only a minimum; the second argument sets a maximum that is
            // inclusive, since three items pass and four fail.
            var atLeastTwo = new CollectionMinimumLengthAttribute(2);
            var oneToThree = new CollectionMinimumLengthAttribute(1, 3);

            Assert.True(atLeastTwo.IsValid(new[] { "a", "b" }));
            Assert.False(atLeastTwo.IsValid(new[] { "a" }));
            // A null collection counts as too short; it is not skipped.
            Assert.False(atLeastTwo.IsValid(null));
            // Any collection type is counted, not just arrays.
            Assert.True(atLeastTwo.IsValid(new List<int> { 1, 2 }));
            Assert.True(oneToThree.IsValid(new[] { "a", "b", "c" }));
            Assert.False(oneToThree.IsValid(new[] { "a", "b", "c", "d" }));
            // The message names the field, and says at least for a minimum alone and between when
            // a maximum is set.
            Assert.Equal("Tags must contain at least 2 item(s).", atLeastTwo.FormatErrorMessage("Tags"));
            Assert.Equal("Tags must contain between 1 and 3 item(s).", oneToThree.FormatErrorMessage("Tags"));
        }
    }
}
