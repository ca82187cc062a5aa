/*
 * Configures the ASP.NET MVC application at start-up by registering areas, then a global
 * error-handling filter, then the URL routes.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace AjaxLoadedGridEditing
{
    public class MvcApplication : HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Added before the default route because routes are matched in order, so .axd handler
            // requests never reach MVC.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // "/" maps to Home/Index with no id, while "/Home/Index/3" supplies id 3.
            routes.MapRoute(
                "Default",                                              // Route name
                "{controller}/{action}/{id}",                           // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }  // Parameter defaults
                );

        }

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
        }
    }
}
