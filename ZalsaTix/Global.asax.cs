/*
 * Registers areas and then the routes from RouteConfig once, when the application starts.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace ZalsaTix
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
