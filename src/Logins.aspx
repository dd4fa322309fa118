<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.Logins" %>
<HTML>
	<HEAD>
		<title>Logins</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="Logins" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Logins</td></tr>
				<tr><td>
					<a href="NewLogin.aspx">New Login</a>
					<asp:DataList id="dlLogins" runat="server" Width="100%">
						<HeaderTemplate><b>Name</b></td><td><b>Default Database</b></td><td><b>Language</b></HeaderTemplate>
						<ItemTemplate>
							<asp:HyperLink runat="server" NavigateUrl='<%# "EditLogin.aspx?LoginName=" + HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "LoginName").ToString()) %>' Text='<%# DataBinder.Eval(Container.DataItem, "LoginName") %>'></asp:HyperLink>
							</td><td><%# DataBinder.Eval(Container.DataItem, "DefDBName") %></td><td><%# DataBinder.Eval(Container.DataItem, "DefLangName") %>
						</ItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
