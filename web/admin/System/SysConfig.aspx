<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_System_SysConfig" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>网站设置</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div>当前位置：网站设置</div>
<p>网站设置</p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>网站名称：</td>
<td><asp:TextBox ID="SiteName" runat="server" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>关键字：</td>
<td><asp:TextBox ID="SiteKey" runat="server" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>网站描述：</td>
<td><asp:TextBox ID="SiteDes" runat="server" TextMode="MultiLine" Rows="3" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>生成文件后缀：</td>
<td><asp:DropDownList ID="FileSuffix" runat="server">
<asp:ListItem Value=".html">.html</asp:ListItem>
<asp:ListItem Value=".htm">.htm</asp:ListItem>
<asp:ListItem Value=".shtml">.shtml</asp:ListItem>
</asp:DropDownList></td>
</tr>
<tr>
<td>首页模板：</td>
<td id="sIndexTemplate" runat="server"></td>
</tr>
<tr>
<td>搜索模板：</td>
<td id="sSearchTemplate" runat="server"></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
