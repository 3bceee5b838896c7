/*
 * Lists admin accounts by rendering renveNia_System.AdminData() into show_content, then acts on
 * the request. A POSTed delID deletes that account and redirects back. Any request carrying
 * defaultID resets that account's password to the hashed default, then alerts and reloads the
 * page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace renveNia.CMS
{
	/// <summary>
	/// 管理后台帐号
	/// </summary>
	public partial class admin_System_AdminShow : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			renveNia_Version.Copyright();
			show_content.InnerHtml=renveNia_System.AdminData();

			//删除只从本页表单的POST提交
			if(Request.HttpMethod=="POST" && Request["delID"]!=null)
			{
				// Convert.ToInt32 lets only an integer into the SQL text; a non-numeric delID
				// throws instead of running the delete.
				string sqlText="delete from [renveNia_Admin] where [AdminID]=" + Convert.ToInt32(Request["delID"].ToString());
				renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,CommandType.Text,sqlText);
				Response.Redirect("AdminShow.aspx");
			}

			if(Request["defaultID"]!=null)
			{
				renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString,CommandType.Text,"update  [renveNia_Admin] set [Password]='" + renveNia_Function.MD5("123456") + "'  where [AdminID]=" + Convert.ToInt32(Request["defaultID"].ToString()));
				Response.Write("<script language='javascript'>alert('所操作帐号密码初始化为\"123456\"成功！');window.location.href='AdminShow.aspx';</script>");
			}
		}
	}
}
