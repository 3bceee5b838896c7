/*
 * Lists the adverts of one board and applies the actions sent back to the same page. Page_Load
 * takes BoardID from the request and, on the first request, sets the location line and a title
 * with an add link. It renders AdvertList for the board on every request. It then checks, in this
 * order, for a lock change, a POSTed delete and a sort change; each one calls renvenia_Adv for the
 * board and redirects back to the list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;

namespace renveNia.CMS
{
    public partial class admin_Advert_AdvertShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            int BoardID = renveNia_Function.RequestIsNumber("BoardID");
            if (!IsPostBack)
            {
                string sTitle = (string)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [BoardName] from [renveNia_AdvBoard] where [BoardID]=" + BoardID, null);
                pLocation.InnerHtml = "当前位置：广告管理&nbsp;&gt;&gt;&nbsp;" + sTitle + "&nbsp;&gt;&gt;&nbsp;广告管理";
                pTitle.InnerHtml = "广告管理(<font color=\"#ff0000\">" + sTitle + "</font>)&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect('AdvertAdd.aspx?BoardID=" + BoardID + "');return false;\"><strong>+</strong>添加广告</a>";
            }
            // The list is built on every request, postbacks included, before any action below; the
            // redirect after an action replaces this output.
            show_content.InnerHtml = renveNia_Advert.AdvertList(BoardID);

            if (Request["IsLocked"] != null)
            {
                // AdvertID may hold a comma list. Each item is trimmed and run through
                // Convert.ToInt32, so " 3, 7" becomes "3,7", and an item that is not a number
                // throws before the query is built.
                string[] aIDs = Request["AdvertID"].ToString().Split(',');
                for (int i = 0; i < aIDs.Length; i++)
                {
                    aIDs[i] = Convert.ToInt32(aIDs[i].Trim()).ToString();
                }
                // IsLocked is also converted to an int and set on every listed advert.
                string sql = "update [renveNia_Advert] set [IsLocked]=" + Convert.ToInt32(Request["IsLocked"].ToString()) + " where [AdvertID] in (" + String.Join(",", aIDs) + ")";
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sql, null);
                renveNia_Advert.renvenia_Adv(BoardID);
                Response.Redirect("AdvertShow.aspx?BoardID=" + BoardID);
            }
            //删除只从本页表单的POST提交
            if (Request.HttpMethod == "POST" && Request["delID"] != null)
            {
                renveNia_Advert.AdvertDel(Convert.ToInt32(Request["delID"].ToString()));
                renveNia_Advert.renvenia_Adv(BoardID);
                Response.Redirect("AdvertShow.aspx?BoardID=" + BoardID);
            }
            if (Request["SortStatus"] != null)
            {
                // AdvertSort gets the advert ID and the SortStatus value, both converted to ints.
                renveNia_Advert.AdvertSort(Convert.ToInt32(Request["AdvertID"].ToString()), Convert.ToInt32(Request["SortStatus"].ToString()));
                renveNia_Advert.renvenia_Adv(BoardID);
                Response.Redirect("AdvertShow.aspx?BoardID=" + BoardID);
            }
        }
    }
}
