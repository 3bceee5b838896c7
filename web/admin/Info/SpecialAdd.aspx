<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="renveNia.CMS.admin_Info_SpecialAdd" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加专题</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<div>当前位置：网站专题&nbsp;&gt;&gt;&nbsp;添加专题</div>
<p>添加专题&nbsp;&nbsp;<a href="SpecialShow.aspx">返回上一级▲</a></p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>专题名称：</td>
<td><asp:TextBox ID="SpecialName" runat="server"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SpecialName" ErrorMessage="请填写专题名称" Display="Dynamic"></asp:RequiredFieldValidator> <asp:Label ID="Label1" runat="server"></asp:Label></td>
</tr>
<tr>
<td>专题目录：</td>
<td><asp:TextBox ID="SpecialDir" runat="server"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="SpecialDir" ErrorMessage="请填写专题目录" Display="Dynamic"></asp:RequiredFieldValidator> <asp:Label ID="Label2" runat="server"></asp:Label></td>
</tr>
<tr>
<td>专题模板：</td>
<td id="sSpecialTemplate" runat="server"></td>
</tr>
<tr>
<td>专题图片：</td>
<td><asp:FileUpload ID="FileUpload1" runat="server" /></td>
</tr>
<tr>
<td>专题说明：</td>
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
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
