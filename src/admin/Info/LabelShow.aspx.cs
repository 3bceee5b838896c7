/*
 * Lists labels by page into show_content and deletes labels given as comma-separated IDs, taken
 * either from the delID query value or from the LabelID form values on Button1, then redirects
 * back to the same page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// 后台：标签管理
/// </summary>
namespace renveNia.CMS
{

    public class admin_Info_LabelShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlTableCell show_content;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

            renveNia_Version.Copyright(); //指向iHuzu_Admin.Version.dll文件

            int mPageIndex = 1;
            if (Request["Page"] != null) { mPageIndex = Convert.ToInt32(Request["Page"].ToString()); }
            // The list is built before the delete check, so it is the redirect that follows which
            // shows the list without the deleted labels.
            show_content.InnerHtml = renveNia_Info.LabelList(mPageIndex);

            //快捷图表删除
            if (Request["delID"] != null)
            {
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from [renveNia_Label] where [LabelID] in (" + SafeIDList(Request["delID"].ToString()) + ")");
                // Request lookups ignore case, so the lowercase page in this URL is read back as
                // Page.
                Response.Redirect("LabelShow.aspx?page=" + mPageIndex);
            }

        }

        //批量删除
        protected void Button1_Click(object sender, EventArgs e)
        {
            int mPageIndex = 1;
            if (Request["Page"] != null) { mPageIndex = Convert.ToInt32(Request["Page"].ToString()); }
            if (Request["LabelID"] != null)
            {
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from [renveNia_Label] where [LabelID] in (" + SafeIDList(Request["LabelID"].ToString()) + ")");
                Response.Redirect("LabelShow.aspx?page=" + mPageIndex);
            }

        }

        //只保留数字编号
        private static string SafeIDList(string mIDs)
        {
            // Splits on commas, keeps the items that parse as int after trimming and rejoins them,
            // so "3, x,7" becomes "3,7"; with nothing left it returns "0", so the IN list is never
            // empty.
            ArrayList mList = new ArrayList();
            foreach (string mItem in mIDs.Split(','))
            {
                int mID;
                if (int.TryParse(mItem.Trim(), out mID)) { mList.Add(mID.ToString()); }
            }
            if (mList.Count == 0) { return "0"; }
            return string.Join(",", (string[])mList.ToArray(typeof(string)));
        }

    }
}
