/*
 * Collects server, catalog, user and password, builds a SqlDBHandler from them and keeps it in
 * session state under "SqlDBHandler". Every other page reads its connection from that key. Only
 * the button handler does any work; the load handler is empty.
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
	/// Summary description for Connect.
	/// </summary>
	public class Connect : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.TextBox txtServer;
        protected System.Web.UI.WebControls.TextBox txtCatalog;
        protected System.Web.UI.WebControls.TextBox txtUser;
        protected System.Web.UI.WebControls.TextBox txtPassword;
        protected System.Web.UI.WebControls.Button btnConnect;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!Page.IsPostBack)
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

        protected void btnConnect_Click(object sender, System.EventArgs e)
        {
            // The password may be empty, but the other three fields must be filled. Otherwise
            // nothing is stored and the same form is shown again.
            if (txtServer.Text.Length > 0 && txtCatalog.Text.Length > 0 && txtUser.Text.Length > 0)
            {
                SqlDBHandler oSqlDBHandler = new SqlDBHandler(txtServer.Text, txtCatalog.Text, txtUser.Text, txtPassword.Text);
                // The handler is stored before the redirect because Default sends any session
                // without this entry back to this page.
                Session["SqlDBHandler"] = oSqlDBHandler;

                Response.Redirect("Default.aspx");
            }

        }
    }
}
