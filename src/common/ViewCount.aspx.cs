/*
 * Returns an info row's view count as a document.write statement for static pages; when the tj
 * query value is present, it also records this view and updates ViewTime.
 */
namespace renveNia.CMS
{
    using System;
    using System.Data;
    using System.Web.SessionState;
    using System.Web.UI;

    public class common_ViewCount : Page, IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int infoID = renveNia_Function.RequestIsNumber("ID");
            int viewCount = Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ViewCount] from [renveNia_Info] where [InfoID]=" + infoID, null));
            if (base.Request["tj"] != null)
            {
                // The number shown is the value read plus one. The stored count is raised with
                // [ViewCount]+1 in SQL rather than by writing this value back, so simultaneous
                // views each add one.
                viewCount++;
                base.Response.Write("document.write(\"" + viewCount + "\");");
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "update [renveNia_Info] set [ViewCount]=[ViewCount]+1,[ViewTime]='" + DateTime.Now + "' where [InfoID]=" + infoID, null);
            }
            else
            {
                base.Response.Write("document.write(\"" + viewCount + "\");");
            }
        }
    }
}
