<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.TableProperties" %>
<HTML>
	<HEAD>
		<title>Table Properties</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="TableProperties" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Table Properties</td></tr>
				<tr><td>
					<asp:ImageButton id="ibtnDropTable" runat="server" ImageUrl="images/drop.gif" AlternateText="Drop Table" ImageAlign="Right" OnClick="ibtnDropTable_Click"></asp:ImageButton>
					<b><%= Server.HtmlEncode(Request["Table"]) %></b> Owner: <%= FetchTableOwner() %> Created: <%= FetchTableCreation() %>
					<asp:DataList id="dlTableProps" runat="server" Width="100%">
						<HeaderTemplate><b>Key</b></td><td><b>Name</b></td><td><b>Type</b></td><td><b>Length</b></td><td><b>Nulls</b></td><td><b>Identity</b></td><td><b>Default</b></HeaderTemplate>
						<ItemTemplate><%# FetchPKImage(DataBinder.Eval(Container.DataItem, "COLUMN_NAME").ToString()) %></td><td><%# DataBinder.Eval(Container.DataItem, "COLUMN_NAME") %></td><td><%# GetDataType(DataBinder.Eval(Container.DataItem, "TYPE_NAME").ToString()) %></td><td><%# DataBinder.Eval(Container.DataItem, "LENGTH") %></td><td><%# FetchNullImage(DataBinder.Eval(Container.DataItem, "NULLABLE").ToString()) %></td><td><%# FetchIDImage(DataBinder.Eval(Container.DataItem, "TYPE_NAME").ToString()) %></td><td><%# DataBinder.Eval(Container.DataItem, "COLUMN_DEF") %></ItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
