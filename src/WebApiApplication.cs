/*
 * Base for a Web API host that builds a SimpleInjector container at start-up and leaves hooks to
 * subclasses. Init runs in a fixed order: validator provider removal, container configuration,
 * controller registration, component registration, resolver installation and an optional bootstrap
 * delegate. Verification, a global model validation filter and the two post-registration hooks
 * follow.
 */
namespace Act.Web.Http
{
    using System;
    using System.Web.Http;
    using System.Web.Http.Dependencies;
    using System.Web.Http.Filters;
    using System.Web.Http.Validation;
    using System.Web.Http.Validation.Providers;
    using Act.Web.Http.Filters;
    using SimpleInjector;
    using SimpleInjector.Integration.WebApi;

    public abstract class WebApiApplication : System.Web.HttpApplication
    {
        public abstract void InitHelp();

        public virtual void Application_Start()
        {
            this.Init(GlobalConfiguration.Configuration);
            this.InitHelp();
        }

        public void Init(HttpConfiguration application, Action<Container> bootstrap = null)
        {
            application.Services.RemoveAll(
                typeof(ModelValidatorProvider),
                v => v is InvalidModelValidatorProvider);
            var container = new Container();
            // Scoped registrations live for one Web API request.
            container.Options.DefaultScopedLifestyle = new WebApiRequestLifestyle();

            this.ConfigureContainer(container);
            container.RegisterWebApiControllers(application);
            this.RegisterControllers(container, application);
            this.RegisterComponents(container, application);
            application.DependencyResolver = new SimpleInjectorWebApiDependencyResolver(container);
            bootstrap?.Invoke(container); // invoke injected bootstrap

            // Verify comes after every registration because SimpleInjector locks the container
            // once it verifies or resolves; anything the hooks or bootstrap register must come
            // before it.
            container.Verify();

            var dependencyResolver = application.DependencyResolver as SimpleInjectorWebApiDependencyResolver;
            application.Filters.Add(new ModelValidationFilterAttribute());

            // Both post hooks run after verification, the first with the resolver only and the
            // second also with the container, so they may resolve services but not register them.
            this.PostRegisterComponents(application, dependencyResolver);
            this.PostRegisterComponents(application, dependencyResolver, container);
        }

        public virtual void RegisterControllers(Container container, HttpConfiguration config)
        {
        }

        public virtual void ConfigureContainer(Container container)
        {
        }

        public virtual void RegisterComponents(Container container, HttpConfiguration config)
        {
        }

        public virtual void PostRegisterComponents(
            HttpConfiguration configuration,
            IDependencyScope dependencyResolver)
        {
        }

        public virtual void PostRegisterComponents(
            HttpConfiguration configuration,
            IDependencyScope dependencyResolver,
            Container container)
        {
        }
    }
}
