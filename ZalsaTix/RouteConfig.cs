/*
 * Maps attribute routes first, then a conventional controller/action/id route whose defaults send
 * a bare URL to the login page; .axd handler requests skip MVC routing.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace ZalsaTix
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes) {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapMvcAttributeRoutes();

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Login", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
