/*
 * Shows the info index in show_content and, when asked, calls renveNia_Html.HtmlAll with this
 * page's name.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls; 
using System.Data.SqlClient;
  
namespace renveNia.CMS
{ 
    public class admin_Info_InfoIndex : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlTableCell show_content;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright(); 
            this.show_content.InnerHtml = renveNia_Info.InfoIndex();
            // Any value of create triggers the call; the index was already rendered above and no
            // redirect follows.
            if (Request["create"] != null)
            {
                renveNia_Html.HtmlAll("InfoIndex.aspx");
            }
        }
    }
}
