/*
 * Keeps the admin's online record fresh. Each request that carries the Admin cookie sets
 * UpdateTime to now on the renveNia_Online row matching the cookie's loginEmail and
 * loginSessionID. SecurityOnlines compares this same UpdateTime with the current time, so these
 * calls keep it from writing its stale code.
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
    /// 自动刷新用户状态
    /// </summary>
    public partial class admin_SecurityUpdate : System.Web.UI.Page
    {
        /// <summary>
        /// 自动刷新登录状态
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            // A missing id only writes an alert script; the update below still runs.
            if (Request["id"] == null)
            {
                Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>");
            }
            if (Request.Cookies["Admin"] != null)
            {
                // If no row matches the email and session ID, the update changes nothing and no
                // error is raised.
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Online] set [UpdateTime]=@UpdateTime  where  [Email]=@Email and  [OSessionID]=@OSessionID", new SqlParameter[] { new SqlParameter("@UpdateTime", DateTime.Now), new SqlParameter("@Email", HttpContext.Current.Request.Cookies["Admin"]["loginEmail"].ToString()), new SqlParameter("@OSessionID", HttpContext.Current.Request.Cookies["Admin"]["loginSessionID"].ToString()) });
            }
        }
    }
}
