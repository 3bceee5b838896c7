/*
 * Admin login page. Page_Load puts the email saved in the remEmail cookie into the box on first
 * load. Button1_Click looks up the admin row by email and checks the failure count. It then
 * compares the stored Password with the result of MD5 on the typed password. A wrong password adds
 * to the failure count; a match calls LoginSuccess and redirects to main.aspx with the ID from
 * LoginSecurityID.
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
    /// <summary>
    /// 登录页面
    /// </summary>
    public partial class admin_Default : System.Web.UI.Page
    {
        /// <summary>
        /// 记住用户名
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Request.Cookies["remEmail"] != null)
            {
                Email.Text = Request.Cookies["remEmail"].Value.ToString();
            }
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            string Email1 = renveNia_Function.InputText(Email.Text.ToString());
            string Password1 = renveNia_Function.MD5(Password.Text.ToString());
            // The failure count is read before the password check, so the limit applies even when
            // the password is right: with FailNum 6 the login is refused.
            int FailNum = renveNia_System.LoginFailNum(Email1);
            //读取信息
            SqlDataReader rd = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Admin] where [Email]=@Email", new SqlParameter[] { new SqlParameter("@Email", Email1) });
            // An unknown account is reported first, before the failure limit or the password are
            // looked at.
            if (!rd.Read())
            {
                Label1.Text = "帐号不存在";
            }
            else if (FailNum > 5)
            {
                Label1.Text = "尝试次数太多，请稍后";
            }
            else if (String.Compare(rd["Password"].ToString(), Password1) != 0)
            {
                Label2.Text = "密码不正确";
                // Only a wrong password for an existing account is counted; an unknown email is
                // not.
                renveNia_System.LoginFailAdd(Email1, FailNum);//登录失败记录
            }
            else
            {
                rd.Close();//跳转会结束请求，先关闭
                renveNia_System.LoginSuccess(Email1, CheckBox1.Checked);//登录成功，写入COOKIE
                Response.Redirect("main.aspx?ID=" + renveNia_System.LoginSecurityID());
            }
            rd.Close();
            rd.Dispose();
        }
    }
}
