<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="renveNia.CMS.admin_Info_InfoAdd" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加信息</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<div id="pLocation" runat="server"></div>
<table border="0" cellspacing="0" cellpadding="0">
<tr>
<td id="pTitle" runat="server"></td>
</tr>
</table>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>标题：</td>
<td><asp:TextBox ID="Title" runat="server" Columns="60"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" ErrorMessage="请填写标题" Display="Dynamic"></asp:RequiredFieldValidator></td>
</tr>
<tr id="IsDis3" runat="server">
<td>标题颜色：</td>
<td><asp:DropDownList ID="TitleColor" runat="server">
<asp:ListItem Value="unknown">默认</asp:ListItem>
<asp:ListItem Value="#FF0000">红色</asp:ListItem>
<asp:ListItem Value="#0000FF">蓝色</asp:ListItem>
<asp:ListItem Value="#008000">绿色</asp:ListItem>
<asp:ListItem Value="#FF6600">橙色</asp:ListItem>
<asp:ListItem Value="#000000">黑色</asp:ListItem>
</asp:DropDownList></td>
</tr>
<tr id="IsDis2" runat="server">
<td>审核：</td>
<td><asp:RadioButton ID="IsAudit1" runat="server" GroupName="IsAudit" Text="已审核" Checked="true" />
<asp:RadioButton ID="IsAudit2" runat="server" GroupName="IsAudit" Text="未审核" /></td>
</tr>
<tr id="IsDis1" runat="server">
<td>所属专题：</td>
<td id="sASpecialID" runat="server"></td>
</tr>
<tr id="IsDis4" runat="server">
<td>副标题：</td>
<td><asp:TextBox ID="SubTitle" runat="server" Columns="60"></asp:TextBox></td>
</tr>
<tr id="IsDis5" runat="server">
<td>图片：</td>
<td><asp:FileUpload ID="FileUpload1" runat="server" /></td>
</tr>
<tr id="IsDis6" runat="server">
<td>导读：</td>
<td><asp:TextBox ID="Intro" runat="server" TextMode="MultiLine" Rows="4" Columns="60"></asp:TextBox></td>
</tr>
<tr id="IsDis7" runat="server">
<td>内容：</td>
<td><FCKeditorV2:FCKeditor ID="Content" runat="server" /></td>
</tr>
<tr id="IsDis8" runat="server">
<td>附件：</td>
<td><asp:FileUpload ID="FileUpload2" runat="server" /></td>
</tr>
<tr id="IsDis9" runat="server">
<td>作者：</td>
<td><asp:TextBox ID="Author" runat="server"></asp:TextBox></td>
</tr>
<tr id="IsDis10" runat="server">
<td>来源：</td>
<td><asp:TextBox ID="CopyFrom" runat="server"></asp:TextBox></td>
</tr>
<tr id="IsDis14" runat="server">
<td>发布时间：</td>
<td><asp:TextBox ID="PubTime" runat="server"></asp:TextBox></td>
</tr>
<tr id="IsDis151" runat="server">
<td>关键字：</td>
<td><asp:TextBox ID="Keywords" runat="server" Columns="60"></asp:TextBox></td>
</tr>
<tr id="IsDis152" runat="server">
<td>描述：</td>
<td><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Rows="3" Columns="60"></asp:TextBox></td>
</tr>
<tr id="IsDis13" runat="server">
<td>评论：</td>
<td><asp:RadioButton ID="IsComment1" runat="server" GroupName="IsComment" Text="允许评论" Checked="true" />
<asp:RadioButton ID="IsComment2" runat="server" GroupName="IsComment" Text="不允许评论" /></td>
</tr>
<tr id="IsDis16" runat="server">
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
