// Stand-in for the commerce platform (a host program that is not here): the site start and the
// application class the site's Startup and Global.asax build on, written from their callers.
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Insite.Common.Dependencies;
using Insite.Core.Interfaces.Data;
using Insite.Core.Providers;
using Insite.WebFramework.Routing;
using Owin;

namespace Insite.Core.Interfaces.Data
{
    public interface IUnitOfWork
    {
    }
}

namespace Insite.WebFramework.Routing
{
    public interface IRouteProvider
    {
    }
}

namespace Insite.SystemResources
{
    public static class BundleConfig
    {
        public static void RegisterBundles()
        {
            Console.WriteLine("Platform: bundles registered");
        }
    }
}

namespace Insite.WebFramework.Mvc
{
    /// <summary>
    /// The host's start: each step is written to the console, so a run shows what ran.
    /// </summary>
    public abstract class SiteStartup
    {
        public string[] AdminAuthenticationPaths { get; private set; }

        public void Run(IAppBuilder app)
        {
            Console.WriteLine("Platform: PreStartup");
            PreStartup();
            AreaRegistration.RegisterAllAreas();
            Console.WriteLine("Platform: RegisterCustomRoutes");
            RegisterCustomRoutes(RouteTable.Routes, new RouteProvider());
            AdminAuthenticationPaths = new[] { "/admin" }.Concat(GetAdditionalAdminAuthenticationPaths()).ToArray();
            Console.WriteLine("Platform: PostStartup");
            PostStartup(new UnitOfWork());
        }

        protected virtual void PreStartup()
        {
        }

        protected virtual void PostStartup(IUnitOfWork unitOfWork)
        {
        }

        protected virtual void RegisterCustomRoutes(RouteCollection routes, IRouteProvider routeProvider)
        {
        }

        public virtual string[] GetAdditionalAdminAuthenticationPaths()
        {
            return new string[0];
        }

        private class RouteProvider : IRouteProvider
        {
        }

        private class UnitOfWork : IUnitOfWork
        {
        }
    }

    /// <summary>
    /// Answers an unhandled error with its details when debug mode is on, else with a plain message.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        public override void Init()
        {
            base.Init();
            Error += (sender, e) => ShowError();
        }

        private void ShowError()
        {
            var exception = Server.GetLastError();
            Server.ClearError();
            Response.Clear();
            Response.StatusCode = (exception as HttpException)?.GetHttpCode() ?? 500;
            Response.ContentType = "text/plain";
            Response.Write(DependencyLocator.Current.GetInstance<IDebugModeProvider>().IsDebugEnabled
                ? exception.ToString()
                : "An error occurred while processing your request.");
        }
    }
}
