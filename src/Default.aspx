<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.Default" %>
<HTML>
	<HEAD>
		<title>SQL Server Enterprise Manager</title>
	</HEAD>
	<frameset cols="220,*">
		<frame name="LeftFrame" src="Databases.aspx">
		<frame name="MainFrame" src="SetDatabase.aspx">
	</frameset>
</HTML>
