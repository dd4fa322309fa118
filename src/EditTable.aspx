<%@ Page Language="C#" AutoEventWireup="false" Inherits="SqlEntManager.EditTable" %>
<HTML>
	<HEAD>
		<title>Design Table</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="EditTable" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Design Table</td></tr>
				<tr><td>
					<b><%= Server.HtmlEncode(Request["Table"]) %></b> <asp:TextBox id="txtTableName" runat="server" Visible="False"></asp:TextBox>
					<asp:DataList id="dlColumns" runat="server" OnItemCreated="OnItemCreated">
						<HeaderTemplate><b>Name</b></td><td><b>Type</b></td><td><b>Length</b></td><td><b>Precision</b></td><td><b>Scale</b></td><td><b>Nulls</b></td><td><b>Default</b></td><td><b>Identity</b></HeaderTemplate>
						<ItemTemplate>
							<asp:TextBox id="txtColName" runat="server" Columns="12" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>'></asp:TextBox></td><td>
							<asp:DropDownList id="cboType" runat="server" AutoPostBack="True" OnSelectedIndexChanged="OnDataTypeChange"></asp:DropDownList></td><td>
							<asp:TextBox id="txtLength" runat="server" Columns="4" Text='<%# DataBinder.Eval(Container.DataItem, "length") %>'></asp:TextBox></td><td>
							<asp:TextBox id="txtPrecision" runat="server" Columns="4" Text='<%# DataBinder.Eval(Container.DataItem, "precision") %>'></asp:TextBox></td><td>
							<asp:TextBox id="txtScale" runat="server" Columns="4" Text='<%# DataBinder.Eval(Container.DataItem, "scale") %>'></asp:TextBox></td><td>
							<asp:CheckBox id="chkNull" runat="server" Checked='<%# DataBinder.Eval(Container.DataItem, "nullable") %>'></asp:CheckBox></td><td>
							<asp:TextBox id="txtDefault" runat="server" Columns="8" Text='<%# DataBinder.Eval(Container.DataItem, "default") %>'></asp:TextBox></td><td>
							<asp:CheckBox id="chkIdentity" runat="server" AutoPostBack="True" OnCheckedChanged="OnIdentityClick" Checked='<%# DataBinder.Eval(Container.DataItem, "type").ToString().IndexOf("identity") > 0 %>'></asp:CheckBox>
						</ItemTemplate>
					</asp:DataList>
					<asp:Button id="btnSave" runat="server" Text="Save"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
