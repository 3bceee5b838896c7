/*
 * Tells a caller whether the sUrl it sends is the framed main page. The expected text is
 * main.aspx?ID= followed by the SecurityID cookie value. The page writes 30001 when that text is
 * not found past the first character, and 30002 when the cookie is missing or anything throws. On
 * success it writes nothing.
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
    /// URL能否打开
    /// </summary>
    public partial class admin_SecurityURL : System.Web.UI.Page
    {
        /// <summary>
        /// URL能否打开
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            // A missing id only writes an alert script; the check below still runs.
            if (Request["id"] == null)
            {
                Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>");
            }
            try
            {
                //源来自URL
                string sUrl = Request["sUrl"].ToString();
                //成功返回，只允许框架页打开
                if (Request.Cookies["SecurityID"] != null)
                {
                    string smUrl = "main.aspx?ID=" + Request.Cookies["SecurityID"].Value.ToString();
                    // A result below 1 covers both not found (-1) and found only at the very start
                    // (0). So "/admin/main.aspx?ID=abc" passes, while "main.aspx?ID=abc" alone
                    // fails.
                    if (sUrl.LastIndexOf(smUrl) < 1)
                    {
                        Response.Write("30001");
                    }
                }
                else
                {
                    Response.Write("30002");
                }
            }
            catch
            {
                // A missing sUrl makes ToString throw on null, which lands here with the same code
                // as a missing cookie.
                Response.Write("30002");
            }
        }
    }
}
