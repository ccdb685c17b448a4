/*
 * Runs once at startup and passes the global Web API configuration to WebApiConfig.Register.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;

namespace ODContainment
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
