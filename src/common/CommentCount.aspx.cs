/*
 * Returns an info row's comment count as a JavaScript document.write statement, so a static page
 * can load this URL as a script and show the current count; a null query result becomes 0 through
 * Convert.ToInt32.
 */
namespace renveNia.CMS
{
    using System;
    using System.Data;
    using System.Web.SessionState;
    using System.Web.UI;

    public class common_CommentCount : Page, IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int infoID = renveNia_Function.RequestIsNumber("ID");
            int commentCount = Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [CommentCount] from [renveNia_Info] where [InfoID]=" + infoID, null));
            base.Response.Write("document.write(\"" + commentCount + "\");");
        }
    }
}
