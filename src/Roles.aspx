<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.Roles" %>
<HTML>
	<HEAD>
		<title>Roles</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="Roles" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Roles</td></tr>
				<tr><td>
					<asp:DataList id="dlRoles" runat="server">
						<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "RoleName") %></ItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
