<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ChangePassword" %>
<HTML>
	<HEAD>
		<title>Change Password</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="ChangePassword" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Change Password</td></tr>
				<tr><td>
					<table>
						<tr><td>Current password</td><td><asp:TextBox id="txtCurPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
						<tr><td>New password</td><td><asp:TextBox id="txtNewPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
						<tr><td>Confirm password</td><td><asp:TextBox id="txtConPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
					</table>
					<asp:Button id="btnChange" runat="server" Text="Change" OnClick="btnChange_Click"></asp:Button>
					<asp:Button id="btnCancel" runat="server" Text="Cancel"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
