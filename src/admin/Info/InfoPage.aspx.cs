/*
 * Edits the single info record that stands for a column's page. On first load Page_Load looks up
 * the column named by the ColumnID query value, fills the form from that column's newest
 * renveNia_Info row, and hides the optional table rows the column does not list. On submit,
 * Button1_Click saves the form back. The InfoID label carries state between the two: while it
 * reads 0 the click inserts a new row, and once a row has been loaded it holds that row's key and
 * the click updates it. After either write the page regenerates static HTML through
 * renveNia_Html.HtmlInfo and redirects to InfoIndex.aspx.
 */
namespace renveNia.CMS
{
    using FredCK.FCKeditorV2;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class admin_Info_InfoPage : Page, IRequiresSessionState
    {
        protected Button Button1;
        protected TextBox Description;
        protected HtmlForm form1;
        protected FileUpload FileUpload1;
        protected HtmlHead Head1;
        protected TextBox Intro;
        protected RadioButton IsComment1;
        protected RadioButton IsComment2;
        protected HtmlTableRow IsDis13;
        protected HtmlTableRow IsDis151;
        protected HtmlTableRow IsDis152;
        protected HtmlTableRow IsDis5;
        protected HtmlTableRow IsDis6;
        protected TextBox Keywords;
        protected HtmlGenericControl pLocation;
        protected HtmlTableCell pTitle;
        /// <summary>
        /// Key of the loaded row, read back on submit; a value of 0 sends Button1_Click down the
        /// insert path.
        /// </summary>
        protected Label InfoID;
        /// <summary>
        /// Path of the stored picture, read back on submit so the row keeps it when nothing new is
        /// uploaded, and so the old file can be removed after a replacement is saved.
        /// </summary>
        protected Label OldInfoPic;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected TextBox Title;
        protected FCKeditor Content;

        /// <summary>
        /// Every text field passes through InputText before saving. The picture path is settled
        /// next, then InfoID picks insert or update, and the reply is a script that alerts and
        /// redirects.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            int columnID = renveNia_Function.RequestIsNumber("ColumnID");
            int infoID = Convert.ToInt32(InfoID.Text.ToString());
            string title = renveNia_Function.InputText(Title.Text.ToString());
            string intro = renveNia_Function.InputText(Intro.Text.ToString());
            string content = renveNia_Function.InputText(Content.Value.ToString());
            string infoPic = "";
            string keywords = renveNia_Function.InputText(Keywords.Text.ToString());
            string description = renveNia_Function.InputText(Description.Text.ToString());
            // 1 means comments are on; only the second radio turns them off, which matches how
            // Page_Load checks IsComment2 for a stored 0.
            int isComment = 1;
            if (IsComment2.Checked)
            {
                isComment = 0;
            }
            string oldInfoPic = OldInfoPic.Text.ToString();
            // A disallowed file type stops the save before any file or row is written.
            if (FileUpload1.HasFile && !renveNia_Function.FileTypeAllow(FileUpload1.FileName, renveNia_Function.PicTypes))
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，图片不允许上传此类型的文件！\\n');window.location.href='javascript:history.go(-1)';</script>");
                return;
            }
            if (FileUpload1.HasFile)
            {
                try
                {
                    // The stored value is the virtual path under /UploadFile/InfoFile, built from
                    // the uploaded name by GetDateName; MapPath turns it into the disk path only
                    // for saving.
                    infoPic = "/UploadFile/InfoFile/" + renveNia_Function.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(infoPic));
                    FileUpload1.Dispose();
                    // The old picture is deleted only after SaveAs succeeds. Any exception in this
                    // block, including one from the delete, ends the whole save with no database
                    // write.
                    renveNia_Function.FileDelete(oldInfoPic);
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，图片上传失败！\\n');window.location.href='javascript:history.go(-1)';</script>");
                    return;
                }
            }
            else
            {
                // Without an upload the previously stored path, which may be empty, is written
                // back unchanged.
                infoPic = oldInfoPic;
            }
            if (infoID == 0)
            {
                int isAudit = 1;
                int deleted = 0;
                string clientIP = renveNia_Function.GetClientIP();
                // The inputer comes from the loginEmail value of the Admin cookie; if that cookie
                // is absent this line throws before the insert runs.
                string inputer = HttpContext.Current.Request.Cookies["Admin"]["loginEmail"].ToString();
                // User text goes in as parameters, while the numeric ColumnID and IsComment values
                // and DateTime.Now go into the text. PubTime, AddTime, ViewTime and CommentTime
                // all get the current time in the server's format. Counters start at 0, IsAudit is
                // 1, TitleColor is 'unknown', and ASpecialID and ExtLink are empty.
                string cmdText = 
                    "insert into [renveNia_Info]([ColumnID],[ASpecialID],[IsAudit],[TitleColor],[Title],[InfoPic],[Intro],[Content],[IsComment],[PubTime],[Keywords],[Description],[AddTime],[ViewTime],[CommentTime],[ViewCount],[CommentCount],[ExtLink],[Deleted],[PubIP],[Inputer]) values(" + 
                    columnID + ",''," + isAudit + ",'unknown',@Title,@InfoPic,@Intro,@Content," + 
                    isComment + ",'" + DateTime.Now + "',@Keywords,@Description,'" + DateTime.Now + "','" + DateTime.Now + "','" + DateTime.Now + 
                    "','',0,0," + deleted + ",@PubIP,@Inputer)";
                SqlParameter[] parms = new SqlParameter[] {
                    new SqlParameter("@Title", title),
                    new SqlParameter("@InfoPic", infoPic),
                    new SqlParameter("@Intro", intro),
                    new SqlParameter("@Content", content),
                    new SqlParameter("@Keywords", keywords),
                    new SqlParameter("@Description", description),
                    new SqlParameter("@PubIP", clientIP ?? ""),
                    new SqlParameter("@Inputer", inputer)
                };
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, cmdText, parms);
                // HtmlInfo is passed 0 here rather than the new row's key, because the insert does
                // not read that key back.
                renveNia_Html.HtmlInfo(0);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，单页更新成功！\\n');window.location.href='InfoIndex.aspx';</script>");
            }
            else
            {
                // Only the editable fields change; column, times, counters and audit state keep
                // their stored values. infoID has already gone through Convert.ToInt32, so it is a
                // number when it is placed in the text.
                string updateText = "update [renveNia_Info]  set [Title]=@Title,[Intro]=@Intro,[InfoPic]=@InfoPic,[Content]=@Content,[IsComment]=" + isComment + ",[Keywords]=@Keywords,[Description]=@Description where [InfoID]=" + infoID;
                SqlParameter[] parms = new SqlParameter[] {
                    new SqlParameter("@Title", title),
                    new SqlParameter("@Intro", intro),
                    new SqlParameter("@InfoPic", infoPic),
                    new SqlParameter("@Content", content),
                    new SqlParameter("@Keywords", keywords),
                    new SqlParameter("@Description", description)
                };
                renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, updateText, parms);
                renveNia_Html.HtmlInfo(infoID);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，单页更新成功！\\n');window.location.href='InfoIndex.aspx';</script>");
            }
        }

        /// <summary>
        /// Runs only on first load. On postbacks the controls keep the values the user edited, so
        /// nothing here overwrites them before Button1_Click reads them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            if (!base.IsPostBack)
            {
                int columnID = renveNia_Function.RequestIsNumber("ColumnID");
                // ColumnID arrives as an int from RequestIsNumber. If the lookup returns null,
                // columnName is null, and the concatenations below show it as empty text.
                string columnName = (string)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnName] from [renveNia_Column] where [ColumnID]=" + columnID, null);
                pLocation.InnerHtml = "当前位置：信息管理&nbsp;&gt;&gt;&nbsp;" + columnName;
                pTitle.InnerHtml = columnName + "&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect('InfoIndex.aspx');return false;\">返回上一级▲</a>";
                // Rows come back by InfoID descending and only the first is read, so if a column
                // has several rows the one with the highest InfoID is edited.
                SqlDataReader reader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Info] where [ColumnID]=" + columnID + " order by [InfoID] DESC", null);
                if (reader.Read())
                {
                    Title.Text = renveNia_Function.OutputText(reader["Title"].ToString());
                    Intro.Text = renveNia_Function.OutputText(reader["Intro"].ToString());
                    Content.Value = renveNia_Function.OutputText(reader["Content"].ToString());
                    OldInfoPic.Text = reader["InfoPic"].ToString();
                    Keywords.Text = renveNia_Function.OutputText(reader["Keywords"].ToString());
                    Description.Text = renveNia_Function.OutputText(reader["Description"].ToString());
                    // Only a stored 0 changes the radios; any other value leaves them as the
                    // markup sets them.
                    if (Convert.ToInt32(reader["IsComment"].ToString()) == 0)
                    {
                        IsComment2.Checked = true;
                    }
                    // Setting InfoID here is what turns the next save into an update; the no-row
                    // branch leaves it alone, so that save inserts.
                    InfoID.Text = reader["InfoID"].ToString();
                }
                else
                {
                    // With no row yet, the title is prefilled with the column name.
                    Title.Text = columnName;
                }
                // The reader is closed before the next query runs.
                reader.Close();
                reader.Dispose();
                // ColumnItem is a comma-separated list, and each optional row stays visible only
                // if its number is an exact element. Example: "5,13" keeps IsDis5 and IsDis13 and
                // hides IsDis6 and both 15 rows. " 5" with a space does not match "5", and a null
                // value becomes "", which hides all of them.
                string columnItem = Convert.ToString(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnItem] from [renveNia_Column] where [ColumnID]=" + columnID, null));
                char[] separator = new char[] { ',' };
                string[] array = columnItem.Split(separator);
                if (Array.IndexOf(array, "5") < 0)
                {
                    IsDis5.Visible = false;
                }
                if (Array.IndexOf(array, "6") < 0)
                {
                    IsDis6.Visible = false;
                }
                if (Array.IndexOf(array, "13") < 0)
                {
                    IsDis13.Visible = false;
                }
                // Item 15 controls two table rows together.
                if (Array.IndexOf(array, "15") < 0)
                {
                    IsDis151.Visible = false;
                    IsDis152.Visible = false;
                }
            }
        }
    }
}
