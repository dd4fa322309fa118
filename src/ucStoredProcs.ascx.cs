/*
 * Lists the stored procedures of the session's database in a DataList. On every load, and again on
 * every item command, it runs sp_stored_procedures through the SqlDBHandler kept in session state.
 * It skips names that begin with dt_ in any letter case, and strips the ';n' suffix from the rest.
 * It then binds the result as a one-column table named PROC_NAME. An item command marks the
 * clicked row as selected and rebinds, so the selection holds only while the list is rebuilt in
 * the same order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SqlEntManager
{
	/// <summary>
	/// Summary description for StoredProcs.
	/// </summary>
	public class ucStoredProcs : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.DataList MyDataList;
        const string PROCS_DATASET_CACHE_KEY = "ProcsDataSet";

		protected void Page_Load(object sender, System.EventArgs e)
		{
            MyDataList.DataSource = GetStoredProcs();
            MyDataList.DataBind();
		}

        protected void OnItemCommand(object sender, DataListCommandEventArgs e)
        {
            // The clicked item's index is stored before DataBind, so that the rebuilt list renders
            // that row as the selected one.
            MyDataList.SelectedIndex = e.Item.ItemIndex;
            MyDataList.DataSource = GetStoredProcs();
            MyDataList.DataBind();
        }

        private DataTable GetStoredProcs()
        {
            DataTable myDT = null;
            if (myDT == null)
            {
                // Something must already have stored the handler in session state under
                // "SqlDBHandler" before this control loads.
                SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
                try
                {
                    DataTable procs = myCon.ExecDT("exec sp_stored_procedures");
                    myDT = new DataTable("StoredProcs");

                    // Define the columns of the datatable
                    myDT.Columns.Add("PROC_NAME", typeof(string));

                    foreach (DataRow row in procs.Rows)
                    {
                        // For example, 'dt_x;1' is skipped, while 'GetOrders;1' is added as
                        // 'GetOrders', the text before the first semicolon.
                        if (!(String.Compare(row["PROCEDURE_NAME"].ToString().Substring(0, 3), "dt_", true) == 0))
                            myDT.Rows.Add(new object[] { row["PROCEDURE_NAME"].ToString().Substring(0, row["PROCEDURE_NAME"].ToString().IndexOf(";", 0)) });
                    }
                }
                catch (Exception ex)
                {
                    // Any failure writes the formatted error into the response and ends it, so
                    // nothing is bound.
                    Response.Write(MsgHandlers.DisplayError(ex));
                    Response.End();
                }
            }
            return myDT;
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
