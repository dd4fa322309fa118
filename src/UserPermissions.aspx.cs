/*
 * Shows and edits one user's object permissions in the current database, the user being named by
 * the UserName request value. Each right is an image button whose command argument holds the right
 * and a state. Clicks cycle that state and image on the server without touching the database. Save
 * walks every item, reads each button's current state and issues grant, deny or revoke per right,
 * then points MainFrame at the user's edit page.
 */
namespace SqlEntManager
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for UserPermissions.
	///		Queries, displays and saves the object permissions of a user in the attached Database.
	/// </summary>
	public class UserPermissions : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.DataList dlPermissions;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!IsPostBack)
            {
                // Binding only when the request is not a postback keeps the buttons' cycled
                // arguments until save. Rebinding would rebuild them from the stored permissions.
                dlPermissions.DataSource = ((SqlDBHandler)Session["SqlDBHandler"]).GetPermissions(Request["UserName"].ToString());
                dlPermissions.DataBind();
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

        /* Wraps a name in brackets so it can be used as an identifier in a statement. */
        private static string QuoteIdentifier(string sName)
        {
            // Closing brackets are doubled so object and user names stay single identifiers; for
            // example, a]b becomes [a]]b].
            return "[" + sName.Replace("]", "]]") + "]";
        }

        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            string  sObjectType;
            SqlDBHandler    oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];

            try
            {
                // Enumerate the DataList
                foreach (DataListItem oDLItem in dlPermissions.Items)
                {
                    // Enumerate the contents of the DataListItem
                    foreach (Control oCTL in oDLItem.Controls)
                    {
                        // If it is an ImageButton
                        if (string.Compare("System.Web.UI.WebControls.ImageButton", oCTL.ToString(), true) == 0)
                        {
                            // Get the Command Args, and Object Name

                            // The Command name holds the object type (U = table, V = view, P = stored procedure)
                            // followed by one separator character and the object name.
                            // The Command argument holds the right and its state, eg SELECT_GRANT, SELECT_REVOKE or SELECT_EMPTY.

                            string sCName = ((ImageButton)oCTL).CommandName;
                            // The argument is read as it stands now, so clicks made since the
                            // first load are what gets saved.
                            string sCArgs = ((ImageButton)oCTL).CommandArgument;

                            // A one-character type and one separator put the name at index 2, so
                            // U_Orders gives the name Orders and the type U.
                            string sObjectName = sCName.Substring(2, sCName.Length - 2);
                            // Only the first underscore splits the argument. For SELECT_GRANT the
                            // underscore is at index 6, so the state is the 5 characters from
                            // index 7, GRANT, and the right is SELECT.
                            string sPermissionType = sCArgs.Substring(sCArgs.IndexOf("_") + 1, sCArgs.Length - ((sCArgs.IndexOf("_") + 1)));

                            sObjectType = sCName.Substring(0, 1);
                            // Only rights that match the lists below are ever put into a
                            // statement. Tables and views accept Select, Insert, Update, Delete
                            // and References, procedures accept only Execute, and any other pair
                            // is skipped.
                            string sRight = sCArgs.Substring(0, sCArgs.IndexOf("_"));

                            // User Rights
                            if ((string.Compare("U",  sObjectType, true) == 0) || (string.Compare("V", sObjectType, true) == 0))   // Its a Table or a View
                            {
                                // Did the user select one of the optioned modification options?
                                if ((string.Compare("Select", sRight, true) == 0) || (string.Compare("Insert", sRight, true) == 0) || (string.Compare("Update", sRight, true) == 0) || (string.Compare("Delete", sRight, true) == 0) || (string.Compare("References", sRight, true) == 0))
                                {
                                    // GRANT becomes grant and REVOKE becomes deny. Any other
                                    // state, such as EMPTY, becomes revoke, which removes an
                                    // existing grant or deny.
                                    if (string.Compare("GRANT", sPermissionType, true) == 0)
                                    {
                                        oSqlDBHandler.ExecNonQuery("grant " + sRight + " on " + QuoteIdentifier(sObjectName) + " to " + QuoteIdentifier(Request["UserName"].ToString()));
                                    }
                                    else if (string.Compare("REVOKE", sPermissionType, true) == 0)
                                    {
                                        oSqlDBHandler.ExecNonQuery("deny " + sRight + " on " + QuoteIdentifier(sObjectName) + " to " + QuoteIdentifier(Request["UserName"].ToString()));
                                    }
                                    else
                                    {
                                        oSqlDBHandler.ExecNonQuery("revoke " + sRight + " on " + QuoteIdentifier(sObjectName) + " to " + QuoteIdentifier(Request["UserName"].ToString()));
                                    }
                                }
                            }
                            else if (string.Compare("P", sObjectType, true) == 0)   // Its a Stored Proc
                            {
                                if (string.Compare("Execute", sRight, true) == 0)
                                {
                                    // This uses the same state mapping as for tables and views,
                                    // applied to the Execute right.
                                    if (string.Compare("GRANT", sPermissionType, true) == 0)
                                    {
                                        oSqlDBHandler.ExecNonQuery("grant " + sRight + " on " + QuoteIdentifier(sObjectName) + " to " + QuoteIdentifier(Request["UserName"].ToString()));
                                    }
                                    else if (string.Compare("REVOKE", sPermissionType, true) == 0)
                                    {
                                        oSqlDBHandler.ExecNonQuery("deny " + sRight + " on " + QuoteIdentifier(sObjectName) + " to " + QuoteIdentifier(Request["UserName"].ToString()));
                                    }
                                    else
                                    {
                                        oSqlDBHandler.ExecNonQuery("revoke " + sRight + " on " + QuoteIdentifier(sObjectName) + " to " + QuoteIdentifier(Request["UserName"].ToString()));
                                    }
                                }
                            }


                        }
                    }
                }
                // This is reached only when every statement succeeded. The user name is
                // URL-encoded, with apostrophes turned into %27, to fit the single-quoted script
                // string.
                Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'EditUser.aspx?User=" + HttpUtility.UrlEncode(Request["UserName"].ToString()).Replace("'", "%27") + "';\n</SCRIPT>");
            }

            catch  (Exception ex)
            {
                // A failing statement stops the loop; statements for earlier rights were already
                // sent.
                Response.Write(MsgHandlers.DisplayError(ex));
                Response.End();
            }
        }

        /* Changes the Image Src attribute based on wether its a SP/Table/View */
        protected string FetchImageSrc(string sValue)
        {
            // The type is matched case-insensitively, and the result is null for any type other
            // than P, U or V.
            string sRetValue = null;
            if (string.Compare(sValue, "P", true) == 0)
            {
                sRetValue = "images/small_Icons_Stored_Procedure.gif";
            }
            else if (string.Compare(sValue, "U", true) == 0)
            {
                sRetValue = "images/small_Icons_tables.gif";
            }
            else if (string.Compare(sValue, "V", true) == 0)
            {
                sRetValue = "images/small_Icons_views.gif";
            }
            return sRetValue;
        }

        /* Determines the Image BTN url based on the Protection Level.. */
        protected string FetchImageBtnUrl(string sProtectType)
        {

            // Any state other than GRANT or REVOKE, empty included, shows the unchecked image.
            string sRetValue = null;
            if (string.Compare(sProtectType, "GRANT", true) == 0)
            {
                sRetValue = "images/permissions_checked.gif";
            }
            else if (string.Compare(sProtectType, "REVOKE", true) == 0)
            {
                sRetValue = "images/permissions_redx.gif";
            }
            else
            {
                sRetValue = "images/permissions_unchecked.gif";
            }
            return sRetValue;
        }

        /* Changes the Image based on a click. */
        protected void ibtnClick(Object sender, CommandEventArgs e)
        {
            // Parse the Command Argument to find out what to do
            string sCArg = ((ImageButton)sender).CommandArgument;
            // The argument is split at the first underscore into right and state, the same way as
            // on save.
            string sPermissionType = sCArg.Substring(sCArg.IndexOf("_") + 1, sCArg.Length - ((sCArg.IndexOf("_") + 1)));
            string sRight = sCArg.Substring(0, sCArg.IndexOf("_"));

            // Clicks cycle GRANT to REVOKE, REVOKE to EMPTY, and anything else to GRANT, with the
            // image changing to match. Only the button changes here; the database is written on
            // save.
            if (string.Compare(sPermissionType, "GRANT", true) == 0)
            {
                 ((ImageButton)sender).CommandArgument = sRight + "_REVOKE";
                 ((ImageButton)sender).ImageUrl = "images/permissions_redx.gif";
            }
            else if (string.Compare(sPermissionType, "REVOKE", true) == 0)
            {
                 ((ImageButton)sender).CommandArgument = sRight + "_EMPTY";
                 ((ImageButton)sender).ImageUrl = "images/permissions_unchecked.gif";
            }
            else
            {
                 ((ImageButton)sender).CommandArgument = sRight + "_GRANT";
                 ((ImageButton)sender).ImageUrl = "images/permissions_checked.gif";
            }
        } 
        
   }
}
