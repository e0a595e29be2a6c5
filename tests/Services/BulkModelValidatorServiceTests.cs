/*
 * Valid models come back in order; each invalid one is appended with its results, whatever
 * attribute it breaks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Act.Web.Http.Services;
using Xunit;

namespace Act.Web.Http.Tests.Services
{
    public class BulkModelValidatorServiceTests
    {
        public class Item
        {
            /// <summary>
            /// Name is required and at most three characters long, so an item can fail either way;
            /// either way it gets one result on the Name member.
            /// </summary>
            [Required, StringLength(3)]
            public string Name { get; set; }
        }

        [Fact]
        public void ValidModelsReturnInOrderAndInvalidOnesAreAppended()
        {
            // The valid items a and c sit on either side of the two invalid ones, so the check
            // sees that order is kept and that failures are left out of the returned list.
            Item a = new Item { Name = "a" }, missing = new Item(), tooLong = new Item { Name = "long" }, c = new Item { Name = "c" };
            var failures = new List<ModelValidationResult<Item>>();

            // The caller owns failures; Validate adds to it and also returns the valid models.
            var valid = new BulkModelValidatorService().Validate(new[] { a, missing, tooLong, c }, failures);

            Assert.Equal(new[] { a, c }, valid);
            Assert.Equal(new[] { missing, tooLong }, failures.Select(f => f.Model));
            Assert.All(failures, f => Assert.Equal("Name", f.ValidationResults.Single().MemberNames.Single()));
        }
    }
}
