<%@ Page Language="C#" AutoEventWireup="true" Inherits="renveNia.CMS.admin_SecurityUpdate" %>
