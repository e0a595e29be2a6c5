/*
 * The example's one controller: a validated person, an uploaded image, a multipart request read as
 * a person, and a signed token from the injected parser.
 */
namespace Act.Web.Http.Example
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Act.Web.Http.Extensions;
    using Act.Web.Http.Models;
    using Act.Web.Http.Models.Annotations;
    using Act.Web.Http.Services;

    /// <summary>
    /// The request model that the Person action echoes back and that Upload reads from the first
    /// multipart part; the attributes below describe the rules the model must meet.
    /// </summary>
    public class Person
    {
        [Email(PreventSpecialCharacters = true)]
        public string Email { get; set; }

        /// <summary>
        /// Tags must hold at least one item; the attribute's tests show that a null list also
        /// fails.
        /// </summary>
        [CollectionMinimumLength(1)]
        public List<string> Tags { get; set; }

        public DateTime Start { get; set; }

        /// <summary>
        /// End is compared with Start; the attribute's tests show that a null End passes and that
        /// an End equal to Start fails.
        /// </summary>
        [DateGreaterThan("Start")]
        public DateTime? End { get; set; }
    }

    public class ExampleController : ApiController
    {
        private readonly IJsonWebTokenParser parser;

        /// <summary>
        /// Global registers a single JsonWebTokenParser in the container, so every controller
        /// instance gets the same parser and key.
        /// </summary>
        public ExampleController(IJsonWebTokenParser parser)
        {
            this.parser = parser;
        }

        [HttpPost]
        public Person Person(Person person)
        {
            return person;
        }

        [HttpPost]
        public object Image(ImageMedia image)
        {
            // The response carries the byte count of the buffer, not the image bytes.
            return new { image.FileName, image.MediaType, Bytes = image.Buffer.Length };
        }

        [HttpPost]
        public async Task<object> Upload()
        {
            // The site's tests show this call answering 415 for a body that is not multipart or a
            // part no formatter can read, and 413 when the size limit is passed.
            var parts = await this.Request.FromMultipartStream<Person>(this.Configuration.Formatters);
            return new { Person = parts.ReadContent, ContentType = parts.Content.Headers.ContentType.ToString() };
        }

        [HttpGet]
        public object Token(string name)
        {
            // The anonymous object becomes a claim named name, signed with HS256 under the key
            // that Global reads from the TokenKey app setting.
            return new { Token = this.parser.Encode(new { name }, JwtHashAlgorithm.HS256) };
        }
    }
}
