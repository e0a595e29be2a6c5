/*
 * A site as a consumer builds one: a WebApiApplication subclass that records its hooks and
 * registers the token parser, one controller over the library's parts, served in memory.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Dependencies;
using Act.Web.Http.Extensions;
using Act.Web.Http.Formatters;
using Act.Web.Http.Models;
using Act.Web.Http.Models.Annotations;
using Act.Web.Http.Services;
using SimpleInjector;

namespace Act.Web.Http.Tests.WebApi
{
    /// <summary>
    /// Matches the example site's model, except that Email has no option for special characters.
    /// </summary>
    public class Person
    {
        [Email]
        public string Email { get; set; }

        [CollectionMinimumLength(1)]
        public List<string> Tags { get; set; }

        public DateTime Start { get; set; }

        [DateGreaterThan("Start")]
        public DateTime? End { get; set; }
    }

    /// <summary>
    /// The routes come from attributes under the api prefix; Start maps them with
    /// MapHttpAttributeRoutes.
    /// </summary>
    [RoutePrefix("api")]
    public class TestController : ApiController
    {
        private readonly IJsonWebTokenParser parser;

        /// <summary>
        /// The parser can be resolved only because RegisterComponents puts it in the container.
        /// </summary>
        public TestController(IJsonWebTokenParser parser)
        {
            this.parser = parser;
        }

        [HttpGet, Route("tokens/{name}")]
        public string Token(string name) => this.parser.Encode(new { name }, JwtHashAlgorithm.HS256);

        [HttpPost, Route("people")]
        public Person Echo(Person person) => person;

        /// <summary>
        /// A bare image body has no file name, so the result then starts with a space.
        /// </summary>
        [HttpPost, Route("images")]
        public string Image(ImageMedia image) => $"{image.FileName} {image.MediaType} {image.Buffer.Length}";

        [HttpPost, Route("uploads")]
        public async Task<string> Upload()
        {
            // Reads the first part as a Person with the configured formatters, then returns its
            // email and that part's media type.
            var parts = await this.Request.FromMultipartStream<Person>(this.Configuration.Formatters);
            return parts.ReadContent.Email + " " + parts.Content.Headers.ContentType.MediaType;
        }

        [HttpGet, Route("fail")]
        public string Fail() => throw new InvalidOperationException("broken");
    }

    public class TestApplication : WebApiApplication
    {
        /// <summary>
        /// Records each hook's name as it runs, so the tests can check the order in which
        /// WebApiApplication calls them.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public override void InitHelp()
        {
        }

        /// <summary>
        /// This override and the next only record the call; they do not call the base hooks.
        /// </summary>
        public override void ConfigureContainer(Container container) => this.Calls.Add("ConfigureContainer");

        public override void RegisterControllers(Container container, HttpConfiguration config) => this.Calls.Add("RegisterControllers");

        public override void RegisterComponents(Container container, HttpConfiguration config)
        {
            this.Calls.Add("RegisterComponents");
            // Registered as a singleton with the key that the tests decode with.
            container.RegisterSingleton<IJsonWebTokenParser>(new JsonWebTokenParser("secret"));
        }

        /// <summary>
        /// Both overloads are overridden; the start test expects this one to run before the
        /// overload that takes the container.
        /// </summary>
        public override void PostRegisterComponents(HttpConfiguration configuration, IDependencyScope dependencyResolver) =>
            this.Calls.Add("PostRegisterComponents");

        public override void PostRegisterComponents(HttpConfiguration configuration, IDependencyScope dependencyResolver, Container container) =>
            this.Calls.Add("PostRegisterComponents with container");

        /// <summary>
        /// Builds a configuration with attribute routes and the image formatter, lets a test change
        /// services, runs Init, and serves the result in memory.
        /// </summary>
        public HttpClient Start(Action<HttpConfiguration> setup = null)
        {
            var configuration = new HttpConfiguration();
            configuration.MapHttpAttributeRoutes();
            configuration.Formatters.Add(new ImageMediaTypeFormatter());
            setup?.Invoke(configuration);
            // The bootstrap callback records its place; the start test shows it runs after
            // RegisterComponents and before both PostRegisterComponents hooks.
            this.Init(configuration, container => this.Calls.Add("bootstrap"));
            // The base address lets the tests use paths relative to api.
            return new HttpClient(new HttpServer(configuration)) { BaseAddress = new Uri("http://localhost/api/") };
        }
    }
}
