<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.NewTable" %>
<HTML>
	<HEAD>
		<title>New Table</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="NewTable" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">New Table</td></tr>
				<tr><td>
					Table name <asp:TextBox id="txtTableName" runat="server"></asp:TextBox>
					<asp:Button id="btnSave" runat="server" Text="Save" OnClick="btnSave_Click"></asp:Button>
					<asp:DataList id="dlFields" runat="server">
						<HeaderTemplate>
							<b>Key</b></td><td><b>Name</b></td><td><b>Type</b></td><td><b>Length</b></td><td><b>Precision</b></td><td><b>Scale</b></td><td><b>Nulls</b></td><td><b>Default</b></td><td><b>Identity</b></td><td><b>Seed</b></td><td><b>Increment</b></td></tr><tr><td>
							<asp:CheckBox id="chkPKFR" runat="server"></asp:CheckBox></td><td>
							<asp:TextBox id="txtNameFR" runat="server" Columns="12"></asp:TextBox></td><td>
							<asp:DropDownList id="cboTypeFR" runat="server" DataSource="<%# GetDataTypes() %>" DataTextField="name" DataValueField="xtype" AutoPostBack="True" OnSelectedIndexChanged="OnDataTypeChange"></asp:DropDownList></td><td>
							<asp:TextBox id="txtLengthFR" runat="server" Columns="4"></asp:TextBox></td><td>
							<asp:TextBox id="txtPrecisionFR" runat="server" Columns="4"></asp:TextBox></td><td>
							<asp:TextBox id="txtScaleFR" runat="server" Columns="4"></asp:TextBox></td><td>
							<asp:CheckBox id="chkNullFR" runat="server"></asp:CheckBox></td><td>
							<asp:TextBox id="txtDefaultFR" runat="server" Columns="8"></asp:TextBox></td><td>
							<asp:CheckBox id="chkIdentityFR" runat="server" AutoPostBack="True" OnCheckedChanged="OnIdentityClick"></asp:CheckBox></td><td>
							<asp:TextBox id="txtSeedFR" runat="server" Columns="3" Enabled="False">1</asp:TextBox></td><td>
							<asp:TextBox id="txtIncrementFR" runat="server" Columns="3" Enabled="False">1</asp:TextBox>
						</HeaderTemplate>
						<ItemTemplate>
							<asp:CheckBox id="chkPK" runat="server"></asp:CheckBox></td><td>
							<asp:TextBox id="txtColName" runat="server" Columns="12"></asp:TextBox></td><td>
							<asp:DropDownList id="cboType" runat="server" DataSource="<%# GetDataTypes() %>" DataTextField="name" DataValueField="xtype" AutoPostBack="True" OnSelectedIndexChanged="OnDataTypeChange"></asp:DropDownList></td><td>
							<asp:TextBox id="txtLength" runat="server" Columns="4"></asp:TextBox></td><td>
							<asp:TextBox id="txtPrecision" runat="server" Columns="4"></asp:TextBox></td><td>
							<asp:TextBox id="txtScale" runat="server" Columns="4"></asp:TextBox></td><td>
							<asp:CheckBox id="chkNull" runat="server" Checked="True"></asp:CheckBox></td><td>
							<asp:TextBox id="txtDefault" runat="server" Columns="8"></asp:TextBox>
						</ItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
