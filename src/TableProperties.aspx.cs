/*
 * Shows the columns of the table named by the table request value and lets the user drop that
 * table. On the first load sp_columns fills the column list. Helper methods return the owner and
 * creation time through sp_help and turn column values into HTML fragments for key, identity and
 * null marks. Each helper that queries runs its own statement on every call.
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
	/// Summary description for TableProperties.
	/// </summary>
	public class TableProperties : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataList dlTableProps;


		protected void Page_Load(object sender, System.EventArgs e)
		{

			if (!IsPostBack)
			{
                SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
                try
                {
                    // Quotes are doubled so the table name stays inside the string literal.
                    dlTableProps.DataSource = oSqlDBHandler.ExecDT("exec sp_columns '" + Request["table"].ToString().Replace("'", "''") + "'");
                    dlTableProps.DataBind();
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

        protected void ibtnDropTable_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            try
            {
                // Closing brackets are doubled so the name stays one identifier. After the drop,
                // MainFrame goes back to Default.aspx.
                oSqlDBHandler.ExecTran("DROP TABLE [" + Request["table"].ToString().Replace("]", "]]") + "]");
                Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'Default.aspx';\n</SCRIPT>");
            }
            catch (Exception ex)
            {
                Response.Write(MsgHandlers.DisplayError(ex));
                Response.End();
            }

        }

        protected string FetchTableOwner()
        {
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            string sRetValue = "";
            try
            {
                DataTable oTable = oSqlDBHandler.ExecDT("exec sp_help '" + Request["table"].ToString().Replace("'", "''") + "'");
                // Reads the owner from the first returned row; an empty result raises an error
                // that is reported like a failed query.
                sRetValue = oTable.Rows[0]["owner"].ToString();
            }
            catch (Exception ex)
            {
                Response.Write(MsgHandlers.DisplayError(ex));
                Response.End();
            }

            return sRetValue;
        }

        protected string FetchTableCreation()
        {
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            string sRetValue = "";
            try
            {
                DataTable oTable = oSqlDBHandler.ExecDT("exec sp_help '" + Request["table"].ToString().Replace("'", "''") + "'");
                // This is the same sp_help call as FetchTableOwner, run again; only the creation
                // time is read from the first row.
                sRetValue = oTable.Rows[0]["created_datetime"].ToString();
            }
            catch (Exception ex)
            {
                Response.Write(MsgHandlers.DisplayError(ex));
                Response.End();
            }

            return sRetValue;
        }

        protected string FetchPKImage(string sValue)
        {
            string sRetValue = "&nbsp;";
            SqlDBHandler oSqlDBHandler = (SqlDBHandler)Session["SqlDBHandler"];
            try
            {
                // sp_pkeys runs on every call. The result is a key image when sValue matches a key
                // column name, ignoring case, and otherwise a non-breaking space so the cell is
                // not empty.
                DataTable oTable = oSqlDBHandler.ExecDT("exec sp_pkeys '" + Request["Table"].ToString().Replace("'", "''") + "'");

                foreach (DataRow oRow in oTable.Rows)
                {
                    if (string.Compare(sValue, oRow["COLUMN_NAME"].ToString(), true) == 0)
                    {
                        sRetValue = "<img src=\"images/key.gif\">";
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Response.Write(MsgHandlers.DisplayError(ex));
                Response.End();
            }

            return sRetValue;
        }

        protected string FetchIDImage(string sValue)
        {
            string sRetValue = "&nbsp;";
            // The match is case-sensitive, so "int identity" gets the image and "INT IDENTITY"
            // does not.
            if (sValue.IndexOf("identity", 0) != -1)
            {
                sRetValue = "<img src=\"images/checkbox.gif\">";
            }

            return sRetValue;
        }

        protected string GetDataType(string sValue)
        {
            string sRetValue = sValue;
            int iPos = sValue.IndexOf("identity", 0);
            // This drops the identity word and the space before it: for "int identity", iPos is 4
            // and the result is "int". A value that starts with identity (iPos 0) or lacks it
            // comes back unchanged.
            if (iPos > 0)
            {
                sRetValue = sValue.Substring(0,(iPos - 1));
            }

            return sRetValue;
        }

        protected string FetchNullImage(string sValue)
        {
            string sRetValue = "";

            // Only the exact string 1 gets the checkbox image. Anything else, including 0 or an
            // empty string, gives a blank cell.
            if (sValue == "1")
                sRetValue = "<img src=\"images/checkbox.gif\">";
            else
                sRetValue = "&nbsp;";

            return sRetValue;
        }

    }
}
