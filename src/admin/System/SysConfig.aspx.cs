/*
 * Reads and writes site-wide settings stored in /xml/Config.xml. On first load Page_Load fills the
 * name, keyword, description and file-suffix fields and builds two template drop-downs from the
 * stored values. Button1_Click writes all six values back and then regenerates the home page.
 */
namespace renveNia.CMS
{
    using System;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class admin_System_SysConfig : Page, IRequiresSessionState
    {
        protected Button Button1;
        protected HtmlForm form1;
        protected HtmlHead Head1;
        protected TextBox SiteDes;
        protected TextBox SiteKey;
        protected TextBox SiteName;
        protected DropDownList FileSuffix;
        protected HtmlTableCell sIndexTemplate;
        protected HtmlTableCell sSearchTemplate;

        protected void Button1_Click(object sender, EventArgs e)
        {
            string siteName = renveNia_Function.InputText(SiteName.Text.ToString());
            string siteKey = renveNia_Function.InputText(SiteKey.Text.ToString());
            string siteDes = renveNia_Function.InputText(SiteDes.Text.ToString());
            string fileSuffix = FileSuffix.SelectedValue.ToString();
            // The template choices are raw form fields rather than server controls, read under the
            // same names Page_Load passes to TemplateDrop. If either field is missing, ToString
            // throws before any setting is written.
            string indexTemplate = Request["IndexTemplate"].ToString();
            string searchTemplate = Request["SearchTemplate"].ToString();
            // Each key is written by its own XMLUpdate call, so a failure partway leaves the
            // earlier keys already changed.
            renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.SiteName", siteName);
            renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.SiteKey", siteKey);
            renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.SiteDes", siteDes);
            renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.FileSuffix", fileSuffix);
            renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.IndexTemplate", indexTemplate);
            renveNia_Function.XMLUpdate("/xml/Config.xml", "configuration.SearchTemplate", searchTemplate);
            // The home page is regenerated only after all six keys are saved, so it is built from
            // the new values.
            renveNia_Html.HtmlIndex();
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站设置更新成功！\\n');window.location.href='SysConfig.aspx';</script>");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
            if (!IsPostBack)
            {
                SiteName.Text = renveNia_Function.XMLRead("/xml/Config.xml", "configuration.SiteName");
                SiteKey.Text = renveNia_Function.XMLRead("/xml/Config.xml", "configuration.SiteKey");
                SiteDes.Text = renveNia_Function.XMLRead("/xml/Config.xml", "configuration.SiteDes");
                // Setting Text on a DropDownList selects the item whose value matches; a stored
                // value with no matching item makes this throw.
                FileSuffix.Text = renveNia_Function.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                sIndexTemplate.InnerHtml = renveNia_Info.TemplateDrop("IndexTemplate", renveNia_Function.XMLRead("/xml/Config.xml", "configuration.IndexTemplate"));
                sSearchTemplate.InnerHtml = renveNia_Info.TemplateDrop("SearchTemplate", renveNia_Function.XMLRead("/xml/Config.xml", "configuration.SearchTemplate"));
            }
        }
    }
}
