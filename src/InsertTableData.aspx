<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.InsertTableData" %>
<HTML>
	<HEAD>
		<title>Insert Row</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="InsertTableData" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Insert Row</td></tr>
				<tr><td>
					<asp:DataList id="dlInsertData" runat="server" OnItemCreated="OnItemCreated">
						<ItemTemplate>
							<asp:Label id="lblColName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "COLUMN_NAME") %>'></asp:Label></td><td><%# GetDataType(DataBinder.Eval(Container.DataItem, "TYPE_NAME").ToString()) %></td><td>
							<asp:TextBox id="txtValue" runat="server" Text='<%# GetData(DataBinder.Eval(Container.DataItem, "TYPE_NAME").ToString(), DataBinder.Eval(Container.DataItem, "COLUMN_DEF").ToString()) %>'></asp:TextBox>
							<asp:Label id="lblDefault" runat="server" Visible="False" Text='<%# GetData(DataBinder.Eval(Container.DataItem, "TYPE_NAME").ToString(), DataBinder.Eval(Container.DataItem, "COLUMN_DEF").ToString()) %>'></asp:Label>
						</ItemTemplate>
					</asp:DataList>
					<asp:Button id="btnInsert" runat="server" Text="Insert" OnClick="btnInsert_Click"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
