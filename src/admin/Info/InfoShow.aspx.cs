/*
 * Shows the info list of one column and handles actions on its entries: setting IsTop or IsElite,
 * and deleting by ID from the query string or from a posted selection. Each action writes to
 * renveNia_Info, and deletes also regenerate the affected column's HTML through renveNia_Html.
 * After an action the page redirects to the same column and page, so reloading the page does not
 * repeat the action.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
  
namespace renveNia.CMS
{ 
    public class admin_Info_InfoShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlGenericControl pLocation;
        protected HtmlTableCell pTitle;
        protected HtmlTableCell show_content;
        protected Button Button1;
        protected HtmlForm form1;

        /// <summary>
        /// Parses each comma-separated part as an int and joins the results, so " 3, 07,12" becomes
        /// "3,7,12". An empty or non-numeric part throws a FormatException before any SQL runs.
        /// </summary>
        private static string IdList(string ids)
        {
            return string.Join(",", Array.ConvertAll(ids.Split(','), id => Convert.ToInt32(id.Trim()).ToString()));
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright(); 
            int ColumnID = renveNia_Function.RequestIsNumber("ColumnID");
            // The location text and the add link are built only on the first load.
            if(!IsPostBack)
            {
                string ColumnName = (string)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnName] from [renveNia_Column] where [ColumnID]=" + ColumnID + "");
                this.pLocation.InnerHtml = "当前位置：信息管理&nbsp;&gt;&gt;&nbsp;" + ColumnName;
                this.pTitle.InnerHtml = ColumnName + "&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect('InfoAdd.aspx?ColumnID=" + ColumnID + "');return false;\"><strong>+</strong>添加<font color=\"#ff0000\">" + ColumnName + "</font></a>";
            }
            // Page defaults to 1, and a non-numeric value throws.
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());   
            }
            // The list is rendered before any action runs. When an action follows, the redirect
            // throws this output away.
            this.show_content.InnerHtml = renveNia_Info.InfoList(ColumnID, Page); 
            if (Request["IsTop"] != null)
            {
                // The posted IsTop value is parsed as an int and applied to every listed InfoID.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Info] set [IsTop]=" + Convert.ToInt32(Request["IsTop"].ToString()) + " where [InfoID] in (" + IdList(Request["InfoID"].ToString()) + ")");
                // Response.Redirect ends the response, so at most one action block runs per
                // request.
                Response.Redirect("InfoShow.aspx?ColumnID=" + ColumnID + "&page=" + Page + "");
            }
            if (Request["IsElite"] != null)
            {
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Info] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [InfoID] in (" + IdList(Request["InfoID"].ToString()) + ")");
                Response.Redirect("InfoShow.aspx?ColumnID=" + ColumnID + "&page=" + Page + "");
            }
            if (Request["delID"] != null)
            {
                // The ColumnID is read before the delete, while the rows still exist. If none
                // match, the null result converts to 0.
                int _ColumnID = Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [renveNia_Info] where [InfoID] in (" + IdList(Request["delID"].ToString()) + ")"));
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from  [renveNia_Info] where [InfoID] in (" + IdList(Request["delID"].ToString()) + ")");
                // Regenerates the column that the first found entry belonged to, which need not be
                // this page's ColumnID.
                renveNia_Html.HtmlColumn(_ColumnID);
                Response.Redirect("InfoShow.aspx?ColumnID=" + ColumnID + "&page=" + Page + "");
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int ColumnID = renveNia_Function.RequestIsNumber("ColumnID");

            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            // Page_Load has already rendered the list for this postback. The redirect below
            // reloads it without the deleted rows.
            if (Request["InfoID"] != null)
            {
                int _ColumnID = Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [renveNia_Info] where [InfoID] in (" + IdList(Request["InfoID"].ToString()) + ")"));
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from  [renveNia_Info] where [InfoID] in (" + IdList(Request["InfoID"].ToString()) + ")");
                renveNia_Html.HtmlColumn(_ColumnID);
                Response.Redirect("InfoShow.aspx?ColumnID=" + ColumnID + "&page=" + Page + "");
            }
        }
    }
}
