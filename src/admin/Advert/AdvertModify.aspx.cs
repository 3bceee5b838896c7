/*
 * Edits one advert row. On the first request, Page_Load reads the advert named by the AdvertID
 * request value. It looks up the BoardName of that advert's board for the location line and title,
 * then fills the form, keeping the current picture path in OldAdvertPic. On submit, Button1_Click
 * reads AdvertID again and finds the advert's BoardID, then saves an optional new picture. It then
 * updates the name, picture and link with parameters, calls renvenia_Adv for the board and writes
 * a script that alerts and goes back to AdvertShow.aspx for that board.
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
    public partial class admin_Advert_AdvertModify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            // Only the first request fills the form; on a postback the boxes keep what the user
            // typed, which is what Button1_Click reads.
            if (!IsPostBack)
            {
                int iAdvertID = renveNia_Function.RequestIsNumber("AdvertID");
                //读取信息
                SqlDataReader rd = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Advert] where [AdvertID]=" + iAdvertID, null);
                // If no row matches, the form and the location line stay empty, and the reader is
                // still closed below.
                if (rd.Read())
                {
                    // The board name comes from a second query, run while this reader is still
                    // open.
                    string sTitle = (string)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [BoardName] from [renveNia_AdvBoard] where [BoardID]=" + Convert.ToInt32(rd["BoardID"].ToString()), null);
                    pLocation.InnerHtml = "当前位置：广告管理&nbsp;&gt;&gt;&nbsp;" + sTitle + "&nbsp;&gt;&gt;&nbsp;修改广告";
                    pTitle.InnerHtml = "修改广告(<font color=\"#ff0000\">" + sTitle + "</font>)&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect('AdvertShow.aspx?BoardID=" + rd["BoardID"].ToString() + "');return false;\">返回上一级▲</a>";

                    sBoardName.Text = sTitle;
                    AdvertName.Text = renveNia_Function.OutputText(rd["AdvertName"].ToString());
                    // The stored path is kept in OldAdvertPic so the submit handler can write it
                    // back unchanged or delete that file after a new upload.
                    OldAdvertPic.Text = rd["AdvertPic"].ToString();
                    NavigateUrl.Text = renveNia_Function.OutputText(rd["NavigateUrl"].ToString());
                }
                rd.Close();
                rd.Dispose();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int iAdvertID = renveNia_Function.RequestIsNumber("AdvertID");
            // BoardID is taken from the stored advert, not from the request, and is then used for
            // the renvenia_Adv call and the redirect.
            int iBoardID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [BoardID] from [renveNia_Advert] where [AdvertID]=" + iAdvertID, null);

            string sName = renveNia_Function.InputText(AdvertName.Text.ToString());
            string sPath = "";
            string sLink = renveNia_Function.InputText(NavigateUrl.Text.ToString());
            string sOldPath = OldAdvertPic.Text.ToString();
            if (FileUpload1.HasFile)
            {
                // A file whose type is not in PicTypes stops the whole update. The alert shows
                // PicTypes with each '|' as a space, so "jpg|gif" reads "jpg gif", then the
                // browser goes back.
                if (!renveNia_Function.FileTypeAllow(FileUpload1.FileName, renveNia_Function.PicTypes))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，广告图片只能是" + renveNia_Function.PicTypes.Replace("|", " ") + "格式！\\n');history.back();</script>");
                    return;
                }
                try
                {
                    // The file is saved under /UploadFile/AdvFile/ with the name GetDateName
                    // gives. The old file is deleted only after SaveAs returns, so a failed save
                    // leaves it in place.
                    sPath = "/UploadFile/AdvFile/" + renveNia_Function.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(sPath));
                    FileUpload1.Dispose();
                    renveNia_Function.FileDelete(sOldPath);//删除原文件
                }
                catch
                {
                    // Any exception while saving or deleting ends the handler before the database
                    // row is touched.
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，广告图片保存失败！\\n');history.back();</script>");
                    return;
                }
            }
            else
            {
                // Without an upload, the old path is written back as it is.
                sPath = sOldPath;
            }

            string sql = "update [renveNia_Advert] set [AdvertName]=@AdvertName,[AdvertPic]=@AdvertPic,[NavigateUrl]=@NavigateUrl where [AdvertID]=" + iAdvertID;
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@AdvertName", sName), new SqlParameter("@AdvertPic", sPath), new SqlParameter("@NavigateUrl", sLink) };
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sql, parms);
            // renvenia_Adv is called with the advert's board only after the row has been updated.
            renveNia_Advert.renvenia_Adv(iBoardID);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，广告修改成功！\\n');window.location.href='AdvertShow.aspx?BoardID=" + iBoardID + "';</script>");
        }
    }
}
