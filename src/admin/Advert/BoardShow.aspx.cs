/*
 * Lists advert boards page by page and deletes boards. Page_Load takes the page number from the
 * Page request value, using 1 when it is absent, and renders BoardList for it. On a POST that
 * carries delID, it calls BoardDel and redirects back to the same page. Button1_Click does the
 * same delete from a BoardID value.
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
    /// <summary>
    /// 广告位管理
    /// </summary>
    public partial class admin_Advert_BoardShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            int nowPage = 1;
            if (Request["Page"] != null)
            {
                // Page must convert to an int; a value that is not a number throws.
                nowPage = Convert.ToInt32(Request["Page"].ToString());
            }
            this.show_content.InnerHtml = renveNia_Advert.BoardList(nowPage);

            //删除只从本页表单的POST提交
            if (Request.HttpMethod == "POST" && Request["delID"] != null)
            {
                // The delete ID is passed to BoardDel as the raw request string.
                renveNia_Advert.BoardDel(Request["delID"].ToString());
                // The redirect writes the key as page; the Page lookup above still finds it
                // because request keys ignore case.
                Response.Redirect("BoardShow.aspx?page=" + nowPage);
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int nowPage = 1;
            if (Request["Page"] != null)
            {
                nowPage = Convert.ToInt32(Request["Page"].ToString());
            }
            if (Request["BoardID"] != null)
            {
                renveNia_Advert.BoardDel(Request["BoardID"].ToString());
                Response.Redirect("BoardShow.aspx?page=" + nowPage);
            }
        }
    }
}
