<%@ Page Language="C#" AutoEventWireup="true" Inherits="SqlEntManager.UserPermissions" %>
<HTML>
	<HEAD>
		<title>Permissions</title>
		<LINK href="SqlEntManager.css" type="text/css" rel="stylesheet">
	</HEAD>
	<body>
		<form id="UserPermissions" method="post" runat="server">
			<table class="TableStyle" cellpadding="4" cellspacing="0" width="100%">
				<tr><td class="WindowHeader">Permissions</td></tr>
				<tr><td>
					<b><%= Server.HtmlEncode(Request["UserName"]) %></b>
					<asp:DataList id="dlPermissions" runat="server">
						<HeaderTemplate><b>Object</b></td><td><b>Select</b></td><td><b>Insert</b></td><td><b>Update</b></td><td><b>Delete</b></td><td><b>References</b></td><td><b>Execute</b></HeaderTemplate>
						<ItemTemplate>
							<img src='<%# FetchImageSrc(DataBinder.Eval(Container.DataItem, "type").ToString()) %>'> <%# DataBinder.Eval(Container.DataItem, "name") %></td><td>
							<asp:ImageButton id="ibtnSelect" runat="server" OnCommand="ibtnClick" Visible='<%# (DataBinder.Eval(Container.DataItem, "type").ToString() == "P") == false %>' CommandName='<%# DataBinder.Eval(Container.DataItem, "type") + "_" + DataBinder.Eval(Container.DataItem, "name") %>' CommandArgument='<%# "Select_" + DataBinder.Eval(Container.DataItem, "Select") %>' ImageUrl='<%# FetchImageBtnUrl(DataBinder.Eval(Container.DataItem, "Select").ToString()) %>'></asp:ImageButton></td><td>
							<asp:ImageButton id="ibtnInsert" runat="server" OnCommand="ibtnClick" Visible='<%# (DataBinder.Eval(Container.DataItem, "type").ToString() == "P") == false %>' CommandName='<%# DataBinder.Eval(Container.DataItem, "type") + "_" + DataBinder.Eval(Container.DataItem, "name") %>' CommandArgument='<%# "Insert_" + DataBinder.Eval(Container.DataItem, "Insert") %>' ImageUrl='<%# FetchImageBtnUrl(DataBinder.Eval(Container.DataItem, "Insert").ToString()) %>'></asp:ImageButton></td><td>
							<asp:ImageButton id="ibtnUpdate" runat="server" OnCommand="ibtnClick" Visible='<%# (DataBinder.Eval(Container.DataItem, "type").ToString() == "P") == false %>' CommandName='<%# DataBinder.Eval(Container.DataItem, "type") + "_" + DataBinder.Eval(Container.DataItem, "name") %>' CommandArgument='<%# "Update_" + DataBinder.Eval(Container.DataItem, "Update") %>' ImageUrl='<%# FetchImageBtnUrl(DataBinder.Eval(Container.DataItem, "Update").ToString()) %>'></asp:ImageButton></td><td>
							<asp:ImageButton id="ibtnDelete" runat="server" OnCommand="ibtnClick" Visible='<%# (DataBinder.Eval(Container.DataItem, "type").ToString() == "P") == false %>' CommandName='<%# DataBinder.Eval(Container.DataItem, "type") + "_" + DataBinder.Eval(Container.DataItem, "name") %>' CommandArgument='<%# "Delete_" + DataBinder.Eval(Container.DataItem, "Delete") %>' ImageUrl='<%# FetchImageBtnUrl(DataBinder.Eval(Container.DataItem, "Delete").ToString()) %>'></asp:ImageButton></td><td>
							<asp:ImageButton id="ibtnReferences" runat="server" OnCommand="ibtnClick" Visible='<%# (DataBinder.Eval(Container.DataItem, "type").ToString() == "P") == false %>' CommandName='<%# DataBinder.Eval(Container.DataItem, "type") + "_" + DataBinder.Eval(Container.DataItem, "name") %>' CommandArgument='<%# "References_" + DataBinder.Eval(Container.DataItem, "References") %>' ImageUrl='<%# FetchImageBtnUrl(DataBinder.Eval(Container.DataItem, "References").ToString()) %>'></asp:ImageButton></td><td>
							<asp:ImageButton id="ibtnExecute" runat="server" OnCommand="ibtnClick" Visible='<%# DataBinder.Eval(Container.DataItem, "type").ToString() == "P" %>' CommandName='<%# DataBinder.Eval(Container.DataItem, "type") + "_" + DataBinder.Eval(Container.DataItem, "name") %>' CommandArgument='<%# "Execute_" + DataBinder.Eval(Container.DataItem, "Execute") %>' ImageUrl='<%# FetchImageBtnUrl(DataBinder.Eval(Container.DataItem, "Execute").ToString()) %>'></asp:ImageButton>
						</ItemTemplate>
					</asp:DataList>
					<asp:Button id="btnSave" runat="server" Text="Save" OnClick="btnSave_Click"></asp:Button>
				</td></tr>
			</table>
		</form>
	</body>
</HTML>
