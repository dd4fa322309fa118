<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.EditStoredProc" %>
<HTML>
	<HEAD>
		<title>Stored Procedure</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="EditStoredProc" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Stored Procedure</td></tr>
				<tr><td>
					<asp:TextBox id="txtSPText" runat="server" TextMode="MultiLine" Rows="15" Columns="80"></asp:TextBox><br>
					<asp:Button id="btnSave" runat="server" Text="Save" OnClick="btnSave_Click"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
