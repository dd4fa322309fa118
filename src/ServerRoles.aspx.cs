/*
 * Shows the fixed server roles returned by sp_helpsrvrole. The query runs on every request,
 * postbacks included. Any failure writes an error message and ends the response.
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
	/// Summary description for ServerRoles.
	/// </summary>
	public class ServerRoles : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.DataList dlRoles;


		protected void Page_Load(object sender, System.EventArgs e)
		{
            // The handler stored in session by the connect page supplies the connection.
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];

            try
            {
                dlRoles.DataSource = oSqlDBHandler.ExecDT("exec sp_helpsrvrole");
                dlRoles.DataBind();
            }
            catch (Exception ex)
            {
                Response.Write(MsgHandlers.DisplayError(ex));
                Response.End();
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
