/*
 * Admin page that adds one advert to the board named by the BoardID query value. On first load it
 * looks up the board's name for the breadcrumb, title and label. The click checks and saves an
 * optional picture, works out the next order number, inserts the row and then rebuilds the board's
 * script through renveNia_Advert.renvenia_Adv before sending the browser to the board's advert
 * list. A refused or failed step answers with an alert script or an error code and goes no
 * further.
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
    /// <summary>
    /// 添加广告
    /// </summary>
    public partial class admin_Advert_AdvertAdd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            if (!IsPostBack)
            {
                // A missing or non-numeric BoardID becomes 0.
                int iBoardID = renveNia_Function.RequestIsNumber("BoardID");
                string sTitle = (string)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [BoardName] from [renveNia_AdvBoard] where [BoardID]=" + iBoardID, null);
                pLocation.InnerHtml = "当前位置：广告管理&nbsp;&gt;&gt;&nbsp;" + sTitle + "&nbsp;&gt;&gt;&nbsp;添加广告";
                pTitle.InnerHtml = "添加广告(<font color=\"#ff0000\">" + sTitle + "</font>)&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect('AdvertShow.aspx?BoardID=" + iBoardID + "');return false;\">返回上一级▲</a>";
                sBoardName.Text = sTitle;
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Read again on the click, because Page_Load kept it only in local variables.
            int iBoardID = renveNia_Function.RequestIsNumber("BoardID");
            // Single quotes in the name and the link become &#39; before storage, which OutputText
            // reverses.
            string sName = renveNia_Function.InputText(AdvertName.Text.ToString());
            // Stays empty when nothing is uploaded, so the row stores an empty picture path.
            string sPath = "";
            string sLink = renveNia_Function.InputText(NavigateUrl.Text.ToString());
            int iOrderID = 1;
            if (FileUpload1.HasFile)
            {
                // The extension is checked before anything is saved or inserted, so a refused file
                // leaves neither a row nor a file.
                if (!renveNia_Function.FileTypeAllow(FileUpload1.FileName, renveNia_Function.PicTypes))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，广告图片只能是" + renveNia_Function.PicTypes.Replace("|", " ") + "格式！\\n');history.back();</script>");
                    return;
                }
                try
                {
                    // GetDateName keeps only the extension of the client's name, so uploads never
                    // share a name and the client's name never reaches the disk path.
                    sPath = "/UploadFile/AdvFile/" + renveNia_Function.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(sPath));
                    FileUpload1.Dispose();
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，广告图片保存失败！\\n');history.back();</script>");
                    return;
                }
            }
            try
            {
                //排在本广告位最后
                iOrderID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select top 1 [OrderID] from [renveNia_Advert] where [BoardID]=" + iBoardID + " order by [OrderID] DESC", null) + 1;
            }
            catch//本广告位还没有广告，OrderID为1
            {
            }
            try
            {
                // BoardID and OrderID are ints placed in the text, and the entered fields go in as
                // parameters. IsLocked 0 lets the advert appear in the board's script at once.
                string sql = "insert into [renveNia_Advert]([BoardID],[OrderID],[IsLocked],[AdvertName],[AdvertPic],[NavigateUrl]) values(" + iBoardID + "," + iOrderID + ",0,@AdvertName,@AdvertPic,@NavigateUrl)";
                SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@AdvertName", sName), new SqlParameter("@AdvertPic", sPath), new SqlParameter("@NavigateUrl", sLink) };
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, sql, parms);
            }
            catch (Exception err)
            {
                // Response.End skips both the script rebuild and the success alert below.
                Response.Write("Adv_D01" + "<br/>" + err.Message);
                Response.End();
            }
            // Must follow the insert so that the rebuilt script includes the new advert.
            renveNia_Advert.renvenia_Adv(iBoardID);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，广告添加成功！\\n');window.location.href='AdvertShow.aspx?BoardID=" + iBoardID + "';</script>");
        }
    }
}
