/*
 * Lists the views from the session's SqlDBHandler in a DataList. Clicking a command in a row
 * selects it.
 */
namespace SqlEntManager
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for ListViews.
	/// </summary>
	public class ListViews : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataList dlViews;
		private const string LIST_VIEWS_DATASET_CACHE_KEY="ListViewsDataSet";
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				DataTable dt = ((SqlDBHandler)Session["SqlDBHandler"]).GetViews();
				dlViews.DataSource = dt;
				dlViews.DataBind();
			}
		}

		protected void OnItemCommand(object sender, System.Web.UI.WebControls.DataListCommandEventArgs e)
		{
			// The selection shows only after binding again, so the views are fetched again from
			// the handler on every command.
			dlViews.SelectedIndex = e.Item.ItemIndex;
			DataTable dt = ((SqlDBHandler)Session["SqlDBHandler"]).GetViews();
			dlViews.DataSource = dt;
			dlViews.DataBind();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		
		}
		#endregion
	}
}
