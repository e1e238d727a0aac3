/*
 * Startup is the OWIN entry point and hands the app builder to CustomSiteStartup, which runs the
 * SiteStartup sequence. Its hooks add no pre-startup work and no custom routes, register the
 * system-resource bundles after startup, and add no extra admin authentication paths.
 */
using System.Web.Routing;
using Insite.Core.Interfaces.Data;
using Insite.WebFramework.Mvc;
using Owin;

namespace CalraRix.Web
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            new CustomSiteStartup().Run(app);
        }
    }

    public class CustomSiteStartup : SiteStartup
    {
        protected override void PreStartup()
        {
        }

        protected override void PostStartup(IUnitOfWork unitOfWork)
        {
            Insite.SystemResources.BundleConfig.RegisterBundles();
        }

        protected override void RegisterCustomRoutes(RouteCollection routes, Insite.WebFramework.Routing.IRouteProvider routeProvider)
        {
        }

        public override string[] GetAdditionalAdminAuthenticationPaths()
        {
            return new string[0];
        }
    }

    public class MvcApplication : Insite.WebFramework.Mvc.MvcApplication
    {
    }
}
