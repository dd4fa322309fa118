<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.EditView" %>
<HTML>
	<HEAD>
		<title>View</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="EditView" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">View</td></tr>
				<tr><td>
					<asp:TextBox id="txtView" runat="server" TextMode="MultiLine" Rows="15" Columns="80"></asp:TextBox><br>
					<asp:Button id="btnSave" runat="server" Text="Save" OnClick="btnSave_Click"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
