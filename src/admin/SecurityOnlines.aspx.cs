/*
 * Answers a check on whether the admin session is still live, writing short numeric codes as the
 * response body. A missing Admin cookie writes 20001 and a cookie loginSessionID that differs from
 * the current SessionID writes 20002. No renveNia_Online row for the cookie's email and session ID
 * writes 20003. A row whose UpdateTime is too far from now writes 20004. The first three end the
 * response, while 20004 lets the page finish.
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
    /// Session会话是否登录
    /// </summary>
    public partial class admin_SecurityOnlines : System.Web.UI.Page
    {
        /// <summary>
        /// Session会话是否登录
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            // A missing id only writes an alert script; the checks below still run.
            if (Request["id"] == null)
            {
                Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>");
            }
            //安全验证
            if (Request.Cookies["Admin"] == null)
            {
                Response.Write("20001");
                Response.End();
                return;
            }
            else
            {
                // Response.End stops the request here, so the database check below runs only when
                // the session IDs match.
                if (String.Compare(Session.SessionID.ToString(), Request.Cookies["Admin"]["loginSessionID"].ToString()) != 0)
                {
                    Response.Write("20002");
                    Response.End();
                }
                SqlDataReader rd = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [renveNia_Online] where [Email]=@Email and [OSessionID]=@OSessionID", new SqlParameter[] { new SqlParameter("@Email", HttpContext.Current.Request.Cookies["Admin"]["loginEmail"].ToString()), new SqlParameter("@OSessionID", HttpContext.Current.Request.Cookies["Admin"]["loginSessionID"].ToString()) });
                if (rd.Read())
                {
                    // The absolute value of TimeDiffer for now and UpdateTime is compared with
                    // 3155; only a larger value writes 20004.
                    int timediff = Math.Abs(renveNia_Function.TimeDiffer(DateTime.Now, (DateTime)rd["UpdateTime"]));
                    if (timediff > 3155)
                    {
                        Response.Write("20004");
                    }
                }
                else
                {
                    Response.Write("20003");
                    // The reader is closed before Response.End because the close below does not
                    // run once the response has ended.
                    rd.Close();
                    Response.End();
                }
                rd.Close();
                rd.Dispose();
            }
        }
    }
}
