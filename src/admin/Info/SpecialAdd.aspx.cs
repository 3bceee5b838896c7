/*
 * Lets an administrator create a special topic with an optional picture, a chosen template,
 * keywords and a description. Page_Load renders the template picker as raw HTML, so Button1_Click
 * reads SpecialTemplate from Request by that name. On submit, the click handler saves the picture
 * and computes the next order number. It then rejects a name or directory already used by any
 * special, inserts the row and sends the browser to the special list.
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
    public class admin_Info_SpecialAdd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox SpecialName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox SpecialDir;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label2;
        protected HtmlTableCell sParentID;
        protected HtmlTableCell sSpecialTemplate;
        protected FredCK.FCKeditorV2.FCKeditor Readme;
        protected FileUpload FileUpload1;
        protected TextBox Keywords;
        protected TextBox Description;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();

            //专题模板
            sSpecialTemplate.InnerHtml = renveNia_Info.TemplateDrop("SpecialTemplate", "");
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // New specials start with IsLocked 1 and IsElite 0. OrderID stays 1 only when the
            // lookup below finds no row.
            int IsLocked = 1;
            int OrderID = 1;
            string SpecialName = renveNia_Function.InputText(this.SpecialName.Text.ToString());
            string SpecialDir = renveNia_Function.InputText(this.SpecialDir.Text.ToString());
            string SpecialPic = "";
            string Readme = renveNia_Function.InputText(this.Readme.Value.ToString());
            string SpecialTemplate = Request["SpecialTemplate"].ToString();
            int IsElite = 0;
            string Keywords = renveNia_Function.InputText(this.Keywords.Text.ToString());
            string Description = renveNia_Function.InputText(this.Description.Text.ToString());
            if (FileUpload1.HasFile)
            {
                if (!renveNia_Function.FileTypeAllow(FileUpload1.FileName, renveNia_Function.PicTypes))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n专题图片只能是jpg、jpeg、gif、png、bmp格式！\\n');</script>");
                    return;
                }
                try
                {
                    // The site-relative path built here is used both as the save target and as the
                    // value stored in SpecialPic.
                    SpecialPic = "/UploadFile/SpecialFile/" + renveNia_Function.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(SpecialPic));
                    FileUpload1.Dispose();
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n专题图片上传失败！\\n');</script>");
                    return;
                }
            }
            try
            {
                // ExecuteScalar returns the first row of the descending sort, which is the highest
                // OrderID, so the new special goes last: a top value of 5 gives 6. With an empty
                // table the scalar is null and the int cast throws, which lands in the catch.
                OrderID = (int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [renveNia_Special]  order by [OrderID] DESC,[SpecialID] DESC", null) + 1;
            }
            catch//如果未检测到有数据则orderid为默认值1
            {
            }
            //检测信息
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Special] where  [SpecialName]=@SpecialName", new SqlParameter[] { new SqlParameter("@SpecialName", SpecialName) }) > 0)
            {
                Label1.Text = "专题名称重复";
                return;
            }
            // Specials have no parent, so both the name and the directory must be unique across
            // the whole table.
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Special] where  [SpecialDir]=@SpecialDir", new SqlParameter[] { new SqlParameter("@SpecialDir", SpecialDir) }) > 0)
            {
                Label2.Text = "专题目录重复";
                return;
            }

            // IsLocked, OrderID, IsElite and the current time are written into the SQL text, with
            // IsElite and the time inside quotes. The seven text fields go through parameters.
            string SQL = "insert into [renveNia_Special]([IsLocked],[OrderID],[SpecialName],[SpecialDir],[SpecialTemplate],"
            + "[SpecialPic],[Readme],[IsElite],[AddTime],[Keywords],[Description]) values("
            + IsLocked + "," + OrderID + ",@SpecialName,@SpecialDir,@SpecialTemplate,"
            + "@SpecialPic,@Readme,'" + IsElite + "','" + DateTime.Now + "',@Keywords,@Description)";

            SqlParameter[] Parameters = new SqlParameter[]
            {
                new SqlParameter("@SpecialName", SpecialName),
                new SqlParameter("@SpecialDir", SpecialDir),
                new SqlParameter("@SpecialTemplate", SpecialTemplate),
                new SqlParameter("@SpecialPic", SpecialPic),
                new SqlParameter("@Readme", Readme),
                new SqlParameter("@Keywords", Keywords),
                new SqlParameter("@Description", Description)
            };

            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, SQL, Parameters);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"专题添加\"操作成功！\\n');window.location.href='SpecialShow.aspx';</script>");
        }
    }
}
