/*
 * User control that lists the tables of the session's current database through the handler's
 * GetTables. It binds on every load, postbacks included. An item click then sets the selected row
 * and binds once more so that row shows as selected.
 */
namespace SqlEntManager
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for WebUserControl.
	///		WebUserControl to Display the Tables in the selected database.
	/// </summary>
	public class ucTables : System.Web.UI.UserControl
	{
		private const string TABLES_DATASET_CACHE_KEY = "TablesDataSet";		// Cache key.
        protected System.Web.UI.WebControls.DataList MyDataList;


		protected void Page_Load(object sender, System.EventArgs e)
		{
            // There is no postback check, so GetTables runs on every request and again in
            // OnItemCommand after a click.
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            MyDataList.DataSource = oSqlDBHandler.GetTables();
            MyDataList.DataBind();
 		}

        /* Called when an item has been selected in the DataList. */
        protected void OnItemCommand(Object sender, DataListCommandEventArgs e)
        {
            // SelectedIndex is set before the second DataBind so the rebound list marks the
            // clicked row.
            MyDataList.SelectedIndex = e.Item.ItemIndex;
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            MyDataList.DataSource = oSqlDBHandler.GetTables();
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
