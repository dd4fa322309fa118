/*
 * Shows a stored procedure's definition for editing and saves it back. The name comes from the SP
 * request value on every load. On the first load the text is rebuilt from sp_helptext rows, or a
 * skeleton CREATE statement is shown when the name is empty. Saving hands a bracket-quoted DROP
 * statement and the edited text together to the session's handler, then points MainFrame at the
 * procedure list.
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
	/// Summary description for EditStoredProc.
	/// </summary>
	public class EditStoredProc : System.Web.UI.Page
	{
		/// <summary>
		/// Page_Load sets this field, and it runs before the save click handler, so the field holds
		/// the request value by the time the save runs.
		/// </summary>
		private string sStoredProc = null;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.TextBox txtSPText;


		protected void Page_Load(object sender, System.EventArgs e)
		{
			sStoredProc = Request["SP"].ToString();

			// The else below belongs to the inner if, so both the query and the skeleton text
			// happen only on the first load.
			if (!IsPostBack)
			if (sStoredProc.Length > 0)
			{

                SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
                try
                {
                    // Quotes are doubled so the name stays inside the string literal. sp_helptext
                    // returns the definition split over rows, which the loop joins back in order.
                    DataSet oDS = oSqlDBHandler.ExecDS("exec sp_helptext '" + sStoredProc.Replace("'", "''") + "'");

                    foreach (DataRow oRow in oDS.Tables[0].Rows)
                    {
                        txtSPText.Text += oRow["text"].ToString();
                    }

                }
                catch  (Exception ex)
                {
                    Response.Write(MsgHandlers.DisplayError(ex));
                    Response.End();
                }
            }

            else
            {
                txtSPText.Text = "CREATE PROCEDURE [OWNER].[PROCEDURE NAME] AS";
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
			// Closing brackets are doubled so the name cannot end the identifier early; for
			// example, a]b becomes [a]]b].
			return "[" + sName.Replace("]", "]]") + "]";
		}

		protected void btnSave_Click(object sender, System.EventArgs e)
		{
			if (sStoredProc != null)
			{
                SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
                try
                {
                    // The drop statement and the edited text go to the handler in one call.
                    // MainFrame is redirected only when that call returns without an exception.
                    oSqlDBHandler.ExecDropObject("DROP Procedure " + QuoteIdentifier(sStoredProc), txtSPText.Text);
                    Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'ListStoredProcs.aspx';\n</SCRIPT>");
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
