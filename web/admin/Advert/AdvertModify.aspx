<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_Advert_AdvertModify" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改广告</title>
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
<td>广告位：</td>
<td><asp:Label ID="sBoardName" runat="server"></asp:Label></td>
</tr>
<tr>
<td>广告名称：</td>
<td><asp:TextBox ID="AdvertName" runat="server"></asp:TextBox></td>
</tr>
<tr>
<td>广告图片：</td>
<td><asp:FileUpload ID="FileUpload1" runat="server" /> 原图片：<asp:Label ID="OldAdvertPic" runat="server"></asp:Label></td>
</tr>
<tr>
<td>链接网址：</td>
<td><asp:TextBox ID="NavigateUrl" runat="server" Columns="60"></asp:TextBox></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
