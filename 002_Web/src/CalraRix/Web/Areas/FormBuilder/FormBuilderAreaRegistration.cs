/*
 * Registers the routes of the FormBuilder MVC area, and each route looks for controllers only in
 * the Insite.Admin.FormBuilder.Controllers namespace. Routes are tried in the order they are
 * added, so the fixed paths for the index, entity listing and entity editing come before the
 * generic action pattern, which comes before the catch-all controller route.
 */
using System.Web.Mvc;
using Insite.Admin.FormBuilder.Controllers;
using Insite.SystemResources.Areas.Admin;

namespace CalraRix.Web.Areas.FormBuilder
{
    public class FormBuilderAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "FormBuilder"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                null,
                "FormBuilder",
                new { action = "Index", controller = "FormBuilder" },
                new[] { "Insite.Admin.FormBuilder.Controllers" });

            // The name segment has no default, so a URL must include it to match this route.
            context.MapRoute(
                null,
                "FormBuilder/ListEntity/{name}",
                new { action = "ListEntity", controller = "FormBuilder" },
                new[] { "Insite.Admin.FormBuilder.Controllers" });

            // Because id is optional, both "FormBuilder/EditEntity/x/Edit" and
            // "FormBuilder/EditEntity/x/Edit/5" match; the literal "Edit" segment is still
            // required.
            context.MapRoute(
                null,
                "FormBuilder/EditEntity/{name}/Edit/{id}",
                new { action = "EditEntity", controller = "FormBuilder", id = UrlParameter.Optional },
                new[] { "Insite.Admin.FormBuilder.Controllers" });

            // This route matches only when RootRouteConstraint<FormBuilderController> accepts the
            // request; otherwise matching falls through to FormBuilder_default.
            context.MapRoute(
                null,
                "FormBuilder/{action}/{id}",
                new { controller = "FormBuilder", id = UrlParameter.Optional },
                new { ControllerConstraint = new RootRouteConstraint<FormBuilderController>() },
                new[] { "Insite.Admin.FormBuilder.Controllers" });

            context.MapRoute(
                "FormBuilder_default",
                "FormBuilder/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new[] { "Insite.Admin.FormBuilder.Controllers" });
        }
    }
}
