/*
 * Edits an existing template file in /Template/ and can also rename it. On the first GET,
 * Page_Load loads the file named by the TemplateFile query value into the two text boxes. On
 * submit, Button1_Click takes the old name from that same query value and the new name from the
 * text box. If the names match, the content is written back under that name. Otherwise the new
 * name must have a dot, must not exist yet and must pass the extension test; then the new file is
 * written and the old one removed.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace renveNia.CMS
{
    public class admin_Info_TemplateModify : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox TemplateName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox TemplateContent;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();

            //初始模板信息
            if (!IsPostBack)
            {
                string TemplateFile = "";

                if (Request["TemplateFile"] != null)
                {
                    TemplateFile = Request["TemplateFile"].ToString();
                    //只能读取模板目录下的文件
                    if (!renveNia_Function.FileInFolder("/Template/", TemplateFile))
                    {
                        Label1.Text = "模板名称错误";
                        return;
                    }
                    TemplateName.Text = TemplateFile;
                    TemplateContent.Text = renveNia_Info.TemplateRead("/Template/" + TemplateFile);
                }
            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string TemplateFileOld = "";
            if (Request["TemplateFile"] != null)
            {
                TemplateFileOld = Request["TemplateFile"].ToString();
            }

            string TemplateDir = "/Template/";
            //获取当前修改的模板名称
            string TemplateName = this.TemplateName.Text.ToString();
            string TemplateContent = this.TemplateContent.Text.ToString();
            string TemplateExame = "";

            //新旧模板都只能在模板目录下
            if (!renveNia_Function.FileInFolder(TemplateDir, TemplateFileOld) | !renveNia_Function.FileInFolder(TemplateDir, TemplateName))
            {
                Label1.Text = "模板名称错误";
                return;
            }

            // The comparison is exact and case-sensitive, so changing only the letter case takes
            // the rename branch.
            if (String.Compare(TemplateFileOld, TemplateName) == 0)
            {
                //名称未变也只能保存为html、htm、shtml文件
                TemplateExame = TemplateName.Substring(TemplateName.LastIndexOf('.') + 1, TemplateName.Length - TemplateName.LastIndexOf('.') - 1);
                if (!(String.Compare(TemplateExame, "html") == 0 | String.Compare(TemplateExame, "htm") == 0 | String.Compare(TemplateExame, "shtml") == 0))
                {
                    Label1.Text = "模板名称错误";
                    return;
                }
                // Same name: the content is written back through TemplateAdd and nothing is
                // deleted.
                renveNia_Info.TemplateAdd(TemplateDir, TemplateName, TemplateContent);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
            }
            else
            {
                if (TemplateName.LastIndexOf('.') < 0)
                {
                    Label1.Text = "模板名称错误";
                    return;
                }
                //判断名称是否已经存在
                if (File.Exists(Server.MapPath(TemplateDir + TemplateName)))
                {
                    Label1.Text = "模板名称已经存在";
                    return;
                }

                TemplateExame = TemplateName.Substring(TemplateName.LastIndexOf('.') + 1, TemplateName.Length - TemplateName.LastIndexOf('.') - 1);

                if (String.Compare(TemplateExame, "html") == 0 | String.Compare(TemplateExame, "htm") == 0 | String.Compare(TemplateExame, "shtml") == 0)
                {
                    // The new file is written before the old one is deleted. If writing throws,
                    // the delete is never reached and the old template stays.
                    renveNia_Info.TemplateAdd(TemplateDir, TemplateName, TemplateContent);
                    renveNia_Function.FileDelete(TemplateDir + TemplateFileOld);
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
                }
                else
                {
                    Label1.Text = "模板名称错误";
                }
            }
        }
    }
}
