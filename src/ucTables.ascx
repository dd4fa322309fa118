<%@ Control Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ucTables" %>
<b>Tables</b>
<asp:DataList id="MyDataList" runat="server" OnItemCommand="OnItemCommand">
	<ItemTemplate>
		<asp:LinkButton runat="server" CommandName="Select" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>'></asp:LinkButton>
	</ItemTemplate>
	<SelectedItemTemplate>
		<b><%# DataBinder.Eval(Container.DataItem, "name") %></b>
		<a href="TableProperties.aspx?Table=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Properties</a> | <a href="EditTable.aspx?Table=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Design</a> |
		<a href="InsertTableData.aspx?Table=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Insert</a> | <a href="BrowseTable.aspx">Query</a>
	</SelectedItemTemplate>
</asp:DataList>
