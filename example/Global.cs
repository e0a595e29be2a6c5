/*
 * The example site's application: maps the API route, adds the image formatter, logs Web API
 * traces and unhandled exceptions through log4net, and registers the token parser.
 */
namespace Act.Web.Http.Example
{
    using System.Configuration;
    using System.Web.Http;
    using System.Web.Http.ExceptionHandling;
    using System.Web.Http.Tracing;
    using Act.Web.Http.Formatters;
    using Act.Web.Http.Services;
    using Act.Web.Http.Services.Logging;
    using SimpleInjector;

    public class Global : WebApiApplication
    {
        public override void Application_Start()
        {
            // The logger is made inside Act.Web.Http, so the assembly attribute would not be read.
            log4net.Config.XmlConfigurator.Configure();
            base.Application_Start();
        }

        public override void InitHelp()
        {
        }

        public override void RegisterComponents(Container container, HttpConfiguration config)
        {
            config.Routes.MapHttpRoute("api", "api/{controller}/{action}");
            config.Formatters.Add(new ImageMediaTypeFormatter());

            var writer = new LoggingTraceWriter(new LoggerFactory());
            config.Services.Replace(typeof(ITraceWriter), writer);
            config.Services.Add(typeof(IExceptionLogger), writer);

            container.RegisterSingleton<IJsonWebTokenParser>(
                new JsonWebTokenParser(ConfigurationManager.AppSettings["TokenKey"]));
        }
    }
}
