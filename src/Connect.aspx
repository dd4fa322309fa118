<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.Connect" %>
<HTML>
	<HEAD>
		<title>Connect</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="Connect" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="360" align="center">
				<tr><td class="WindowHeader" colspan="2">Connect to SQL Server</td></tr>
				<tr><td>Server</td><td><asp:TextBox id="txtServer" runat="server"></asp:TextBox></td></tr>
				<tr><td>Database</td><td><asp:TextBox id="txtCatalog" runat="server">master</asp:TextBox></td></tr>
				<tr><td>User</td><td><asp:TextBox id="txtUser" runat="server"></asp:TextBox></td></tr>
				<tr><td>Password</td><td><asp:TextBox id="txtPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
				<tr><td colspan="2" align="right"><asp:Button id="btnConnect" runat="server" Text="Connect" OnClick="btnConnect_Click"></asp:Button></td></tr>
			</table>
		</form>
	</body>
</HTML>
