<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.NewDatabase" %>
<HTML>
	<HEAD>
		<title>New Database</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="NewDatabase" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">New Database</td></tr>
				<tr><td>
					<table>
						<tr><td>Name</td><td><asp:TextBox id="txtDBName" runat="server"></asp:TextBox></td></tr>
						<tr><td>Data file folder</td><td><asp:TextBox id="txtDataFile" runat="server">C:\MSSQL\Data</asp:TextBox></td></tr>
						<tr><td>Log file folder</td><td><asp:TextBox id="txtLogFile" runat="server">C:\MSSQL\Data</asp:TextBox></td></tr>
						<tr><td>Initial size (MB)</td><td><asp:TextBox id="txtInitSize" runat="server">1</asp:TextBox></td></tr>
						<tr><td colspan="2"><asp:CheckBox id="chkAutoGrow" runat="server" Text="Automatically grow file" Checked="True"></asp:CheckBox></td></tr>
						<tr><td><asp:RadioButton id="radInMB" runat="server" GroupName="Growth" Text="In megabytes"></asp:RadioButton></td><td><asp:TextBox id="txtInMB" runat="server">1</asp:TextBox></td></tr>
						<tr><td><asp:RadioButton id="radInPercent" runat="server" GroupName="Growth" Text="By percent" Checked="True"></asp:RadioButton></td><td><asp:TextBox id="txtInPercent" runat="server">10</asp:TextBox></td></tr>
						<tr><td><asp:RadioButton id="radUnRestricted" runat="server" GroupName="MaxSize" Text="Unrestricted file growth" Checked="True"></asp:RadioButton></td><td></td></tr>
						<tr><td><asp:RadioButton id="radRestrict" runat="server" GroupName="MaxSize" Text="Restrict file growth (MB)"></asp:RadioButton></td><td><asp:TextBox id="txtMaxSize" runat="server"></asp:TextBox></td></tr>
					</table>
					<asp:Button id="btnSave" runat="server" Text="Save" OnClick="btnSave_Click"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
