/*
 * Shows a view's definition for editing and saves it back, the view being named by the View
 * request value. The first load rebuilds the text from sp_helptext rows, or shows a skeleton
 * CREATE VIEW when the name is empty. Saving passes a bracket-quoted DROP statement with the
 * edited text to the session's handler and then points MainFrame at the view list.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SqlEntManager
{
	/// <summary>
	/// Summary description for EditView.
	/// </summary>
	public class EditView : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.TextBox txtView;

 		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				// An empty View value means a new view, so the skeleton statement is shown instead
				// of running a query.
				if (Request["View"].ToString().Length > 0)
				{

                    SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
                    try
                    {
                        // Quotes are doubled so the name stays inside the literal. The text rows
                        // are appended in the order returned to rebuild the whole definition.
                        DataTable oTable = oSqlDBHandler.ExecDT("exec sp_helptext '" + Request["View"].ToString().Replace("'", "''") + "'");

                        foreach (DataRow oRow in oTable.Rows)
                        {
                            txtView.Text += oRow["text"].ToString();
                        }

                    }
                    catch (Exception ex)
                    {
                        Response.Write(MsgHandlers.DisplayError(ex));
                        Response.End();
                    }
                }
				else
				{
					txtView.Text = "CREATE VIEW [VIEW NAME] AS";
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

        /* Wraps a name in brackets so it can be used as an identifier in a statement. */
        private static string QuoteIdentifier(string sName)
        {
            // Closing brackets are doubled so the name stays one identifier; for example, a]b
            // becomes [a]]b].
            return "[" + sName.Replace("]", "]]") + "]";
        }

        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            try
            {
                // The view name is read from the request again on this postback. The drop
                // statement and the edited text reach the handler together.
                oSqlDBHandler.ExecDropObject("DROP View " + QuoteIdentifier(Request["View"].ToString()), txtView.Text);
                Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'ListViews.aspx';\n</SCRIPT>");
            }
            catch (Exception ex)
            {
                Response.Write(MsgHandlers.DisplayError(ex));
                Response.End();
            }
        }

    }
}
