<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="renveNia.CMS.admin_Info_TemplateModify" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改模板</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div>当前位置：模板管理&nbsp;&gt;&gt;&nbsp;修改模板</div>
<p>修改模板&nbsp;&nbsp;<a href="TemplateShow.aspx">返回上一级▲</a></p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>模板名称：</td>
<td><asp:TextBox ID="TemplateName" runat="server"></asp:TextBox> (如 list.html) <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TemplateName" ErrorMessage="请填写模板名称" Display="Dynamic"></asp:RequiredFieldValidator> <asp:Label ID="Label1" runat="server"></asp:Label></td>
</tr>
<tr>
<td>模板内容：</td>
<td><asp:TextBox ID="TemplateContent" runat="server" TextMode="MultiLine" Rows="25" Columns="100"></asp:TextBox></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
