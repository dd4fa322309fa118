/*
 * Lists the tables of the session's current database through the handler's GetTables. It binds on
 * the first load and again after an item click so the clicked row renders as selected.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SqlEntManager
{
	/// <summary>
	/// Summary description for ListTables.
	/// </summary>
	public class ListTables : System.Web.UI.Page
	{
		private const string LIST_TABLES_DATASET_CACHE_KEY = "ListTablesDataSet";		// Cache key.
		protected System.Web.UI.WebControls.DataList dlTables;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!IsPostBack)
            {
                // The handler comes from session state, where the connect page stored it.
                SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
                dlTables.DataSource = oSqlDBHandler.GetTables();
                dlTables.DataBind();
            }
		}

        /* Called when an item has been selected in the DataList. */
        protected void OnItemCommand(Object sender, DataListCommandEventArgs e)
        {
            // SelectedIndex is set before DataBind so the rebound list marks the clicked row.
            dlTables.SelectedIndex = e.Item.ItemIndex;
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            dlTables.DataSource = oSqlDBHandler.GetTables();
            dlTables.DataBind();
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
