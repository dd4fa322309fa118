<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ServerRoles" %>
<HTML>
	<HEAD>
		<title>Server Roles</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="ServerRoles" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Server Roles</td></tr>
				<tr><td>
					<asp:DataList id="dlRoles" runat="server" Width="100%">
						<HeaderTemplate><b>Role</b></td><td><b>Description</b></HeaderTemplate>
						<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "ServerRole") %></td><td><%# DataBinder.Eval(Container.DataItem, "Description") %></ItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
