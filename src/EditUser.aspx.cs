/*
 * Lets the operator see and change which database roles one user belongs to. On first load
 * Page_Load fills lchkRoles from sp_helprole and ticks each role that lists the user named in the
 * "user" request value. It keeps the resolved user name in ViewState. On postback btnSave_Click
 * reads that name back and rewrites the memberships from the check list. All database work goes
 * through the SqlDBHandler kept in Session, and any exception replaces the page with
 * MsgHandlers.DisplayError output.
 */
namespace SqlEntManager
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using System.Web.UI.WebControls.WebParts;

	/// <summary>
	///		Summary description for EditUser.
	/// </summary>
	public class EditUser : Page
	{
		protected string m_sUserName = null;
		protected string m_sLoginName = null;
		protected Button btnPermissions;
		protected Button btnSave;
		protected CheckBoxList lchkRoles;
		private const string USER_ROLES_DATASET_CACHE_KEY = "UserRolesDataSet";

		/// <summary>
		/// Doubles each single quote so the value can sit inside a single-quoted T-SQL literal,
		/// e.g. O'Brien becomes O''Brien; null is returned as null.
		/// </summary>
		private static string Quote(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				SqlDBHandler sqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
	
				try
				{
					this.lchkRoles.DataSource = sqlDBHandler.ExecDT("exec sp_helprole");
					this.lchkRoles.DataValueField = "RoleName";
					this.lchkRoles.DataTextField = "RoleName";
					lchkRoles.DataBind();

					DataTable dt;
					dt = sqlDBHandler.ExecDT("exec sp_helpuser '" + Quote(Request["user"].ToString()) + "'");
					if(dt.Rows.Count > 0)
					{
						m_sUserName = dt.Rows[0]["UserName"].ToString();
						// Falls back to the user name when LoginName is DBNull.
						m_sLoginName = Convert.IsDBNull(dt.Rows[0]["LoginName"]) ? 
							dt.Rows[0]["UserName"].ToString() : dt.Rows[0]["LoginName"].ToString();
						// Save runs on a later postback where this lookup is skipped, so the name
						// has to travel in ViewState; if sp_helpuser returns no rows, nothing is
						// stored and no role is ticked.
						ViewState["UserName"] = m_sUserName;

						foreach (ListItem item in lchkRoles.Items)
						{
							// public is ticked without a lookup.
							if(string.Compare(item.Value, "public", true) == 0)
							{
								item.Selected = true;
							}
							else
							{
								// One sp_helprolemember call per role; the role is ticked when any
								// MemberName equals the user name, ignoring case.
								dt = sqlDBHandler.ExecDT("exec sp_helprolemember '" + Quote(item.Value) + "'");
								foreach (DataRow member in dt.Rows)
								{
									if(string.Compare(member["MemberName"].ToString(), m_sUserName, true) == 0)
									{
										item.Selected = true;
									}
									else if(string.Compare(member["MemberName"].ToString(), "public", true) == 0)
									{
										item.Selected = true;
										lchkRoles.Attributes.Add("onClick", "javascript: alert('Members cannot be dropped from 'public''); return false; \"");
									}
								}
							}
						}
					}
				}
				catch(Exception ex)
				{
					Response.Write(MsgHandlers.DisplayError(ex));
					Response.End();
				}
			}
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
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

		protected void btnPermissions_Click(object sender, EventArgs e)
		{
			// UrlEncode leaves apostrophes as they are, so they become %27 and cannot end the
			// single-quoted script string that points the MainFrame frame at UserPermissions.aspx.
			this.Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\n" +
				"parent.frames[\"MainFrame\"].location = 'UserPermissions.aspx?username=" + HttpUtility.UrlEncode(Request["user"].ToString()).Replace("'", "%27") + "';\n" +
				"</SCRIPT>");


		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			SqlDBHandler sqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
			m_sUserName = (string)ViewState["UserName"];

			try
			{
				DataTable dt;
				// Clear-then-add: the user is dropped from every role except public and db_owner,
				// and the loop below re-adds the ticked roles; for dbo nothing is dropped or
				// added. Example: bob ticked only on db_datareader is dropped from all other
				// roles, then added back to db_datareader. db_owner is never dropped here but is
				// added when ticked.
				dt = sqlDBHandler.ExecDT("exec sp_helprole");
				foreach (DataRow dr in dt.Rows)
				{
					if(string.Compare(dr["RoleName"].ToString(), "public", true) != 0 
						&& string.Compare(m_sUserName, "dbo", true) != 0
						&& string.Compare(dr["RoleName"].ToString(), "db_owner", true) != 0)
						sqlDBHandler.ExecNonQuery("exec sp_droprolemember '" + 
							Quote(dr["RoleName"].ToString()) + "', '" + Quote(m_sUserName) + "'");
				}

				foreach (ListItem item in lchkRoles.Items)
				{
					if(item.Selected
						&& string.Compare(item.Value, "public", true) != 0 
						&& string.Compare(m_sUserName, "dbo", true) != 0)
						sqlDBHandler.ExecNonQuery("exec sp_addrolemember '" + 
							Quote(item.Value) + "', '" + Quote(m_sUserName) + "'");
				}
			}
			catch(Exception ex)
			{
				Response.Write(MsgHandlers.DisplayError(ex));
				Response.End();
			}
		}

		protected void lchkRoles_SelectedIndexChanged(object sender, System.EventArgs e) 
		{
			// SelectedItem is the lowest-index ticked item, so the alert shows whenever public is
			// the first ticked role.
			if(lchkRoles.SelectedItem != null && string.Compare(lchkRoles.SelectedItem.Text, "public", true) == 0)
			{
				this.Page.RegisterClientScriptBlock("AlertPublicChange", "<SCRIPT language=JavaScript>\n" +
					" alert('Members cannot be dropped from \\'public\\'');\n" +
					" </SCRIPT>");
			}
		}

	}
}
