/*
 * Runs whatever statement is typed into txtSTMT through the session's SqlDBHandler and binds the
 * returned DataSet to the dgQueury grid. Nothing happens on the first request; all work is done in
 * btnRun_Click on postback. Any exception from the call is written out through
 * MsgHandlers.DisplayError and the response is ended, so the grid is not rendered.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SqlEntManager
{
	/// <summary>
	/// Summary description for BrowseTable.
	/// </summary>
	public class BrowseTable : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnRun;
		protected System.Web.UI.WebControls.TextBox txtSTMT;
		protected System.Web.UI.WebControls.DataGrid dgQueury;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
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

		protected void btnRun_Click(object sender, System.EventArgs e)
		{
			// An empty statement skips the database call entirely and produces no error.
			if (txtSTMT.Text.Length > 0)
			{
				// Open database connection
				SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
				try
				{
					// If the session holds no SqlDBHandler, myCon is null and this call throws
					// inside the try, so it reaches the same error display.
					dgQueury.DataSource = myCon.ExecDS(txtSTMT.Text);
					dgQueury.DataBind();
				}
				catch (Exception ex)
				{
					Response.Write(MsgHandlers.DisplayError(ex));
					Response.End();
				}
			}
		}
	}
}
