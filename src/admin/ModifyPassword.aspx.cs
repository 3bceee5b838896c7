/*
 * Changes the signed-in admin's password, and does nothing without the Admin cookie. Button1_Click
 * reads the row whose Email equals the cookie's loginEmail, then compares the stored Password with
 * MD5 of the old password box. Only on a match does it write MD5 of the new password and send a
 * script that alerts and goes to sysHome.aspx.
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
    /// 修改帐号密码
    /// </summary>
    public partial class admin_ModifyPassword : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
        }
        /// <summary>
        /// 修改帐号密码
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Both boxes are run through the same MD5 call the login page uses, so the stored
            // value keeps one form for both pages.
            string sOldPwd = renveNia_Function.MD5(oldPassword.Text.ToString());
            string sNewPwd = renveNia_Function.MD5(Password1.Text.ToString());
            if (Request.Cookies["Admin"] != null)
            {
                //读取信息
                SqlDataReader rd = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [renveNia_Admin] WHERE [Email]=@Email", new SqlParameter[] { new SqlParameter("@Email", HttpContext.Current.Request.Cookies["Admin"]["loginEmail"].ToString()) });
                // A cookie email with no matching row only shows a message; nothing is written.
                if (!rd.Read())
                {
                    Label1.Text = "读取信息失败";
                }
                else
                {
                    if (String.Compare(rd["Password"].ToString(), sOldPwd) != 0)
                    {
                        Label1.Text = "您的旧密码不正确!";
                    }
                    else
                    {
                        // The update is keyed by the cookie's email, the same value used for the
                        // lookup, and runs while the reader is still open.
                        renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "UPDATE [renveNia_Admin] set [Password]=@Password where [Email]=@Email", new SqlParameter[] { new SqlParameter("@Password", sNewPwd), new SqlParameter("@Email", HttpContext.Current.Request.Cookies["Admin"]["loginEmail"].ToString()) });
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改密码\"操作成功！\\n');window.location.href='sysHome.aspx';</script>");
                    }
                }
                rd.Close();
                rd.Dispose();
            }
        }
    }
}
