<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.BrowseTable" %>
<HTML>
	<HEAD>
		<title>Query</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="BrowseTable" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Query</td></tr>
				<tr><td>
					<asp:TextBox id="txtSTMT" runat="server" TextMode="MultiLine" Rows="6" Columns="80"></asp:TextBox><br>
					<asp:Button id="btnRun" runat="server" Text="Run" OnClick="btnRun_Click"></asp:Button>
					<asp:DataGrid id="dgQueury" runat="server" CssClass="MainStyle" HeaderStyle-CssClass="TableHeader"></asp:DataGrid>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
