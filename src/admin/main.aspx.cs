/*
 * Serves the admin frame page. On the first request it passes the ID request value to SecurityMain
 * and writes the output of SysMain. Without an ID, it writes an alert that sends the browser to
 * Default.aspx and ends the response.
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
    public partial class admin_main : System.Web.UI.Page
    {
        /// <summary>
        /// 框架首页
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request["ID"] != null)
                {
                    // The ID is the value Default.aspx adds to the redirect after a successful
                    // login.
                    renveNia_System.SecurityMain(Request["ID"].ToString());
                }
                else
                {
                    Response.Write("<script type=\"text/javascript\">alert(\"ET000000：\\n对不起，安全验证码信息获取失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    // Response.End stops the request here, so SysMain is never written without an
                    // ID.
                    Response.End();
                }
                //框架首页
                Response.Write(renveNia_Version.SysMain());
            }
            renveNia_Version.Copyright();
        }
    }
}
