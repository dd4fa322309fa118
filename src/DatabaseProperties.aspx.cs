/*
 * Shows the properties of the session handler's current database and lets the user drop it.
 * Page_Load reads sp_helpdb into alDBProps only on first load. The drop handler points the handler
 * at master, drops the database, then sends the main frame back to Default.aspx. A failure
 * restores the old catalog and ends the response with the error.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace SqlEntManager
{
	/// <summary>
	///		Summary description for DatabaseProperties.
	/// </summary>
	public class DatabaseProperties : System.Web.UI.Page
	{	
		// Create the property ArrayList
		protected ArrayList alDBProps = null;
		protected ImageButton ibtnDropDatabase;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(!IsPostBack)
			{

				// Get the Handler
				SqlDBHandler sqlHandler = (SqlDBHandler)Session["SqlDBHandler"];
				
				// alDBProps already exists here because InitializeComponent creates it in OnInit,
				// which runs before Page_Load. Entries go in as name, size, owner, created, file
				// size, maxsize.
				try
				{
					// Get the DB Properties
					DataSet dsDBProps = sqlHandler.ExecDS("exec sp_helpdb '" + sqlHandler.Catalog.Replace("'","''") + "'");
						
					// Put the Database properties into the arraylist
					alDBProps.Add(dsDBProps.Tables[0].Rows[0]["name"].ToString());
					alDBProps.Add(dsDBProps.Tables[0].Rows[0]["db_size"].ToString());
					alDBProps.Add(dsDBProps.Tables[0].Rows[0]["owner"].ToString()); 
					alDBProps.Add(dsDBProps.Tables[0].Rows[0]["created"].ToString());
					// The second result set of sp_helpdb lists the database files; only the first
					// file's size and maxsize are taken.
					alDBProps.Add(dsDBProps.Tables[1].Rows[0]["size"].ToString());
					alDBProps.Add(dsDBProps.Tables[1].Rows[0]["maxsize"].ToString());
				}
				catch(Exception ex)
				{
					Response.Write(MsgHandlers.DisplayError(ex));
					Response.End();
				}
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
			this.alDBProps = new ArrayList();
			this.ibtnDropDatabase.Click += new System.Web.UI.ImageClickEventHandler(this.ibtnDropDatabase_Click);
		}
		#endregion

		private void ibtnDropDatabase_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Get the Handler
			SqlDBHandler sqlHandler = (SqlDBHandler)Session["SqlDBHandler"];
			
			// Copy the Current catalog
			string sDb = sqlHandler.Catalog;
			
			// Change in the context to Master
			sqlHandler.Catalog = "master";
			
			// Drop the database
			try
			{
				// The catalog was moved to master first, because SQL Server cannot drop the
				// database a connection is using. Doubling ] keeps the name one identifier: a]b
				// becomes [a]]b].
				sqlHandler.ExecNonQuery("DROP DATABASE [" + sDb.Replace("]","]]") + "]");
				// After a successful drop the handler's catalog stays master.
				this.Page.RegisterClientScriptBlock("frameTargetSet","<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'Default.aspx';\n</SCRIPT>");
			}
			catch(Exception ex)
			{
				// The database stays: so does its context
				sqlHandler.Catalog = sDb;
				Response.Write(MsgHandlers.DisplayError(ex));
				Response.End();
			}
		}
	}
}
