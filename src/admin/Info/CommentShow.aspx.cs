/*
 * Shows one page of the comment list and deletes comments, either one at a time through the delID
 * query value or the posted CommentID selection through the button. The page number comes from the
 * Page value and defaults to 1. Every deletion redirects back to that page.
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
    public class admin_Info_CommentShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlTableCell show_content;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();

            int PageNumber = 1;
            if (Request["Page"] != null)
            {
                PageNumber = Convert.ToInt32(Request["Page"].ToString());
            }

            // The list is rendered before any deletion in this request, so the redirect after a
            // delete is what shows the updated list.
            show_content.InnerHtml = renveNia_Info.CommentList(PageNumber);

            //单个删除
            if (Request["delID"] != null)
            {
                renveNia_Info.CommentDel(Request["delID"].ToString());
                Response.Redirect("CommentShow.aspx?page=" + PageNumber);
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int PageNumber = 1;
            if (Request["Page"] != null)
            {
                PageNumber = Convert.ToInt32(Request["Page"].ToString());
            }

            // When several inputs named CommentID are posted, ASP.NET joins their values with
            // commas, for example "3,7", and that whole string goes to CommentDel.
            if (Request["CommentID"] != null)
            {
                renveNia_Info.CommentDel(Request["CommentID"].ToString());
                Response.Redirect("CommentShow.aspx?page=" + PageNumber);
            }
        }
    }
}
