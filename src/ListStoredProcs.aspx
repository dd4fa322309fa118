<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.ListStoredProcs" %>
<HTML>
	<HEAD>
		<title>Stored Procedures</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="ListStoredProcs" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Stored Procedures</td></tr>
				<tr><td>
					<a href="EditStoredProc.aspx?SP=">New Stored Procedure</a>
					<asp:DataList id="dlStoredProcs" runat="server" OnItemCommand="OnItemCommand">
						<ItemTemplate><asp:LinkButton runat="server" CommandName="Select" Text='<%# DataBinder.Eval(Container.DataItem, "PROCEDURE_NAME") %>'></asp:LinkButton></ItemTemplate>
						<SelectedItemTemplate>
							<b><%# DataBinder.Eval(Container.DataItem, "PROCEDURE_NAME") %></b> (<%# DataBinder.Eval(Container.DataItem, "PROCEDURE_OWNER") %>)
							<a href="EditStoredProc.aspx?SP=<%# HttpUtility.UrlEncode(DataBinder.Eval(Container.DataItem, "PROCEDURE_NAME").ToString()) %>">Edit</a>
						</SelectedItemTemplate>
					</asp:DataList>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
