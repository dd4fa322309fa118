/*
 * Changes a SQL Server login's password with sp_password, using the SqlDBHandler kept in session.
 * The login comes from the LoginName request value. The new and confirm boxes must match before
 * anything runs. Every attempt, whether it succeeds or fails, writes one message and ends the
 * response.
 */
namespace SqlEntManager
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for ChangePassword.
	/// </summary>
	public class ChangePassword : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtCurPassword;
		protected System.Web.UI.WebControls.TextBox txtNewPassword;
		protected System.Web.UI.WebControls.TextBox txtConPassword;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.Button btnChange;

		private string sLoginName;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Read on every request, postbacks included, because the click handler needs it and it
			// is not kept in view state.
			sLoginName = Request["LoginName"].ToString();

			if (!IsPostBack)
			{
				string sCloseScript = "javascript: window.close();"; 
				// Cancel closes the window on the client, so it never posts back. The attribute is
				// set only on first load because view state carries it across postbacks.
				btnCancel.Attributes.Add("onclick", sCloseScript);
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

		protected void btnChange_Click(object sender, System.EventArgs e)
		{
			// Check input
			if(String.Compare(txtNewPassword.Text,txtConPassword.Text,false) != 0)
			{
				// The comparison is case-sensitive. On a mismatch nothing runs against the
				// database, and this notice is written ahead of the page markup.
				Response.Write("<center><b><font size=\"2\" color=\"#CC0000\">");
				Response.Write("New and Confim Passwords Do Not Match<hr>");
				Response.Write("</font></b></center>");
			}
			else
			{
				SqlDBHandler sqlHandler = (SqlDBHandler)Session["SqlDBHandler"];

				// Execute the query
				string sQry;
				try
				{
					// Single quotes are doubled and an empty box becomes null. For example,
					// current a'b and new xyz give exec sp_password 'a''b','xyz','login'.
					sQry = "exec sp_password " +
						((txtCurPassword.Text.Length>0) ? "'" + txtCurPassword.Text.Replace("'","''") + "'" : "null")  + "," +
						((txtNewPassword.Text.Length>0) ? "'" + txtNewPassword.Text.Replace("'","''") + "'" : "null")  + ",'" + sLoginName.Replace("'","''") + "'";

					sqlHandler.ExecNonQuery(sQry);
					
					// If the current user changed his own password then we need to change the password in the Session object
					if(String.Compare(sqlHandler.UserName,sLoginName,true)==0)
					{
						// User names are compared ignoring case, so a user changing their own
						// login keeps the session handler's password in step.
						sqlHandler.Password = txtNewPassword.Text;
					}
					
					Response.Write(MsgHandlers.DisplayMessage("<h2>Password changed</h2><br><Br><a href=\"javascript: window.close();\">Click Here to Close</a>"));
				}
				catch(Exception exc)
				{
					Response.Write(MsgHandlers.DisplayError(exc));
				}
				// Runs after both success and error, so the form is never shown again after an
				// attempt.
				Response.End();
			}
		}
	}
}
