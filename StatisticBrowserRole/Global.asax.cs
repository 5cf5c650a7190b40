/*
 * Registers the routes at start-up. Requests for .axd handlers are left to ASP.NET, every other
 * path maps to controller/action/id, and a bare address goes to Account/LogOn.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace StatisticBrowserRole
{
    public class MvcApplication : HttpApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Account", action = "LogOn", id = UrlParameter.Optional });
        }

        protected void Application_Start()
        {
            RegisterRoutes(RouteTable.Routes);
        }
    }
}
