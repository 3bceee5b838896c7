<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="renveNia.CMS.admin_Info_InfoPage" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>单页更新</title>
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
<td><asp:TextBox ID="Title" runat="server" Columns="60"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" ErrorMessage="请填写标题" Display="Dynamic"></asp:RequiredFieldValidator><asp:Label ID="InfoID" runat="server" Text="0" Visible="false"></asp:Label></td>
</tr>
<tr id="IsDis5" runat="server">
<td>图片：</td>
<td><asp:FileUpload ID="FileUpload1" runat="server" /> 原图片：<asp:Label ID="OldInfoPic" runat="server"></asp:Label></td>
</tr>
<tr id="IsDis6" runat="server">
<td>导读：</td>
<td><asp:TextBox ID="Intro" runat="server" TextMode="MultiLine" Rows="4" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>内容：</td>
<td><FCKeditorV2:FCKeditor ID="Content" runat="server" /></td>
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
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
