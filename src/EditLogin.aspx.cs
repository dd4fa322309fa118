/*
 * Edits an existing SQL Server login, named by the LoginName request value: its server roles,
 * default database and default language. On first load, Page_Load fills the database, language and
 * role lists from system procedures and preselects the login's current settings. On postback,
 * btnSaveLogin_Click reads the selections back and applies them with one procedure call per role
 * and per setting. The Database and Language fields last for one request only, so the save handler
 * refills them from the combo boxes before using them. Every value concatenated into T-SQL text
 * passes through EscapeSql.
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
	/// Summary description for logins.
	/// </summary>
	public class EditLogin : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnSaveLogin;
		protected System.Web.UI.WebControls.TextBox txtLoginName;
		protected string LoginName = null;
		protected System.Web.UI.WebControls.Button btnChngPassword;
		protected string Database = null;
		protected System.Web.UI.WebControls.DropDownList cboDBNames;
		protected string Language = null;
		protected System.Web.UI.WebControls.DropDownList cboLanguages;
		protected System.Web.UI.WebControls.CheckBoxList chkRoles;


		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on every request, postbacks included, so the save handler sees the same login.
			// A request without LoginName makes the indexer return null, and ToString then throws
			// before any try block.
			this.LoginName = Request["LoginName"].ToString();
			txtLoginName.Text = this.LoginName;

			if (!this.Page.IsPostBack)
			{
				// The login name sits inside a single-quoted JavaScript string in the onclick
				// attribute, so it goes through EncodeQueryValue, which also encodes quotes and
				// parentheses.
				string scriptString = "var passwordWin = window.open('ChangePassword.aspx?LoginName=" + EncodeQueryValue(this.LoginName) + "', '', 'width=450, height=330'); passwordWin.focus();";
				btnChngPassword.Attributes.Add("onclick", scriptString);

				SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
				try
				{
					cboDBNames.DataSource = myCon.ExecDT("exec sp_databases");
					cboDBNames.DataBind();
					cboLanguages.DataSource = myCon.ExecDT("exec sp_helpLanguage");
					cboLanguages.DataBind();
					chkRoles.DataSource = myCon.ExecDT("exec sp_helpsrvrole");
					chkRoles.DataBind();

					DataTable users = null;

					// An empty LoginName leaves every role unchecked and both combos on their
					// first item.
					if (this.LoginName.Length > 0)
					{
						// Loop through the dt and look for server rolemembers for the current login and select thier checkbox
						foreach (ListItem cb in chkRoles.Items)
						{
							// This makes one sp_helpsrvrolemember call per listed role. The inner
							// loop stops at the first case-insensitive MemberName match, so each
							// checkbox is set at most once.
							users = myCon.ExecDT("exec sp_helpsrvrolemember '" + EscapeSql(cb.Value) + "'");
							foreach (DataRow rowMembers in users.Rows)
							{
								if (String.Compare(rowMembers["MemberName"].ToString(), this.LoginName, true) == 0)
								{
									cb.Selected = true;
									break;
								}
							}
						}
						users = myCon.ExecDT("exec sp_helplogins '" + EscapeSql(this.LoginName) + "'");

						// Rows[0] assumes sp_helplogins returned the login; an empty result throws
						// and is caught below. A NULL default becomes an empty string before the
						// comparisons that follow.
						this.Database = Convert.IsDBNull(users.Rows[0]["DefDBName"]) ? "" : users.Rows[0]["DefDBName"].ToString();
						this.Language = Convert.IsDBNull(users.Rows[0]["DefLangName"]) ? "" : users.Rows[0]["DefLangName"].ToString();

						// Look in the combo box and find the current value and select it
						foreach (ListItem li in cboDBNames.Items)
						{
							// This matches against each item's Value, ignoring case, whereas the
							// save handler later reads the selected item's Text.
							if (String.Compare(li.Value, this.Database, true) == 0)
							{
								li.Selected = true;
								break;
							}
						}
						foreach (ListItem li in cboLanguages.Items)
						{
							if (String.Compare(li.Value, this.Language, true) == 0)
							{
								li.Selected = true;
								break;
							}
						}
					}
				}
				catch (Exception ex)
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
			// Save the database and language shown, changed or not
			cboDBNames_SelectedIndexChanged(sender, e);
			cboLanguages_SelectedIndexChanged(sender, e);

			SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
			// Each role produces one call whether or not its state changed. A failing call stops
			// the sequence: calls already made are not undone here, and the later ones are
			// skipped.
			try
			{
				// Do the Server Roles First
				foreach (ListItem cb in chkRoles.Items)
				{
					if (cb.Selected)
					{
						myCon.ExecNonQuery("exec sp_addsrvrolemember '" + EscapeSql(this.LoginName) + "', '" + EscapeSql(cb.Value) + "'");
					}
					else
					{
						myCon.ExecNonQuery("exec sp_dropsrvrolemember '" + EscapeSql(this.LoginName) + "', '" + EscapeSql(cb.Value) + "'");
					}
				}

				// Update the Default Database
				myCon.ExecNonQuery("exec sp_defaultdb '" + EscapeSql(this.LoginName) + "', '" + EscapeSql(this.Database) + "'");

				// Update the Default Language.
				if (this.Language != null)
				{
					myCon.ExecNonQuery("exec sp_defaultlanguage '" + EscapeSql(this.LoginName) + "', '" + EscapeSql(this.Language) + "'");
				}
				// This is reached only when every call succeeded. The script makes the parent
				// window's MainFrame frame load Logins.aspx.
				this.Page.RegisterClientScriptBlock( "frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'Logins.aspx';\n</SCRIPT>" );
			}
			catch (Exception ex)
			{
				Response.Write(MsgHandlers.DisplayError(ex));
				Response.End();
			}
		}

		protected void cboDBNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// ListItem.ToString returns the item's Text. With an empty list, SelectedIndex is -1
			// and the indexer throws, which happens before the save handler's try block.
			this.Database = cboDBNames.Items[cboDBNames.SelectedIndex].ToString();
		}

		protected void cboLanguages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.Language = cboLanguages.Items[cboLanguages.SelectedIndex].ToString();				
		}

		private static string EscapeSql(string value)
		{
			// Doubles each single quote so the value stays inside one T-SQL string literal; for
			// example, O'Brien becomes O''Brien. Null is returned as null and concatenates as an
			// empty string.
			return value == null ? null : value.Replace("'", "''");
		}

		private static string EncodeQueryValue(string value)
		{
			if (value == null)
				return String.Empty;
			// HttpUtility.UrlEncode leaves apostrophes and parentheses unchanged, so they are
			// percent-encoded here as well; for example, a'b c becomes a%27b+c. Null yields an
			// empty string.
			return HttpUtility.UrlEncode(value).Replace("'", "%27").Replace("(", "%28").Replace(")", "%29");
		}
	}
}
