/*
 * Lists the server's databases from sp_helpdb and lets the user pick one or open the server-wide
 * logins and server roles. The result is cached per session under the cache key plus the session
 * ID. A first load clears that entry and queries again, while postbacks from item clicks reuse it
 * for up to five minutes. Choosing a database sets the catalog on the shared session handler, and
 * an injected script steers the frame named MainFrame to another page.
 */
namespace SqlEntManager
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for Databases.
	///		Queries and displays the Database names from the attached SqlDB.
	/// </summary>
	public class Databases : System.Web.UI.Page
	{
		/// <summary>
		/// This is only a prefix; the session ID is appended so each session keeps its own list.
		/// </summary>
		private const string DATABASES_DATASET_CACHE_KEY = "DatabasesDataSet";		// Cache key.
		protected System.Web.UI.WebControls.DataList dlDatabases;
        protected System.Web.UI.WebControls.LinkButton lbtnLogins;
        protected System.Web.UI.WebControls.LinkButton lbtnServerRoles;


		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!IsPostBack)
            {
                // A new list on each load; its postbacks use the same list
                HttpContext.Current.Cache.Remove(DATABASES_DATASET_CACHE_KEY + Session.SessionID);
                // Because the entry was removed just above, this first load always runs sp_helpdb
                // anew.
                dlDatabases.DataSource = GetDatabases();
                dlDatabases.DataBind();
            }
		}

        /* Enumerates the Databases with sp_helpdb, keeping the session's result in the cache for 5 minutes. */
        private DataTable GetDatabases()
        {
            DataTable oDatabases = (DataTable)HttpContext.Current.Cache[DATABASES_DATASET_CACHE_KEY + Session.SessionID];

            if (oDatabases == null)
            {
                SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
                try
                {
                    oDatabases = oSqlDBHandler.ExecDT("sp_helpdb");
                }
                catch (Exception ex)
                {
                    // Response.End stops the request here, so a failed query never reaches the
                    // cache insert below with a null table.
                    Response.Write(MsgHandlers.DisplayError(ex));
                    Response.End();
                }

                // Insert the Databases into the Cache
                HttpContext.Current.Cache.Add(DATABASES_DATASET_CACHE_KEY + Session.SessionID,     // Add the session's variable to the cache
                                                oDatabases,                    // attach the datatable
                                                null,                          // no dependencies
                                                DateTime.Now.AddMinutes(5),    // Cached for 5 mins.
                                                TimeSpan.Zero,                 // No sliding expiration
                                                System.Web.Caching.CacheItemPriority.Normal,    // Normal priority
                                                null);                        // No removal callback
            }

            return oDatabases;
                       
        }

        /* Called when an item has been selected in the DataList. */
        protected void OnItemCommand(Object sender, DataListCommandEventArgs e)
        {
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            // Setting Catalog on the handler held in session makes every later page that reads the
            // handler work in the chosen database.
            oSqlDBHandler.Catalog = e.CommandArgument.ToString();
            // The selection is set before rebinding so the chosen row renders as selected. The
            // rows come from the cache while the five-minute entry is still there.
            dlDatabases.SelectedIndex = e.Item.ItemIndex;
            dlDatabases.DataSource = GetDatabases();
            dlDatabases.DataBind();
            // The catalog name is URL-encoded and apostrophes become %27, so the value cannot
            // close the single-quoted string in the script.
            Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'SetDatabase.aspx?Catalog=" + HttpUtility.UrlEncode(e.CommandArgument.ToString()).Replace("'", "%27") + "';\n</SCRIPT>");
        }

        /* When one of the serverwide admin items is clicked */
        protected void btnClick(Object sender, CommandEventArgs e)
        {
            // Arguments are matched case-insensitively. Any argument other than Logins or
            // ServerRoles registers no script, so the frame stays where it is.
            if (string.Compare("Logins", e.CommandArgument.ToString(), true) == 0)
            {
                Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'Logins.aspx';\n</SCRIPT>");
            }
            else if (string.Compare("ServerRoles", e.CommandArgument.ToString(), true) == 0)
            {
                Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'ServerRoles.aspx';\n</SCRIPT>");
            }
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
