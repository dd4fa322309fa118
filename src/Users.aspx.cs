/*
 * Lists the users of the connection's current database by binding the rows of sp_helpuser to the
 * dlUsers DataList on the first request.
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
	/// Summary description for Users.
	/// </summary>
	public class Users : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataList dlUsers;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				// Open database connection
				SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
				try
				{
					// Binding happens only on first load, and postbacks redisplay the list from
					// view state. If the session holds no SqlDBHandler, this call throws and the
					// failure is shown as an error.
					dlUsers.DataSource = myCon.ExecDT("exec sp_helpuser");
					dlUsers.DataBind();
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

		}
		#endregion

	}
}
