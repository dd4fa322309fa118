<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.NewLogin" %>
<HTML>
	<HEAD>
		<title>New Login</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="NewLogin" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">New Login</td></tr>
				<tr><td>
					<table>
						<tr><td>Name</td><td><asp:TextBox id="txtLoginName" runat="server"></asp:TextBox></td></tr>
						<tr><td>Password</td><td><asp:TextBox id="txtNewPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
						<tr><td>Confirm password</td><td><asp:TextBox id="txtConPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
						<tr><td>Default database</td><td><asp:DropDownList id="cboDBNames" runat="server" DataTextField="DATABASE_NAME" DataValueField="DATABASE_NAME" OnSelectedIndexChanged="cboDBNames_SelectedIndexChanged"></asp:DropDownList></td></tr>
						<tr><td>Language</td><td><asp:DropDownList id="cboLanguages" runat="server" DataTextField="name" DataValueField="name" OnSelectedIndexChanged="cboLanguages_SelectedIndexChanged"></asp:DropDownList></td></tr>
						<tr><td valign="top">Server roles</td><td><asp:CheckBoxList id="chkRoles" runat="server" DataTextField="ServerRole" DataValueField="ServerRole" OnSelectedIndexChanged="chkRoles_SelectedIndexChanged"></asp:CheckBoxList></td></tr>
					</table>
					<asp:Button id="btnSaveLogin" runat="server" Text="Save" OnClick="btnSaveLogin_Click"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
