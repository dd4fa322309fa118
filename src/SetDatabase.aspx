<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.SetDatabase" %>
<%@ Register TagPrefix="uc" TagName="Tables" Src="ucTables.ascx" %>
<%@ Register TagPrefix="uc" TagName="Views" Src="ucviews.ascx" %>
<%@ Register TagPrefix="uc" TagName="StoredProcs" Src="ucStoredProcs.ascx" %>
<HTML>
	<HEAD>
		<title>Database</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="SetDatabase" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Database</td></tr>
				<tr><td>
					<a href="ListTables.aspx">Tables</a> | <a href="NewTable.aspx">New Table</a> | <a href="ListViews.aspx">Views</a> |
					<a href="ListStoredProcs.aspx">Stored Procedures</a> | <a href="BrowseTable.aspx">Query</a> | <a href="Users.aspx">Users</a> |
					<a href="Roles.aspx">Roles</a> | <a href="DatabaseProperties.aspx">Properties</a>
					<table width="100%"><tr valign="top">
						<td><uc:Tables id="ucTables" runat="server"></uc:Tables></td>
						<td><uc:Views id="ucViews" runat="server"></uc:Views></td>
						<td><uc:StoredProcs id="ucStoredProcs" runat="server"></uc:StoredProcs></td>
					</tr></table>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
