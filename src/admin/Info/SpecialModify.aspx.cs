/*
 * Loads one special row into an edit form and, on submit, checks that no other special uses its
 * name or directory. It then stores an optional new picture and writes the row back. The current
 * picture path is kept in a label between the first load and the postback, so it can be reused or
 * deleted. The first failed check returns with a message, so the update runs only after all checks
 * pass, and the browser then returns to the same page of SpecialShow.aspx.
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
using FredCK.FCKeditorV2;
  
namespace renveNia.CMS
{ 
    public class admin_Info_SpecialModify : System.Web.UI.Page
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
        protected FCKeditor Readme;
        protected FileUpload FileUpload1;
        /// <summary>
        /// Carries the stored picture path across the postback.
        /// </summary>
        protected Label OldSpecialPic;
        protected TextBox Keywords;
        protected TextBox Description;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright(); 
            // Filled only on the first load, so a postback keeps the edited values.
            if (!IsPostBack)
            {
                int SpecialID = renveNia_Function.RequestIsNumber("SpecialID");
                SqlDataReader rs = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select * from [renveNia_Special] where [SpecialID]=" + SpecialID + "");
                // With no matching row the form stays empty and OldSpecialPic stays blank.
                if (rs.Read())
                {
                    this.SpecialName.Text = renveNia_Function.OutputText(rs["SpecialName"].ToString()); 
                    this.SpecialDir.Text = renveNia_Function.OutputText(rs["SpecialDir"].ToString()); 
                    // The template list is written as markup, so its selection comes back as a raw
                    // form field named SpecialTemplate.
                    this.sSpecialTemplate.InnerHtml = renveNia_Info.TemplateDrop("SpecialTemplate", rs["SpecialTemplate"].ToString());
                    this.Readme.Value = renveNia_Function.OutputText(rs["Readme"].ToString());
                    this.Keywords.Text = renveNia_Function.OutputText(rs["Keywords"].ToString());
                    this.Description.Text = renveNia_Function.OutputText(rs["Description"].ToString());
                    this.OldSpecialPic.Text = rs["SpecialPic"].ToString();
                }
                rs.Close();
                rs.Dispose();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int SpecialID = renveNia_Function.RequestIsNumber("SpecialID");
            // The list page number is kept so the final redirect returns to the page the edit
            // started from.
            int Page = renveNia_Function.RequestIsNumber("Page");
            string _SpecialName = renveNia_Function.InputText(this.SpecialName.Text.ToString());
            string _SpecialDir = renveNia_Function.InputText(this.SpecialDir.Text.ToString()); 
            string _SpecialPic = "";
            string _Readme = renveNia_Function.InputText(this.Readme.Value.ToString());
            // Read straight from the posted form, and a missing field throws on ToString.
            string _SpecialTemplate = Request["SpecialTemplate"].ToString();
            string _Keywords = renveNia_Function.InputText(this.Keywords.Text.ToString());
            string _Description = renveNia_Function.InputText(this.Description.Text.ToString());
            string _OldSpecialPic = this.OldSpecialPic.Text.ToString();
            // Specials have no parent, so the name must be unique across all other specials. The
            // directory check below uses the same rule and reports through Label2.
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Special] where [SpecialID]<>" + SpecialID + " and  [SpecialName]='" + _SpecialName + "'")>0)
            {
                this.Label1.Text = "专题名称重复";
                return;
            }
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Special] where [SpecialID]<>" + SpecialID + " and  [SpecialDir]='" + _SpecialDir + "'") > 0)
            {
                this.Label2.Text = "专题目录重复";
                return;
            }
            if (this.FileUpload1.HasFile)
            {
                // A disallowed file type returns before any file or row changes.
                if (!renveNia_Function.FileTypeAllow(this.FileUpload1.FileName, renveNia_Function.PicTypes))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n专题图片只能是jpg、jpeg、gif、png、bmp格式！\\n');</script>");
                    return;
                }
                try
                {
                    // The old picture is deleted only after the new file is saved under
                    // /UploadFile/SpecialFile/, so a failed save leaves it in place. Any exception
                    // here returns before the update.
                    _SpecialPic = "/UploadFile/SpecialFile/" + renveNia_Function.GetDateName(this.FileUpload1.FileName);
                    this.FileUpload1.SaveAs(Server.MapPath(_SpecialPic));
                    this.FileUpload1.Dispose();
                    renveNia_Function.FileDelete(_OldSpecialPic);
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n专题图片上传失败！\\n');</script>");
                    return;
                }
            }
            else
            {
                // Without an upload the existing path is written back unchanged.
                _SpecialPic = _OldSpecialPic;
            }
            // Only the template is bound as a parameter. The other text values are placed between
            // quotes after passing through InputText above.
            string SQLSP = "update [renveNia_Special] set "
                       + "["
                       + "SpecialName"
                       + "]='"
                       + _SpecialName
                       + "',["
                       + "SpecialDir"
                       + "]='"
                       + _SpecialDir
                       + "',["
                       + "SpecialTemplate"
                       + "]=@SpecialTemplate,["
                       + "SpecialPic"
                       + "]='"
                       + _SpecialPic
                       + "',["
                       + "Readme"
                       + "]='"
                       + _Readme
                       + "',["
                       + "Keywords"
                       + "]='"
                       + _Keywords
                       + "',["
                       + "Description"
                       + "]='"
                       + _Description
                       + "' where [SpecialID]="
                       + SpecialID
                       + ""
                       + "";
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, SQLSP, new SqlParameter[] { new SqlParameter("@SpecialTemplate", _SpecialTemplate) });
            // The alert and the return to the saved page of the special list run as script in the
            // browser.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"专题修改\"操作成功！\\n');window.location.href='SpecialShow.aspx?page=" + Page + "';</script>");
        }
    }
}
