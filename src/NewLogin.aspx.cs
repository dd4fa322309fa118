/*
 * Creates a new SQL Server login from the entered name and password, with a chosen default
 * database, default language and set of server roles. Page_Load fills the three lists on the first
 * request. btnSaveLogin_Click checks that both password boxes match, calls sp_addlogin, then calls
 * sp_addsrvrolemember for each checked role, and finally sends the main frame back to Logins.aspx.
 * Any failure writes the error and ends the response.
 */
using System;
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
	/// Summary description for newlogin.
	/// </summary>
	public class NewLogin : System.Web.UI.Page
	{
		protected string ServerRoles = null;
		protected System.Web.UI.WebControls.Button btnSaveLogin;
		protected System.Web.UI.WebControls.TextBox txtLoginName;
		protected string LoginName = null;
		protected System.Web.UI.WebControls.TextBox txtNewPassword;
		protected System.Web.UI.WebControls.TextBox txtConPassword;
		protected string Database = null;
		protected System.Web.UI.WebControls.DropDownList cboDBNames;
		protected string Language = null;
		protected System.Web.UI.WebControls.DropDownList cboLanguages;
		protected System.Web.UI.WebControls.CheckBoxList chkRoles;


		protected void Page_Load(object sender, System.EventArgs e)
		{
			// This is read on every request so the click handler, which runs after Load, has the
			// posted name.
			this.LoginName = txtLoginName.Text;

			if (!this.Page.IsPostBack)
			{
				SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
				try
				{
					// The procedure names are sent without exec, which T-SQL accepts when the call
					// is the first statement of its batch.
					cboDBNames.DataSource = myCon.ExecDT("sp_databases");
					cboDBNames.DataBind();
					cboLanguages.DataSource = myCon.ExecDT("sp_helpLanguage");
					cboLanguages.DataBind();
					chkRoles.DataSource = myCon.ExecDT("sp_helpsrvrole");
					chkRoles.DataBind();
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

		protected void btnSaveLogin_Click(object sender, System.EventArgs e)
		{
			// The comparison is ordinal and case-sensitive, because false means case is not
			// ignored, so Secret and secret do not match.
			if (String.Compare(this.txtNewPassword.Text, this.txtConPassword.Text, false) == 0)
			{
				// Create strings to hold the commands we're going to run
				string myComm = null;

				// Save the database and language shown, changed or not
				cboDBNames_SelectedIndexChanged(sender, e);
				cboLanguages_SelectedIndexChanged(sender, e);

				// Open database connection
				SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
				try
				{
					// Do the login first
					myComm = "exec sp_addlogin '" + EscapeSql(this.LoginName) +"', '" + EscapeSql(this.txtNewPassword.Text) + "', '" + EscapeSql(this.Database) + "'";
					// The base command passes the login, password and default database; a set
					// language is added as a fourth argument, giving for example exec sp_addlogin
					// 'newuser', 'pw', 'master', 'us_english'.
					if (this.Language != null)
					{
						myComm = myComm + ", '" + EscapeSql(this.Language) + "'";
					}
					// The login is created before any role call. If this call fails, no roles are
					// attempted; if a later role call fails, the login already exists.
					myCon.ExecNonQuery(myComm);

					// Do the Server Roles
					foreach (ListItem cb in chkRoles.Items)
					{
						// Only checked roles are added; unchecked roles get no call.
						if (cb.Selected)
						{
							myCon.ExecNonQuery("exec sp_addsrvrolemember '" + EscapeSql(this.LoginName) + "', '" + EscapeSql(cb.Value) + "'");
						}
					}
					this.Page.RegisterClientScriptBlock( "frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'Logins.aspx';\n</SCRIPT>" );
				}
				catch(Exception ex)
				{
					Response.Write(MsgHandlers.DisplayError(ex));
					Response.End();
				}
			}
			else
			{
				// A mismatch is reported through the same error display, and no database call is
				// made.
				Exception ex = new Exception("New and Confim Passwords Do Not Match");
				Response.Write(MsgHandlers.DisplayError(ex));
				Response.End();
			}
		}

		/// <summary>
		/// Stores the Text of the selected item. With an empty list, SelectedIndex is -1 and the
		/// indexer throws.
		/// </summary>
		protected void cboDBNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.Database = cboDBNames.Items[cboDBNames.SelectedIndex].ToString();
		}

		protected void cboLanguages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.Language = cboLanguages.Items[cboLanguages.SelectedIndex].ToString();				
		}

		protected void chkRoles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			foreach (ListItem cb in chkRoles.Items)
			{
				if (cb.Selected)
				{
					// Each checked role is wrapped in asterisks and appended, so roles A and B
					// give *A**B*. The field starts as null, and every call appends again without
					// clearing it.
					this.ServerRoles = this.ServerRoles + "*" + cb.ToString() + "*";
				}
			}
		}

		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

	}
}
