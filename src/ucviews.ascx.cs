/*
 * Lists the database's views in a DataList where the user can select one. The list is filled from
 * the session SqlDBHandler's GetViews and bound on every request, postbacks included.
 */
namespace SqlEntManager
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using System.Web.UI.WebControls.WebParts;

	/// <summary>
	///		Summary description for ucViews.
	/// </summary>
	public class ucViews : UserControl
	{
		private const string VIEWS_DATASET_CACHE_KEY = "ViewsDataSet";
		protected DataList MyDataList;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			MyDataList.DataSource = ((SqlDBHandler) Session["SqlDBHandler"]).GetViews();
			MyDataList.DataBind();
		}

		/// <summary>
		/// On a command postback Page_Load has already bound the list; this marks the clicked item
		/// as selected and binds again so that item renders as selected.
		/// </summary>
		protected void OnItemCommand(Object sender, DataListCommandEventArgs e)
		{
			MyDataList.SelectedIndex = e.Item.ItemIndex;
			MyDataList.DataSource = ((SqlDBHandler) Session["SqlDBHandler"]).GetViews();
			MyDataList.DataBind();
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
