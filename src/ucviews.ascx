<%@ Control Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ucViews" %>
<b>Views</b>
<asp:DataList id="MyDataList" runat="server" OnItemCommand="OnItemCommand">
	<ItemTemplate>
		<asp:LinkButton runat="server" CommandName="Select" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>'></asp:LinkButton>
	</ItemTemplate>
	<SelectedItemTemplate>
		<b><%# DataBinder.Eval(Container.DataItem, "name") %></b>
		<a href="EditView.aspx?View=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Edit</a>
	</SelectedItemTemplate>
</asp:DataList>
