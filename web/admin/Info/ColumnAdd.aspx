<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="renveNia.CMS.admin_Info_ColumnAdd" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加栏目</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<div>当前位置：网站栏目&nbsp;&gt;&gt;&nbsp;添加栏目</div>
<p>添加栏目&nbsp;&nbsp;<a href="ColumnShow.aspx">返回上一级▲</a></p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>栏目类型：</td>
<td><asp:DropDownList ID="ColumnType" runat="server">
<asp:ListItem Value="1">频道(链接到第一个下级栏目)</asp:ListItem>
<asp:ListItem Value="2" Selected="True">文章列表</asp:ListItem>
<asp:ListItem Value="3">单页</asp:ListItem>
<asp:ListItem Value="4">外部链接</asp:ListItem>
</asp:DropDownList></td>
</tr>
<tr>
<td>上级栏目：</td>
<td id="sParentID" runat="server"></td>
</tr>
<tr>
<td>栏目名称：</td>
<td><asp:TextBox ID="ColumnName" runat="server"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ColumnName" ErrorMessage="请填写栏目名称" Display="Dynamic"></asp:RequiredFieldValidator> <asp:Label ID="Label1" runat="server"></asp:Label></td>
</tr>
<tr>
<td>栏目目录：</td>
<td><asp:TextBox ID="ColumnDir" runat="server"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ColumnDir" ErrorMessage="请填写栏目目录" Display="Dynamic"></asp:RequiredFieldValidator> <asp:Label ID="Label2" runat="server"></asp:Label></td>
</tr>
<tr>
<td>栏目模板：</td>
<td id="sColumnTemplate" runat="server"></td>
</tr>
<tr>
<td>信息模板：</td>
<td id="sInfoTemplate" runat="server"></td>
</tr>
<tr>
<td>信息项：</td>
<td id="sColumnItem" runat="server"></td>
</tr>
<tr>
<td>栏目图片：</td>
<td><asp:FileUpload ID="FileUpload1" runat="server" /></td>
</tr>
<tr>
<td>栏目说明：</td>
<td><FCKeditorV2:FCKeditor ID="Readme" runat="server" /></td>
</tr>
<tr>
<td>关键字：</td>
<td><asp:TextBox ID="Keywords" runat="server" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>描述：</td>
<td><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Rows="3" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>外部链接：</td>
<td><asp:TextBox ID="ExtLink" runat="server" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
