/*
 * Handles the add-account form: on submit it checks the page validators, rejects an email already
 * present in renveNia_Admin, and otherwise inserts a non-system row with an empty Purview. It then
 * shows a success alert and sends the browser to AdminShow.aspx. The email passes through
 * renveNia_Function.InputText and the password through renveNia_Function.MD5 before either is used
 * in SQL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace renveNia.CMS
{
	/// <summary>
	/// 添加新账号
	/// </summary>
	public partial class admin_System_AdminAdd : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			renveNia_Version.Copyright();
		}

		protected void Button1_Click(object sender, EventArgs e)
		{
			// Stops when any validator on the form has failed, so the server-side checks still
			// hold without client script.
			if(!Page.IsValid)
			{
				return;
			}
			int IsSystem=0;//普通帐号管理
			string Email=renveNia_Function.InputText(this.Email.Text.ToString());
			string Password=renveNia_Function.MD5(this.Password1.Text.ToString());
			string Purview="";

			// The check compares the processed Email, which is the same value inserted below; the
			// (int) cast depends on count(*) returning an int.
			if((int)renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,CommandType.Text,"select count(*) from [renveNia_Admin] where [Email]=@Email",new SqlParameter[]{new SqlParameter("@Email",Email)})>0)
			{
				Label1.Text="登录邮箱已经存在，你重新输入!";
				return;
			}

			string sqlText="insert into [renveNia_Admin]([IsSystem],[Email],[Password],[Purview],[LoginIP],[LoginTime]) values(@IsSystem,@Email,@Password,@Purview,@LoginIP,@LoginTime)";
			// LoginIP and LoginTime are filled with the creating request's client address and the
			// current server time as a string.
			SqlParameter[] parameters=new SqlParameter[]{
				new SqlParameter("@IsSystem",IsSystem),
				new SqlParameter("@Email",Email),
				new SqlParameter("@Password",Password),
				new SqlParameter("@Purview",Purview),
				new SqlParameter("@LoginIP",renveNia_Function.GetClientIP()),
				new SqlParameter("@LoginTime",DateTime.Now.ToString())
			};
			renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,CommandType.Text,sqlText,parameters);
			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加帐号\"操作成功！\\n');window.location.href='AdminShow.aspx';</script>");
		}
	}
}
