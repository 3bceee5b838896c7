/*
 * Lets an admin edit one existing information record, identified by InfoID. On the first request,
 * Page_Load reads the row, fills the form, and keeps the current picture path, annex path and
 * IsPic flag in labels so the postback can read them. It then derives the column from the row and
 * hides optional rows exactly as the add page does. On submit, Button1_Click looks the column up
 * again, treating 0 as a record that no longer exists. It gathers the form values, saves any new
 * uploads and deletes the files they replace. Finally it updates the row, regenerates that
 * record's HTML, and alerts and redirects to the column list.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


namespace renveNia.CMS
{
    /// <summary>
    /// 信息管理-信息修改
    /// </summary>
    public class admin_Info_InfoModify : System.Web.UI.Page
    {
        /// <summary>
        /// Controls bound from the page markup. The IsDis rows are the optional fields hidden per
        /// column item.
        /// </summary>
        protected HtmlHead Head1;
        protected HtmlGenericControl pLocation;
        protected HtmlTableCell pTitle;
        protected DropDownList TitleColor;
        protected HtmlTableRow IsDis3;
        protected TextBox Title;
        protected RequiredFieldValidator RequiredFieldValidator1;
        /// <summary>
        /// IsPic, OldInfoPic and OldAnnexPath are labels filled on load. Their text survives the
        /// postback, so Button1_Click can read the stored flag and the file paths there.
        /// </summary>
        protected Label IsPic;
        protected RadioButton IsAudit1;
        protected RadioButton IsAudit2;
        protected HtmlTableRow IsDis2;
        protected HtmlTableCell sASpecialID;
        protected HtmlTableRow IsDis1;
        protected TextBox SubTitle;
        protected HtmlTableRow IsDis4;
        protected FileUpload FileUpload1;
        protected Label OldInfoPic;
        protected HtmlTableRow IsDis5;
        protected TextBox Intro;
        protected HtmlTableRow IsDis6;
        protected FredCK.FCKeditorV2.FCKeditor Content;
        protected HtmlTableRow IsDis7;
        protected FileUpload FileUpload2;
        protected Label OldAnnexPath;
        protected HtmlTableRow IsDis8;
        protected TextBox Author;
        protected HtmlTableRow IsDis9;
        protected TextBox CopyFrom;
        protected HtmlTableRow IsDis10;
        protected TextBox PubTime;
        protected HtmlTableRow IsDis14;
        protected TextBox Keywords;
        protected HtmlTableRow IsDis151;
        protected TextBox Description;
        protected HtmlTableRow IsDis152;
        protected RadioButton IsComment1;
        protected RadioButton IsComment2;
        protected HtmlTableRow IsDis13;
        protected TextBox ExtLink;
        protected HtmlTableRow IsDis16;
        protected Button Button1;
        protected HtmlForm form1;

        /// <summary>
        /// Fills the form from the record named by the InfoID request value. Button1_Click reads
        /// the same InfoID again, so the query string must stay intact.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //版权
            renveNia_Version.Copyright();

            // Runs only on the first request, so the user's edits are not replaced by the stored
            // values on postback.
            if (!IsPostBack)
            {
                //获取信息编号
                int infoID;
                infoID = renveNia_Function.RequestIsNumber("InfoID");

                //定义当前ID
                int curID;
                // Stays 0 when no row matches. The column lookups below then run with ColumnID 0.
                curID = 0;

                //读取当前信息
                SqlDataReader dr = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Info] where [InfoID]=" + infoID);
                // The finally block closes and disposes the reader even if a conversion inside
                // throws.
                try
                {
                    if (dr.Read())
                    {
                        curID = System.Convert.ToInt32(dr["ColumnID"].ToString());
                        sASpecialID.InnerHtml = renveNia_Info.SpecialBox(dr["ASpecialID"].ToString());
                        // Only a stored 0 changes the selection; any other value leaves the audit
                        // radio buttons unchanged. The IsComment line follows the same rule.
                        if (System.Convert.ToInt32(dr["IsAudit"].ToString()) == 0) IsAudit2.Checked = true;
                        // Setting SelectedValue throws if the stored colour is not one of the
                        // list's items.
                        TitleColor.SelectedValue = dr["TitleColor"].ToString();
                        Title.Text = renveNia_Function.OutputText(dr["Title"].ToString());
                        SubTitle.Text = renveNia_Function.OutputText(dr["SubTitle"].ToString());
                        // Holds the stored path for comparison and deletion on save; the text is
                        // not passed through OutputText. The annex path below is kept the same
                        // way.
                        OldInfoPic.Text = dr["InfoPic"].ToString();
                        Intro.Text = renveNia_Function.OutputText(dr["Intro"].ToString());
                        Content.Value = renveNia_Function.OutputText(dr["Content"].ToString());
                        OldAnnexPath.Text = dr["AnnexPath"].ToString();
                        Author.Text = renveNia_Function.OutputText(dr["Author"].ToString());
                        CopyFrom.Text = renveNia_Function.OutputText(dr["CopyFrom"].ToString());
                        IsPic.Text = dr["IsPic"].ToString();
                        if (System.Convert.ToInt32(dr["IsComment"].ToString()) == 0) IsComment2.Checked = true;
                        // The stored time is shown as DateTime text in the current culture, and
                        // Button1_Click parses it back the same way.
                        PubTime.Text = dr["PubTime"].ToString();
                        Keywords.Text = renveNia_Function.OutputText(dr["Keywords"].ToString());
                        Description.Text = renveNia_Function.OutputText(dr["Description"].ToString());
                        ExtLink.Text = renveNia_Function.OutputText(dr["ExtLink"].ToString());
                    }
                }
                finally
                {
                    dr.Close();
                    dr.Dispose();
                }

                //获取当前栏目名称
                String curColumnName;
                // Uses the column taken from the record, not from the request, so the header
                // always matches the record's own column.
                curColumnName = (String)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnName] from [renveNia_Column] where [ColumnID]=" + curID);

                //显示当前位置
                pLocation.InnerHtml = "当前位置：信息管理&nbsp;&gt;&gt;&nbsp;" + curColumnName;

                //操作对象名称
                pTitle.InnerHtml = "修改<font color=\"#ff0000\">" + curColumnName + "</font>&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect('InfoShow.aspx?ColumnID=" + curID + "');return false;\">返回上一级▲</a>";

                //获取信息项
                String curColumnItem;
                // A null or DBNull result becomes an empty string, so every optional row is
                // hidden.
                curColumnItem = System.Convert.ToString(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnItem] from [renveNia_Column] where [ColumnID]=" + curID));

                char[] split = new char[] { ',' };
                string[] strArray = curColumnItem.Split(split);

                // Whole-entry matching, as in the add page. For example, "2,15" shows row 2 plus
                // both rows 151 and 152.
                if (Array.IndexOf(strArray, "1") < 0) IsDis1.Visible = false;
                if (Array.IndexOf(strArray, "2") < 0) IsDis2.Visible = false;
                if (Array.IndexOf(strArray, "3") < 0) IsDis3.Visible = false;
                if (Array.IndexOf(strArray, "4") < 0) IsDis4.Visible = false;
                if (Array.IndexOf(strArray, "5") < 0) IsDis5.Visible = false;
                if (Array.IndexOf(strArray, "6") < 0) IsDis6.Visible = false;
                if (Array.IndexOf(strArray, "7") < 0) IsDis7.Visible = false;
                if (Array.IndexOf(strArray, "8") < 0) IsDis8.Visible = false;
                if (Array.IndexOf(strArray, "9") < 0) IsDis9.Visible = false;
                if (Array.IndexOf(strArray, "10") < 0) IsDis10.Visible = false;
                if (Array.IndexOf(strArray, "13") < 0) IsDis13.Visible = false;
                if (Array.IndexOf(strArray, "14") < 0) IsDis14.Visible = false;
                if (Array.IndexOf(strArray, "15") < 0)
                {
                    IsDis151.Visible = false;
                    IsDis152.Visible = false;
                }
                if (Array.IndexOf(strArray, "16") < 0) IsDis16.Visible = false;
            }
        }

        /// <summary>
        /// Saves the edited form over the existing row. It checks that the record still exists,
        /// validates and saves uploads, removes replaced files, updates the row, and regenerates
        /// its HTML.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            //获取信息编号
            int infoID;
            infoID = renveNia_Function.RequestIsNumber("InfoID");

            //初始化表单变量

            //栏目编号（信息已不存在时提示并返回）
            int columnID;
            // A null result converts to 0, which is handled as a deleted record. The returned
            // column id is also used for the final redirect.
            columnID = System.Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [renveNia_Info] where [InfoID]=" + infoID));
            if (columnID == 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，此信息已不存在！\\n');window.location.href='InfoIndex.aspx';</script>");
                return;
            }

            //专题编号  
            String aSpecialID;
            aSpecialID = "";
            // Read from the raw request because the special-topic box is injected HTML, not a
            // server control.
            if (Request["ASpecialID"] != null) aSpecialID = Request["ASpecialID"].ToString();

            //是否审核
            int isAudit;
            isAudit = 1;
            if (IsAudit2.Checked) isAudit = 0;

            //排序编号
            int orderID;
            // Each save resets the order number to 99999.
            orderID = 99999;

            //标题颜色
            String titleColor;
            titleColor = TitleColor.SelectedValue.ToString();

            //信息标题
            String title;
            title = renveNia_Function.InputText(Title.Text.ToString());

            //副标题  
            String subTitle;
            subTitle = renveNia_Function.InputText(SubTitle.Text.ToString());

            //信息图片
            String infoPic;
            infoPic = "";

            //简介
            String intro;
            // Same processing as on add: InputText, then stringCut with a limit of 250.
            intro = renveNia_Function.stringCut(renveNia_Function.InputText(Intro.Text.ToString()), 250);

            //内容
            String content;
            content = renveNia_Function.InputText(Content.Value);

            //附件路径
            String annexPath;
            annexPath = "";

            //录入者
            String author;
            author = renveNia_Function.InputText(Author.Text.ToString());

            //信息来源
            String copyFrom;
            copyFrom = renveNia_Function.InputText(CopyFrom.Text.ToString());

            //是否有图片
            int isPic;
            // Starts from the flag stored on load. It becomes 1 only if a new picture is saved
            // below, and is never set back to 0 here.
            isPic = System.Convert.ToInt32(IsPic.Text.ToString());

            //是否允许评论
            int isComment;
            isComment = 1;
            if (IsComment2.Checked) isComment = 0;

            //发布时间
            DateTime pubTime;
            // If parsing fails, the exception is swallowed and the record gets the current time.
            // An emptied box therefore resets PubTime to Now.
            pubTime = System.DateTime.Now;
            if (PubTime.Text!=null)
            {
                try
                {
                    pubTime = System.Convert.ToDateTime(PubTime.Text.ToString());
                }
                catch { }
            }

            //关键字
            String keywords;
            keywords = renveNia_Function.InputText(Keywords.Text.ToString());

            //简要说明
            String description;
            description = renveNia_Function.InputText(Description.Text.ToString());

            //外部链接
            String extLink;
            extLink = renveNia_Function.InputText(ExtLink.Text.ToString());

            //当前信息图片路径  
            String infoPicOld;
            // Paths captured on load. They are kept when no new file is posted, or deleted once a
            // replacement is saved.
            infoPicOld = OldInfoPic.Text.ToString();

            //当前附件路径
            String annexPathOld;
            annexPathOld = OldAnnexPath.Text.ToString();

            //上传文件类型不允许，提示并返回
            if (FileUpload1.HasFile && !renveNia_Function.FileTypeAllow(FileUpload1.FileName, renveNia_Function.PicTypes))
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，信息图片不允许上传此类型的文件！\\n');window.location.href='javascript:history.go(-1)';</script>");
                return;
            }
            if (FileUpload2.HasFile && !renveNia_Function.FileTypeAllow(FileUpload2.FileName, renveNia_Function.AnnexTypes))
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，附件不允许上传此类型的文件！\\n');window.location.href='javascript:history.go(-1)';</script>");
                return;
            }

            //信息图片上传
            if (FileUpload1.HasFile)
            {
                try
                {
                    // The new file gets its own path from GetDateName, so the old file is still on
                    // disk until it is deleted later.
                    infoPic = "/UploadFile/InfoFile/" + renveNia_Function.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(infoPic));
                    FileUpload1.Dispose();

                    //是否有图片
                    isPic = 1;
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，信息图片上传失败！\\n');window.location.href='javascript:history.go(-1)';</script>");
                    return;
                }
            }
            else
            {
                // With no new picture, the stored path and the loaded isPic value are kept.
                infoPic = infoPicOld;
            }

            //附件文件上传
            if (FileUpload2.HasFile)
            {
                try
                {
                    annexPath = "/UploadFile/AnnexFile/" + renveNia_Function.GetDateName(FileUpload2.FileName);
                    FileUpload2.SaveAs(Server.MapPath(annexPath));
                    FileUpload2.Dispose();

                    //删除当前附件
                    renveNia_Function.FileDelete(annexPathOld);
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，附件上传失败！\\n');window.location.href='javascript:history.go(-1)';</script>");
                    return;
                }
            }
            else
            {
                // With no new annex, the stored path is written back unchanged.
                annexPath = annexPathOld;
            }

            //新文件都已保存，删除当前信息图片
            if (FileUpload1.HasFile) { renveNia_Function.FileDelete(infoPicOld); }

            //执行修改操作
            String strSql;
            // The SET list leaves ColumnID, AddTime, counters, IsTop, IsElite, Deleted, PubIP and
            // Inputer as they are.
            strSql = "update [renveNia_Info]";
            strSql = strSql + " set [ASpecialID]=@ASpecialID,[IsAudit]=" + isAudit;
            strSql = strSql + ",[OrderID]='" + orderID + "',[TitleColor]='" + titleColor + "'";
            strSql = strSql + ",[Title]='" + title + "',[SubTitle]='" + subTitle + "'";
            strSql = strSql + ",[InfoPic]='" + infoPic + "',[Intro]='" + intro + "'";
            strSql = strSql + ",[Content]='" + content + "',[AnnexPath]='" + annexPath + "'";
            strSql = strSql + ",[Author]='" + author + "',[CopyFrom]='" + copyFrom + "'";
            strSql = strSql + ",[IsPic]=" + isPic + ",[IsComment]=" + isComment;
            strSql = strSql + ",[PubTime]='" + pubTime + "'";
            strSql = strSql + ",[Keywords]='" + keywords + "',[Description]='" + description + "'";
            strSql = strSql + ",[ExtLink]='" + extLink + "'";
            strSql = strSql + " where [InfoID]=" + infoID;          
            // Only ASpecialID is passed as a parameter. The other values are written into the
            // statement text.
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, strSql, new SqlParameter[] { new SqlParameter("@ASpecialID", aSpecialID) });

            //生成HTML
            renveNia_Html.HtmlInfo(infoID);

            //信息修改成功，提示并返回
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，信息修改成功！\\n');window.location.href='InfoShow.aspx?ColumnID=" + columnID + "';</script>");
        }
    }
}
