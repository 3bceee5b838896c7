<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_Advert_BoardModify" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改广告位</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div>当前位置：广告管理&nbsp;&gt;&gt;&nbsp;修改广告位</div>
<p>修改广告位&nbsp;&nbsp;<a href="BoardShow.aspx">返回上一级▲</a></p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>广告位名称：</td>
<td><asp:TextBox ID="BoardName" runat="server"></asp:TextBox></td>
</tr>
<tr>
<td>显示方式：</td>
<td><asp:DropDownList ID="ShowType" runat="server">
<asp:ListItem Value="1">固定图片</asp:ListItem>
<asp:ListItem Value="2">层叠显示</asp:ListItem>
<asp:ListItem Value="3">交替更新</asp:ListItem>
<asp:ListItem Value="9">自定义广告</asp:ListItem>
</asp:DropDownList></td>
</tr>
<tr>
<td>宽度：</td>
<td><asp:TextBox ID="BoardWidth" runat="server" Columns="6"></asp:TextBox> 像素</td>
</tr>
<tr>
<td>高度：</td>
<td><asp:TextBox ID="BoardHeigh" runat="server" Columns="6"></asp:TextBox> 像素</td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
