using System.Web;

namespace ASP
{
    /// <summary>
    /// The application class of the site. Pages reach it through Context.ApplicationInstance.
    /// </summary>
    public class GlobalParam : HttpApplication
    {
    }
}
