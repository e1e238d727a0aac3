// Stand-in for the commerce platform (a host program that is not here): the FormBuilder admin
// controller and the route constraint that the site's FormBuilder area maps.
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Insite.Admin.FormBuilder.Controllers
{
    /// <summary>Each action answers plain text that names it and the values it got.</summary>
    public class FormBuilderController : Controller
    {
        public ActionResult Index(string id)
        {
            return Content("FormBuilder.Index id=" + id, "text/plain");
        }

        public ActionResult ListEntity(string name)
        {
            return Content("FormBuilder.ListEntity name=" + name, "text/plain");
        }

        public ActionResult EditEntity(string name, string id)
        {
            return Content("FormBuilder.EditEntity name=" + name + " id=" + id, "text/plain");
        }
    }
}

namespace Insite.SystemResources.Areas.Admin
{
    /// <summary>Matches only when {action} names a public action method of T.</summary>
    public class RootRouteConstraint<T> : IRouteConstraint where T : Controller
    {
        public bool Match(HttpContextBase httpContext, Route route, string parameterName, RouteValueDictionary values, RouteDirection routeDirection)
        {
            var action = Convert.ToString(values["action"]);
            return typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Any(m => m.Name.Equals(action, StringComparison.OrdinalIgnoreCase) && typeof(ActionResult).IsAssignableFrom(m.ReturnType));
        }
    }
}
