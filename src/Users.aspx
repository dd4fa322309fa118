<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.Users" %>
<HTML>
	<HEAD>
		<title>Users</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="Users" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Users</td></tr>
				<tr><td>
					<asp:DataList id="dlUsers" runat="server" Width="100%">
						<HeaderTemplate><b>Name</b></td><td><b>Login</b></td><td><b>Role</b></HeaderTemplate>
						<ItemTemplate>
							<asp:HyperLink runat="server" NavigateUrl='<%# "EditUser.aspx?user=" + HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "UserName").ToString()) %>' Text='<%# DataBinder.Eval(Container.DataItem, "UserName") %>'></asp:HyperLink>
							</td><td><%# DataBinder.Eval(Container.DataItem, "LoginName") %></td><td><%# DataBinder.Eval(Container.DataItem, "GroupName") %>
						</ItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
