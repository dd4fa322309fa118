<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ListTables" %>
<HTML>
	<HEAD>
		<title>Tables</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="ListTables" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Tables</td></tr>
				<tr><td>
					<a href="NewTable.aspx">New Table</a>
					<asp:DataList id="dlTables" runat="server" OnItemCommand="OnItemCommand">
						<ItemTemplate><asp:LinkButton runat="server" CommandName="Select" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>'></asp:LinkButton></ItemTemplate>
						<SelectedItemTemplate>
							<b><%# DataBinder.Eval(Container.DataItem, "name") %></b>
							<a href="TableProperties.aspx?Table=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Properties</a> | <a href="EditTable.aspx?Table=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Design</a> |
							<a href="InsertTableData.aspx?Table=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Insert</a> | <a href="BrowseTable.aspx">Query</a>
						</SelectedItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
