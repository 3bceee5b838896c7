/*
 * Lets an administrator create a content column under an optional parent. Page_Load writes the
 * parent, template and custom-field pickers as raw HTML into table cells, so Button1_Click reads
 * those choices back from Request by the same field names rather than from server controls. On
 * submit, the click handler works out the depth from the parent and saves an optional picture. It
 * then rejects a name or directory already used by a sibling, reserves an order number and inserts
 * the row. Last, it rebuilds the child-ID sets of all columns and sends the browser to the column
 * list.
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
    public class admin_Info_ColumnAdd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected DropDownList ColumnType;
        protected HtmlTableCell sParentID;
        protected TextBox ColumnName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox ColumnDir;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label2;
        protected HtmlTableCell sColumnTemplate;
        protected HtmlTableCell sInfoTemplate;
        protected HtmlTableCell sColumnItem;
        protected FileUpload FileUpload1;
        protected FredCK.FCKeditorV2.FCKeditor Readme;
        protected TextBox Keywords;
        protected TextBox Description;
        protected TextBox ExtLink;
        protected Button Button1;
        protected HtmlForm form1;

        /// <summary>
        /// Runs on every request, postbacks included, so the HTML pickers are rebuilt each time;
        /// the names passed to TemplateDrop are the form field names that Button1_Click later reads
        /// from Request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();

            //上级栏目下拉菜单
            sParentID.InnerHtml = renveNia_Info.ColumnDrop(0);

            sColumnTemplate.InnerHtml = renveNia_Info.TemplateDrop("ColumnTemplate", "");
            sInfoTemplate.InnerHtml = renveNia_Info.TemplateDrop("InfoTemplate", "");

            //自定义栏目
            sColumnItem.InnerHtml = renveNia_Info.AColumnItem("7");
        }

        /// <summary>
        /// Every step that can reject the input (picture type, upload failure, duplicate name,
        /// duplicate directory) returns before GetOrderID and the insert, so a rejected submit adds
        /// no row.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            int IsLocked = 0;
            // ParentID comes from the hand-built picker, not a server control; if it is missing,
            // ToString throws, and if it is not numeric, Convert.ToInt32 throws. A value of 0
            // means a top-level column.
            int ParentID = Convert.ToInt32(Request["ParentID"].ToString());
            int Depth = 0;
            int ColumnType = Convert.ToInt32(this.ColumnType.SelectedValue.ToString());
            string ColumnName = renveNia_Function.InputText(this.ColumnName.Text.ToString());
            string ColumnDir = renveNia_Function.InputText(this.ColumnDir.Text.ToString());
            string ColumnTemplate = Request["ColumnTemplate"].ToString();
            string InfoTemplate = Request["InfoTemplate"].ToString();
            // The custom-field inputs may be absent from the post, and then an empty string is
            // stored.
            string ColumnItem = "";
            if (Request["ColumnItem"] != null)
            {
                ColumnItem = Request["ColumnItem"].ToString();
            }
            string ColumnPic = "";
            string Readme = renveNia_Function.InputText(this.Readme.Value.ToString());
            int IsOnTop = 0;
            string Keywords = renveNia_Function.InputText(this.Keywords.Text.ToString());
            string Description = renveNia_Function.InputText(this.Description.Text.ToString());
            string ExtLink = renveNia_Function.InputText(this.ExtLink.Text.ToString());

            // A child sits one level below its parent, so a parent with Depth 2 gives Depth 3,
            // while top-level columns keep Depth 0. The parent row must exist, because casting a
            // null scalar to int throws.
            if (ParentID != 0)
            {
                Depth = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [Depth] from [renveNia_Column] where [ColumnID]=" + ParentID + "", null) + 1;
            }

            if (FileUpload1.HasFile)
            {
                if (!renveNia_Function.FileTypeAllow(FileUpload1.FileName, renveNia_Function.PicTypes))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n栏目图片只能是jpg、jpeg、gif、png、bmp格式！\\n');</script>");
                    return;
                }
                try
                {
                    // The site-relative path built here is used both as the save target, through
                    // MapPath, and as the value stored in ColumnPic.
                    ColumnPic = "/UploadFile/ColumnFile/" + renveNia_Function.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(ColumnPic));
                    FileUpload1.Dispose();
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n栏目图片上传失败！\\n');</script>");
                    return;
                }
            }

            //检测信息
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Column] where [ParentID]=" + ParentID + " and [ColumnName]=@ColumnName", new SqlParameter[] { new SqlParameter("@ColumnName", ColumnName) }) > 0)
            {
                Label1.Text = "栏目名称重复";
                return;
            }
            // Like the name check above, this counts only rows with the same ParentID, so a
            // directory may repeat under different parents. Each failure shows on its own label
            // next to its field.
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Column] where [ParentID]=" + ParentID + " and [ColumnDir]=@ColumnDir", new SqlParameter[] { new SqlParameter("@ColumnDir", ColumnDir) }) > 0)
            {
                Label2.Text = "栏目目录重复";
                return;
            }

            //排序：取序号时会移动其后栏目的序号，放在所有检测之后
            int OrderID = renveNia_Info.GetOrderID(ParentID);

            // The integer values are placed straight into the SQL text while every string field
            // goes through a parameter. The values follow the column list in order, and IsLocked
            // and IsOnTop are 0 for every new column.
            string SQL = "insert into [renveNia_Column]([IsLocked],[ParentID],[Depth],[OrderID],[ColumnType],[ColumnName],"
                + "[ColumnDir],[ColumnTemplate],[InfoTemplate],[ColumnItem],[ColumnPic],[Readme],[IsOnTop],"
                + "[Keywords],[Description],[ExtLink]) values(" + IsLocked + "," + ParentID + "," + Depth + "," + OrderID
                + "," + ColumnType + ",@ColumnName,@ColumnDir,@ColumnTemplate,"
                + "@InfoTemplate,@ColumnItem,@ColumnPic,@Readme," + IsOnTop + ","
                + "@Keywords,@Description,@ExtLink)";

            SqlParameter[] Parameters = new SqlParameter[]
            {
                new SqlParameter("@ColumnName", ColumnName),
                new SqlParameter("@ColumnDir", ColumnDir),
                new SqlParameter("@ColumnTemplate", ColumnTemplate),
                new SqlParameter("@InfoTemplate", InfoTemplate),
                new SqlParameter("@ColumnItem", ColumnItem),
                new SqlParameter("@ColumnPic", ColumnPic),
                new SqlParameter("@Readme", Readme),
                new SqlParameter("@Keywords", Keywords),
                new SqlParameter("@Description", Description),
                new SqlParameter("@ExtLink", ExtLink)
            };

            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, SQL, Parameters);

            //更新所有栏目的"ArrChildID子栏目ID集合"
            renveNia_Info.AarrChildID();

            // Navigation to ColumnShow.aspx happens in the browser script after the alert is
            // dismissed.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加栏目\"操作成功！\\n');window.location.href='ColumnShow.aspx';</script>");

        }
    }
}
