/*
 * Adds a label from a two-field form. Button1_Click passes name and content through
 * renveNia_Function.InputText, refuses a name that already has a row in renveNia_Label, and
 * otherwise inserts one row and sends the browser to LabelShow.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FredCK.FCKeditorV2;
  
namespace renveNia.CMS
{ 
    public class admin_Info_LabelAdd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox LabelName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox LabelContent;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            renveNia_Version.Copyright();
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            string _LabelName = renveNia_Function.InputText(this.LabelName.Text.ToString());
            string _LabelContent = renveNia_Function.InputText(this.LabelContent.Text.ToString());
            // The count uses the same filtered name that is inserted below; a positive count shows
            // the duplicate-name message in Label1 and returns before any insert. The (int) cast
            // relies on count(*) returning an int.
            if ((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [renveNia_Label] where  [LabelName]='" + _LabelName + "'")>0)
            {
                this.Label1.Text = "已经存在标签名称";
                return;
            }
            string SQLSP = "insert into [renveNia_Label]("
                      + "LabelName,"
                      + "LabelContent"
                      + ") values('"
                      + _LabelName
                      + "','"
                      + _LabelContent
                      + "')";
            renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text, SQLSP);
            // The redirect runs in the browser after the alert, inside this response, rather than
            // through Response.Redirect.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加标签\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");
        }
    }
}
