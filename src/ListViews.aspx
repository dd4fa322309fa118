<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ListViews" %>
<HTML>
	<HEAD>
		<title>Views</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="ListViews" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Views</td></tr>
				<tr><td>
					<a href="EditView.aspx?View=">New View</a>
					<asp:DataList id="dlViews" runat="server" OnItemCommand="OnItemCommand">
						<ItemTemplate><asp:LinkButton runat="server" CommandName="Select" Text='<%# DataBinder.Eval(Container.DataItem, "name") %>'></asp:LinkButton></ItemTemplate>
						<SelectedItemTemplate>
							<b><%# DataBinder.Eval(Container.DataItem, "name") %></b> <a href="EditView.aspx?View=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "name").ToString()) %>">Edit</a>
						</SelectedItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
