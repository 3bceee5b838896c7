/*
 * Accepts a visitor comment posted from a static article page. It reads the form fields and
 * rejects an empty nickname, email or content. It then inserts the comment, raises the article's
 * CommentCount and CommentTime, and regenerates the article's HTML. Finally it redirects to the
 * submitted return address. Comments are stored with IsAudit 1 and IsElite 0.
 */
namespace renveNia.CMS
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;

    public class common_CommentSave : Page, IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Absent fields keep these empty defaults, so the checks below reject them; infoID
            // stays 0 when no id is sent.
            int infoID = 0;
            int isAudit = 1;
            string nickname = "";
            string email = "";
            string content = "";
            string inputer = "";
            string returnURL = "";
            if (base.Request["id"] != null)
            {
                infoID = renveNia_Function.RequestIsNumber("id");
            }
            if (base.Request["comment_nickname"] != null)
            {
                nickname = renveNia_Function.InputText(base.Request["comment_nickname"].ToString());
            }
            if (base.Request["comment_email"] != null)
            {
                email = renveNia_Function.InputText(base.Request["comment_email"].ToString());
            }
            if (base.Request["comment_content"] != null)
            {
                // The 200-character cut is applied after InputText, so the limit counts the
                // processed text.
                content = renveNia_Function.stringCut(renveNia_Function.InputText(base.Request["comment_content"].ToString()), 200);
            }
            if (base.Request["returnURL"] != null)
            {
                returnURL = base.Request["returnURL"].ToString();
            }
            if ("" == nickname)
            {
                base.Response.Write("<script language='javascript'>alert('\\n昵称不能为空！\\n');window.location.href='javascript:history.go(-1)';</script>");
                // Response.End stops the request by throwing ThreadAbortException, so the later
                // checks and both database writes never run after a failed check.
                base.Response.End();
            }
            if ("" == email)
            {
                base.Response.Write("<script language='javascript'>alert('\\n邮件不能为空！\\n');window.location.href='javascript:history.go(-1)';</script>");
                base.Response.End();
            }
            if ("" == content)
            {
                base.Response.Write("<script language='javascript'>alert('\\n请你填写评论！\\n');window.location.href='javascript:history.go(-1)';</script>");
                base.Response.End();
            }
            // inputer is never read from the request and is always stored empty. infoID and
            // isAudit are ints placed in the text, and the time is formatted in the server's
            // culture.
            string cmdText = "insert into [renveNia_Comment]([InfoID],[IsAudit],[Nickname],[Email],[Content],[IsElite],[PubIP],[AddTime],[Inputer]) values(" + infoID + "," + isAudit + ",@Nickname,@Email,@Content,0,@PubIP,'" + DateTime.Now + "',@Inputer)";
            SqlParameter[] parms = new SqlParameter[] {
                new SqlParameter("@Nickname", nickname),
                new SqlParameter("@Email", email),
                new SqlParameter("@Content", content),
                new SqlParameter("@PubIP", renveNia_Function.GetClientIP() ?? ""),
                new SqlParameter("@Inputer", inputer)
            };
            string updateText = "update [renveNia_Info] set [CommentTime]='" + DateTime.Now + "',[CommentCount]=[CommentCount]+1 where [InfoID]=" + infoID;
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, cmdText, parms);
            // CommentCount is incremented inside SQL rather than from a value read here, so two
            // comments posted at the same time each add one.
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, updateText, null);
            // Regenerating after both writes lets the static page show the new count.
            renveNia_Html.HtmlInfo(infoID);
            //返回地址只限本站路径，并按JavaScript字符串转义
            Random random = new Random();
            // The random number makes every redirect URL different, so the browser does not reuse
            // a cached copy of the regenerated page.
            base.Response.Write("<script language='javascript'>alert('\\n谢谢您的评论\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(renveNia_Function.LocalURL(returnURL)) + "?" + random.Next().ToString() + "';</script>");
            base.Response.End();
        }
    }
}
