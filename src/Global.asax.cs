using System;
using System.Web;

namespace ASP
{
    /// <summary>
    /// The application class of the site. Pages reach it through Context.ApplicationInstance.
    /// </summary>
    public class GlobalParam : HttpApplication
    {
        /// <summary>
        /// A session opened with LangID in its first request's query string (PointReport.aspx?LangID=2)
        /// keeps that language. Without one, Session["LangID"] stays empty and the page's default of 1
        /// stands.
        /// </summary>
        protected void Session_Start(object sender, EventArgs e)
        {
            Session["LangID"] = Request.QueryString["LangID"];
        }
    }
}
