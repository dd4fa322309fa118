<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.Databases" %>
<HTML>
	<HEAD>
		<title>Databases</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="Databases" method="post" runat="server">
			<b>Databases</b>
			<asp:DataList id="dlDatabases" runat="server" OnItemCommand="OnItemCommand">
				<ItemTemplate>
					<asp:LinkButton id="lbtnDatabase" runat="server" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "name") %>' Text='<%# HttpUtility.HtmlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>'></asp:LinkButton>
				</ItemTemplate>
				<SelectedItemTemplate>
					<b><%# HttpUtility.HtmlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %></b>
				</SelectedItemTemplate>
			</asp:DataList>
			<br>
			<a href="newdatabase.aspx" target="MainFrame">New Database</a><br>
			<br>
			<b>Security</b><br>
			<asp:LinkButton id="lbtnLogins" runat="server" CommandArgument="Logins" OnCommand="btnClick">Logins</asp:LinkButton><br>
			<asp:LinkButton id="lbtnServerRoles" runat="server" CommandArgument="ServerRoles" OnCommand="btnClick">Server Roles</asp:LinkButton>
		</form>
	</body>
</HTML>
