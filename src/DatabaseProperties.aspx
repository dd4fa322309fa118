<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.DatabaseProperties" %>
<HTML>
	<HEAD>
		<title>Database Properties</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="DatabaseProperties" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Database Properties</td></tr>
				<tr><td>
					<asp:ImageButton id="ibtnDropDatabase" runat="server" ImageUrl="images/drop.gif" AlternateText="Drop Database" ImageAlign="Right"></asp:ImageButton>
					<% if (alDBProps.Count == 6) { %>
					<table>
						<tr><td>Name</td><td><%= alDBProps[0] %></td></tr>
						<tr><td>Size</td><td><%= alDBProps[1] %></td></tr>
						<tr><td>Owner</td><td><%= alDBProps[2] %></td></tr>
						<tr><td>Created</td><td><%= alDBProps[3] %></td></tr>
						<tr><td>Data file size</td><td><%= alDBProps[4] %></td></tr>
						<tr><td>Maximum size</td><td><%= alDBProps[5] %></td></tr>
					</table>
					<% } %>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
