<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_ModifyPassword" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改密码</title>
<script type="text/javascript" src="skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div>当前位置：修改密码</div>
<p>修改密码</p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>旧密码：</td>
<td><asp:TextBox ID="oldPassword" runat="server" TextMode="Password"></asp:TextBox> <asp:Label ID="Label1" runat="server"></asp:Label></td>
</tr>
<tr>
<td>新密码：</td>
<td><asp:TextBox ID="Password1" runat="server" TextMode="Password"></asp:TextBox></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
