/*
 * Lists the stored procedures of the session's current database, leaving out those whose names
 * begin with dt_. Each call to GetStoredProcs runs sp_stored_procedures anew and copies name,
 * owner and type into a fresh three-column table. The first load and every item click both bind
 * that table.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SqlEntManager
{
	/// <summary>
	/// Summary description for ListStoredProcs.
	/// </summary>
	public class ListStoredProcs : System.Web.UI.Page
	{
		private const string LIST_SPROCS_DATASET_CACHE_KEY = "ListStoredProcsDataSet";		// Cache key.
		protected System.Web.UI.WebControls.DataList dlStoredProcs;


		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!IsPostBack)
            {
                dlStoredProcs.DataSource = GetStoredProcs();
                dlStoredProcs.DataBind();
            }
		}

        /* Enumerates the Stored Procedures for the Selected Database, weeding out the ones that have "dt_" at the start. */
        private DataTable GetStoredProcs()
        {
            // The table starts null, so the query below runs on every call rather than reusing an
            // earlier result.
            DataTable oStoredProcs = null;

            if (oStoredProcs == null)
            {
                SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
                try
                {
                    // Names arrive with a semicolon suffix, which the copy loop cuts off, so
                    // GetOrders;1 becomes GetOrders. Rows whose first three characters match dt_
                    // in any case are skipped.
                    DataTable oAllSPROCS = oSqlDBHandler.ExecDT("exec sp_stored_procedures");

                    // Create a table to hold the Stored Procedure names
                    oStoredProcs = new DataTable("StoredProcs");
                    oStoredProcs.Columns.Add("PROCEDURE_NAME", typeof(string));
                    oStoredProcs.Columns.Add("PROCEDURE_OWNER", typeof(string));
                    oStoredProcs.Columns.Add("PROCEDURE_TYPE", typeof(string));

                    // Go through the stored procedures and only store the name, owner and type
                    foreach (DataRow oRow in oAllSPROCS.Rows)
                    {
                        // Strip out the DT_'s
                        if ( string.Compare(oRow["PROCEDURE_NAME"].ToString().Substring(0, 3),"dt_",true) != 0)
                            oStoredProcs.Rows.Add(new Object[] {oRow["PROCEDURE_NAME"].ToString().Substring(0, oRow["PROCEDURE_NAME"].ToString().IndexOf(";", 0)),
                                                                    oRow["PROCEDURE_OWNER"].ToString(),
                                                                    oRow["PROCEDURE_TYPE"].ToString()
                                                                });
                    }
                }
                catch (Exception ex)
                {
                    // Ending the response here stops the page, so no null table is bound after a
                    // failed query.
                    Response.Write(MsgHandlers.DisplayError(ex));
                    Response.End();
                }
            }

            return oStoredProcs;

        }


        /* Called when an item has been selected in the DataList. */
        protected void OnItemCommand(Object sender, DataListCommandEventArgs e)
        {
            // The clicked row is marked selected first, then the list is queried and bound again
            // so the highlight shows.
            dlStoredProcs.SelectedIndex = e.Item.ItemIndex;
            dlStoredProcs.DataSource = GetStoredProcs();
            dlStoredProcs.DataBind();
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
