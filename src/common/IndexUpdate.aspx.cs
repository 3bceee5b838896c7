/*
 * Regenerates the home page at most about once an hour: it counts the time since the IndexTime
 * stored in Config.xml (TimeDiffer's result is divided by 60), and only above 60 rebuilds the page
 * and stores the current time.
 */
namespace renveNia.CMS
{
    using System;
    using System.Web.SessionState;
    using System.Web.UI;

    public class common_IndexUpdate : Page, IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int minutes = renveNia_Function.TimeDiffer(DateTime.Now, Convert.ToDateTime(renveNia_Function.XMLRead("/xml/Config.xml", "configuration.IndexTime").ToString())) / 60;
            if (minutes > 60)
            {
                renveNia_Html.HtmlIndex();
                renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.IndexTime", DateTime.Now.ToString());
            }
        }
    }
}
