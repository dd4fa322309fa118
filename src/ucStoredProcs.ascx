<%@ Control Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ucStoredProcs" %>
<b>Stored Procedures</b>
<asp:DataList id="MyDataList" runat="server" OnItemCommand="OnItemCommand">
	<ItemTemplate>
		<asp:LinkButton runat="server" CommandName="Select" Text='<%# DataBinder.Eval(Container.DataItem, "PROC_NAME") %>'></asp:LinkButton>
	</ItemTemplate>
	<SelectedItemTemplate>
		<b><%# DataBinder.Eval(Container.DataItem, "PROC_NAME") %></b>
		<a href="EditStoredProc.aspx?SP=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "PROC_NAME").ToString()) %>">Edit</a>
	</SelectedItemTemplate>
</asp:DataList>
