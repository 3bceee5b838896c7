<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_Info_InfoIndex" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>信息管理</title>
<script type="text/javascript" src="../skin/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div>当前位置：信息管理</div>
<p>信息管理&nbsp;&nbsp;<a href="InfoIndex.aspx?create=1">生成全站</a></p>
<table width="100%" border="0" cellspacing="0" cellpadding="0">
<tr>
<td id="show_content" runat="server"></td>
</tr>
</table>
</form>
</body>
</html>
