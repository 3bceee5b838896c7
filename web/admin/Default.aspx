<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_Default" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>renveNia CMS 后台登录</title>
</head>
<body>
<form id="form1" runat="server">
<p>后台登录</p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>登录邮箱：</td>
<td><asp:TextBox ID="Email" runat="server"></asp:TextBox> <asp:Label ID="Label1" runat="server"></asp:Label></td>
</tr>
<tr>
<td>登录密码：</td>
<td><asp:TextBox ID="Password" runat="server" TextMode="Password"></asp:TextBox> <asp:Label ID="Label2" runat="server"></asp:Label></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:CheckBox ID="CheckBox1" runat="server" Text="记住登录邮箱" /></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
