<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="renveNia.CMS.admin_Info_LabelModify" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改标签</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div>当前位置：标签管理&nbsp;&gt;&gt;&nbsp;修改标签</div>
<p>修改标签&nbsp;&nbsp;<a href="LabelShow.aspx">返回上一级▲</a></p>
<table border="0" cellspacing="0" cellpadding="3">
<tr>
<td>标签名称：</td>
<td><asp:TextBox ID="LabelName" runat="server"></asp:TextBox> <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="LabelName" ErrorMessage="请填写标签名称" Display="Dynamic"></asp:RequiredFieldValidator> <asp:Label ID="Label1" runat="server"></asp:Label></td>
</tr>
<tr>
<td>标签内容：</td>
<td><asp:TextBox ID="LabelContent" runat="server" TextMode="MultiLine" Rows="15" Columns="80"></asp:TextBox></td>
</tr>
<tr>
<td>&nbsp;</td>
<td><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td>
</tr>
</table>
</form>
</body>
</html>
