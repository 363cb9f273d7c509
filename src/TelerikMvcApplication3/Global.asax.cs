/*
 * Registers areas and then one default route at application start, so a bare URL reaches
 * HomeController's Index.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace TelerikMvcApplication3
{
    public partial class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        protected void Application_Start()
        {
            // Areas register first, so their routes precede the default route in the table.
            AreaRegistration.RegisterAllAreas();

            RegisterRoutes(RouteTable.Routes);
        }
    }
}
