/*
 * Lists messages by page into show_content and changes them through the request. IsAudit together
 * with MsgID sets the audit flag on those messages, while delID, or Button1 with the MsgID values,
 * deletes them. After each change, renveNia_Html.HtmlInfo is called with the ID stored under
 * configuration.MsgID in /xml/Config.xml, and then the browser is sent back to the same page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


/// <summary>
/// 后台：留言管理
/// </summary>
namespace renveNia.CMS
{

    public class admin_Info_MsgShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlGenericControl pLocation;
        protected HtmlTableCell pTitle;
        protected HtmlTableCell show_content;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

            renveNia_Version.Copyright(); //指向iHuzu_Admin.Version.dll文件

            int mPageIndex = 1;
            if (Request["Page"] != null) { mPageIndex = Convert.ToInt32(Request["Page"].ToString()); }
            show_content.InnerHtml = renveNia_Info.MsgList(mPageIndex);

            //快捷图表
            if (Request["IsAudit"] != null)
            {
                // An IsAudit request must also carry MsgID, since that value is read
                // unconditionally; the IsAudit value is written as its integer.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Msg] set [IsAudit]=" + Convert.ToInt32(Request["IsAudit"].ToString()) + " where [MsgID] in (" + SafeIDList(Request["MsgID"].ToString()) + ")");
                renveNia_Html.HtmlInfo(Convert.ToInt32(renveNia_Function.XMLRead("/xml/Config.xml", "configuration.MsgID")));
                // Response.Redirect ends the response, so a request carrying both IsAudit and
                // delID only gets the audit update.
                Response.Redirect("MsgShow.aspx?page=" + mPageIndex);
            }
            if (Request["delID"] != null)
            {
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from  [renveNia_Msg] where [MsgID] in (" + SafeIDList(Request["delID"].ToString()) + ")");
                renveNia_Html.HtmlInfo(Convert.ToInt32(renveNia_Function.XMLRead("/xml/Config.xml", "configuration.MsgID")));
                Response.Redirect("MsgShow.aspx?page=" + mPageIndex);
            }

        }

        //批量删除
        protected void Button1_Click(object sender, EventArgs e)
        {
            int mPageIndex = 1;
            if (Request["Page"] != null) { mPageIndex = Convert.ToInt32(Request["Page"].ToString()); }
            if (Request["MsgID"] != null)
            {
                // Several form values under the MsgID name come through Request as one
                // comma-joined string, which SafeIDList then filters.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "delete from  [renveNia_Msg] where [MsgID] in (" + SafeIDList(Request["MsgID"].ToString()) + ")");
                renveNia_Html.HtmlInfo(Convert.ToInt32(renveNia_Function.XMLRead("/xml/Config.xml", "configuration.MsgID")));
                Response.Redirect("MsgShow.aspx?page=" + mPageIndex);
            }
        }

        //只保留数字编号
        private static string SafeIDList(string mIDs)
        {
            // This is the same filter as in LabelShow: "12,abc, 4" yields "12,4", and an empty
            // result becomes "0".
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
