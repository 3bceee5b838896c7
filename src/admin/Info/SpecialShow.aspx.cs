/*
 * Lists specials page by page and deletes or locks them. The page number comes from Page,
 * defaulting to 1, and each action redirects back to it. Deletes from delID or a posted SpecialID
 * go to renveNia_Info.SpecialDel; locking runs an update built here.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
  
namespace renveNia.CMS
{ 
    public class admin_Info_SpecialShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlTableCell show_content;
        protected Button Button1;
        protected HtmlForm form1;

        /// <summary>
        /// Re-parses each comma-separated piece as an integer and rejoins them, so " 3, 7" becomes
        /// "3,7"; an empty or non-numeric piece throws FormatException.
        /// </summary>
        private static string IdList(string ids)
        {
            return string.Join(",", Array.ConvertAll(ids.Split(','), id => Convert.ToInt32(id.Trim()).ToString()));
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            this.show_content.InnerHtml = renveNia_Info.SpecialList(Page);
            if (Request["delID"] != null)
            {
                renveNia_Info.SpecialDel(Request["delID"].ToString());
                Response.Redirect("SpecialShow.aspx?page=" + Page + "");
            }
            // Sets IsLocked to the given integer for every SpecialID listed; runs only when delID
            // is absent, since that branch redirects first.
            if (Request["IsLocked"] != null)
            {
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Special] set [IsLocked]=" + Convert.ToInt32(Request["IsLocked"].ToString()) + " where [SpecialID] in (" + IdList(Request["SpecialID"].ToString()) + ")");
                Response.Redirect("SpecialShow.aspx?page=" + Page + "");
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            // Repeated posted SpecialID values arrive comma-joined, so all of them go to
            // SpecialDel in one call.
            if (Request["SpecialID"] != null)
            {
                renveNia_Info.SpecialDel(Request["SpecialID"].ToString());
                Response.Redirect("SpecialShow.aspx?page=" + Page + "");
            }
        }
    }
}
