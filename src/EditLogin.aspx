<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.EditLogin" %>
<HTML>
	<HEAD>
		<title>Edit Login</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="EditLogin" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Edit Login</td></tr>
				<tr><td>
					<table>
						<tr><td>Name</td><td><asp:TextBox id="txtLoginName" runat="server" ReadOnly="True"></asp:TextBox></td></tr>
						<tr><td>Default database</td><td><asp:DropDownList id="cboDBNames" runat="server" DataTextField="DATABASE_NAME" DataValueField="DATABASE_NAME" OnSelectedIndexChanged="cboDBNames_SelectedIndexChanged"></asp:DropDownList></td></tr>
						<tr><td>Language</td><td><asp:DropDownList id="cboLanguages" runat="server" DataTextField="name" DataValueField="name" OnSelectedIndexChanged="cboLanguages_SelectedIndexChanged"></asp:DropDownList></td></tr>
						<tr><td valign="top">Server roles</td><td><asp:CheckBoxList id="chkRoles" runat="server" DataTextField="ServerRole" DataValueField="ServerRole"></asp:CheckBoxList></td></tr>
					</table>
					<asp:Button id="btnSaveLogin" runat="server" Text="Save" OnClick="btnSaveLogin_Click"></asp:Button>
					<asp:Button id="btnChngPassword" runat="server" Text="Change Password"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
