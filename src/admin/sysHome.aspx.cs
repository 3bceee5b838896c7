using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace renveNia.CMS
{
    public partial class admin_sysHome : System.Web.UI.Page
    {
        /// <summary>
        /// 系统首页
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            Response.Write(renveNia_Version.SysHome());
        }
    }
}
