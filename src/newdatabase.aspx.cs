/*
 * Creates a new SQL Server database from the form fields. btnSave_Click assembles one CREATE
 * DATABASE statement with a data file and a log file, both named after the database and placed in
 * the folders typed by the user, and sends it through the session's SqlDBHandler. Names are
 * bracket- or quote-escaped and size fields pass CheckSize before concatenation. On success the
 * handler's Catalog is set to the new name and the MainFrame frame moves to
 * DatabaseProperties.aspx.
 */
namespace SqlEntManager
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using System.Web.UI.WebControls.WebParts;

	/// <summary>
	///		Summary description for NewDatabase.
	/// </summary>
	public class NewDatabase : Page
	{
		protected Button btnSave;
		protected TextBox txtDBName;
		protected TextBox txtDataFile;
		protected TextBox txtLogFile;
		protected TextBox txtInitSize;
		protected CheckBox chkAutoGrow;
		protected RadioButton radInMB;
		protected TextBox txtInMB;
		protected RadioButton radInPercent;
		protected TextBox txtInPercent;
		protected RadioButton radUnRestricted;
		protected RadioButton radRestrict;
		protected TextBox txtMaxSize;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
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

		private static string Quote(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Accepts only letters, digits and dots, so 10, 10MB and 2.5GB pass while "10 MB" throws
		/// ArgumentException, which btnSave_Click turns into the error page; null is returned
		/// unchanged.
		/// </summary>
		private static string CheckSize(string value)
		{
			if(value == null)
				return value;
			foreach(char ch in value)
			{
				if(!char.IsLetterOrDigit(ch) && ch != '.')
					throw new ArgumentException("Invalid size: " + value);
			}
			return value;
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			SqlDBHandler sqlDBHandler = (SqlDBHandler) Session["SqlDBHandler"];

			try
			{
				// Inside brackets a ] is escaped by doubling it, e.g. a]b becomes [a]]b].
				string strSQL = "CREATE DATABASE [" + this.txtDBName.Text.Replace("]", "]]") + "] "; 
				strSQL += " ON (NAME = N'" + Quote(txtDBName.Text) + "',"; 
				// Example: name Sales in folder D:\Data gives FILENAME N'D:\Data\Sales.mdf'; the
				// log clause below yields Sales_log and D:\Data\Sales_log.ldf.
				strSQL += " FILENAME = N'" + Quote(txtDataFile.Text) + "\\" + Quote(txtDBName.Text) + ".mdf' , "; 
				strSQL += " SIZE = " + CheckSize(this.txtInitSize.Text) + ",";
				// MAXSIZE appears only when radRestrict is checked, and the same value is used for
				// the data and log files.
				if(this.radRestrict.Checked)
				{
					strSQL += " MAXSIZE = " + CheckSize(this.txtMaxSize.Text) + ",";
				}
				strSQL += " FILEGROWTH = ";
				// Growth is 0 when auto-grow is off, the percent box plus % when radInPercent is
				// checked, and otherwise the MB box as typed.
				if(!this.chkAutoGrow.Checked)
				{
					strSQL += "0) ";
				}
				else if(this.radInPercent.Checked)
				{
					strSQL += CheckSize(this.txtInPercent.Text) + "%) ";
				}
				else
				{
					strSQL += CheckSize(this.txtInMB.Text) + ") ";
				}

				strSQL += " LOG ON (NAME = N'" + Quote(this.txtDBName.Text);
				strSQL += "_log', FILENAME = N'" + Quote(this.txtLogFile.Text) + "\\" + Quote(txtDBName.Text) + "_log.ldf' , ";
				if(this.radRestrict.Checked)
				{
					strSQL += " MAXSIZE = " + CheckSize(this.txtMaxSize.Text) + ",";
				}
				strSQL += " FILEGROWTH = ";
				if(!this.chkAutoGrow.Checked)
				{
					strSQL += "0) ";
				}
				else if(this.radInPercent.Checked)
				{
					strSQL += CheckSize(this.txtInPercent.Text) + "%) ";
				}
				else
				{
					strSQL += CheckSize(this.txtInMB.Text) + ") ";
				}
				strSQL += " COLLATE SQL_Latin1_General_CP1_CI_AS";

				sqlDBHandler.ExecNonQuery(strSQL);

				sqlDBHandler.Catalog = this.txtDBName.Text;

				this.Page.RegisterClientScriptBlock("frameTargetSet", "<SCRIPT language=JavaScript>\n" +
					"parent.frames[\"MainFrame\"].location = 'DatabaseProperties.aspx';\n" +
					"</SCRIPT>");
			}
			catch(Exception ex)
			{
				Response.Write(MsgHandlers.DisplayError(ex));
				Response.End();
			}

		}
	}
}
