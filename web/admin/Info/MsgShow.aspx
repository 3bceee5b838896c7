<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_Info_MsgShow" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>留言管理</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div id="pLocation" runat="server">当前位置：留言管理</div>
<table border="0" cellspacing="0" cellpadding="0">
<tr>
<td id="pTitle" runat="server">留言管理</td>
</tr>
</table>
<table width="100%" border="0" cellspacing="0" cellpadding="0">
<tr>
<td id="show_content" runat="server"></td>
</tr>
</table>
<p><asp:Button ID="Button1" runat="server" Text="删除选中" OnClick="Button1_Click" /></p>
</form>
</body>
</html>
