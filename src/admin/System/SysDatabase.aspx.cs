/*
 * Shows backup records from renveNia_System.DatabaseData() and then acts on the request. A backup
 * parameter calls DatabaseBackup() and alerts the result. A POSTed delID removes that backup
 * through DatabaseDel and redirects back.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace renveNia.CMS
{
	/// <summary>
	/// 备份数据库
	/// </summary>
	public partial class admin_System_SysDatabase : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			renveNia_Version.Copyright();
			show_content.InnerHtml=renveNia_System.DatabaseData();
			if(Request["backup"]!=null)
			{
				// A false result is reported to the user as a backup for the same day already
				// existing.
				if(renveNia_System.DatabaseBackup())
				{
					Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"创建数据库备份\"操作成功！\\n');window.location.href='SysDatabase.aspx';</script>");
				}
				else
				{
					Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，\"创建数据库备份\"操作失败！\\n已经存在有相同日期的备份(按天计算)，请先删除备份后在尝试备份！\\n');window.location.href='SysDatabase.aspx';</script>");
				}
			}
			//删除只从本页表单的POST提交
			if(Request.HttpMethod=="POST" && Request["delID"]!=null)
			{
				renveNia_System.DatabaseDel(Convert.ToInt32(Request["delID"].ToString()));
				Response.Redirect("SysDatabase.aspx");
			}
		}
	}
}
