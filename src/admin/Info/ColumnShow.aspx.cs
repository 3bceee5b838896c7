/*
 * Renders the column list, then performs at most one query-string action, reordering or deleting,
 * and redirects to the bare page so a reload shows the change without repeating it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
  
namespace renveNia.CMS
{ 
    public class admin_Info_ColumnShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlTableCell show_content;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();  
            this.show_content.InnerHtml = renveNia_Info.ColumnList(); 
            // SortStatus requires ColumnID beside it; Response.Redirect ends the response, so the
            // delID branch never runs in the same request.
            if (Request["SortStatus"] != null)
            {
                renveNia_Info.ColumnSort(Convert.ToInt32(Request["ColumnID"].ToString()), Convert.ToInt32(Request["SortStatus"].ToString())); 
                Response.Redirect("ColumnShow.aspx");
            }
            if (Request["delID"] != null)
            {
                renveNia_Info.ColumnDel(Convert.ToInt32(Request["delID"].ToString()));
                Response.Redirect("ColumnShow.aspx");
            }
        }
    }
}
