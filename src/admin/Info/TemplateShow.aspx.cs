/*
 * Lists the template files and handles two query actions on them: delFile deletes a file and
 * CopyFile duplicates one under a "Copy_" prefix. Both first require the name to pass FileInFolder
 * for /Template/. Both end by sending the browser back to this page, so the list reflects the
 * change.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace renveNia.CMS
{
    public class admin_Info_TemplateShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlTableCell show_content;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();

            // The list is built before any delete or copy in the same request, which is why both
            // actions reload the page afterwards.
            show_content.InnerHtml = renveNia_Info.TemplateList();

            //删除模板
            if (Request["delFile"] != null)
            {
                //只能删除模板目录下的文件
                if (!renveNia_Function.FileInFolder("/Template/", Request["delFile"].ToString()))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板名称错误！\\n');window.location.href='TemplateShow.aspx';</script>");
                    return;
                }
                renveNia_Function.FileDelete("/Template/" + Request["delFile"].ToString());
                // Response.Redirect ends the response, so a request that carries both delFile and
                // CopyFile performs only the delete.
                Response.Redirect("TemplateShow.aspx");
            }

            //复制模板
            if (Request["CopyFile"] != null)
            {
                string TemplateFile = "";

                if (Request["CopyFile"] != null)
                {
                    TemplateFile = Request["CopyFile"].ToString();
                }

                string TemplateDir = "";
                string TemplateName = "";
                string TemplateContent = "";

                TemplateDir = "/Template/";
                //只能复制模板目录下的文件
                if (!renveNia_Function.FileInFolder(TemplateDir, TemplateFile))
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板名称错误！\\n');window.location.href='TemplateShow.aspx';</script>");
                    return;
                }
                // The copy sits beside the source with a prefix, so "index.html" becomes
                // "Copy_index.html" in the same directory.
                TemplateName = "Copy_" + TemplateFile;
                TemplateContent = renveNia_Info.TemplateRead("/Template/" + TemplateFile);

                renveNia_Info.TemplateAdd(TemplateDir, TemplateName, TemplateContent);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板复制成功！\\n');window.location.href='TemplateShow.aspx';</script>");
            }
        }
    }
}
