/*
 * Logs the admin out by expiring the Admin and SecurityID cookies and sending the browser to
 * Default.aspx.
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
    /// 退出登录
    /// </summary>
    public partial class admin_sysQuit : System.Web.UI.Page
    {
        /// <summary>
        /// 退出登录
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // AddDays(0) sets the expiry to now, so the browser drops the cookie; a cookie that
            // did not come with this request is left alone.
            if (Request.Cookies["Admin"] != null)
            { Response.Cookies["Admin"].Expires = DateTime.Now.AddDays(0); }
            if (Request.Cookies["SecurityID"] != null)
            { Response.Cookies["SecurityID"].Expires = DateTime.Now.AddDays(0); }
            // The redirect response carries the expired cookies, so they are cleared before the
            // login page loads.
            Response.Redirect("Default.aspx");
        }
    }
}
