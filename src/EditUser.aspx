<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.EditUser" %>
<HTML>
	<HEAD>
		<title>User</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="EditUser" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">User</td></tr>
				<tr><td>
					User <b><%= m_sUserName %></b> Login <b><%= m_sLoginName %></b><br>
					Roles
					<asp:CheckBoxList id="lchkRoles" runat="server" OnSelectedIndexChanged="lchkRoles_SelectedIndexChanged"></asp:CheckBoxList>
					<asp:Button id="btnSave" runat="server" Text="Save" OnClick="btnSave_Click"></asp:Button>
					<asp:Button id="btnPermissions" runat="server" Text="Permissions" OnClick="btnPermissions_Click"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
