/*
 * Builds a form with one row per column of the table named in the request, from sp_columns, and
 * inserts one row from what the user types. ItemCreated formats each row's text box by column
 * type. GetDataType and GetData prepare the shown type and default. The click handler turns the
 * boxes into a parameterized insert, leaving out identity columns and boxes still holding their
 * default. On success it moves the main frame to the table's properties page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SqlEntManager
{
	/// <summary>
	///		Summary description for InsertTableData.
	/// </summary>
	public class InsertTableData : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnInsert;
		protected System.Web.UI.WebControls.DataList dlInsertData;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				// Get the Handler
				SqlDBHandler sqlHandler = (SqlDBHandler)Session["SqlDBHandler"];
				
				// Execute the query
				try
				{
					// sp_columns returns one row per column, with its type_name and default among
					// the fields the list binds.
					dlInsertData.DataSource = sqlHandler.ExecDT("exec sp_columns '" + Request["table"].ToString().Replace("'","''") + "'");
					dlInsertData.DataBind();
				}
				catch(Exception ex)
				{
					Response.Write(MsgHandlers.DisplayError(ex));
					Response.End();
				}
			}
		}

		protected void OnItemCreated(object sender, DataListItemEventArgs e)
		{
			// DataItem is null when items are rebuilt from view state on postback, so formatting
			// only happens while binding.
			DataRowView drview = (DataRowView)e.Item.DataItem;

			if(drview != null)
			{
				foreach(Control c in e.Item.Controls)
				{
					if(String.Compare(c.GetType().ToString(),"System.Web.UI.WebControls.TextBox",true)==0)
					{
						// "identity" must appear after the start, as in "int identity". Such
						// columns get a disabled single-line box; character, text and varbinary
						// columns get an empty multi-line box.
						if(drview.Row["type_name"].ToString().IndexOf("identity",0) > 0)
						{
							((TextBox)c).TextMode = TextBoxMode.SingleLine; 
							((TextBox)c).Enabled = false; 
						}
						else if(String.Compare("char",drview.Row["type_name"].ToString(),true)==0 ||
							String.Compare("varchar",drview.Row["type_name"].ToString(),true)==0 ||
							String.Compare("nchar",drview.Row["type_name"].ToString(),true)==0 ||
							String.Compare("nvarchar",drview.Row["type_name"].ToString(),true)==0 ||
							String.Compare("text",drview.Row["type_name"].ToString(),true)==0 ||
							String.Compare("ntext",drview.Row["type_name"].ToString(),true)==0 ||
							String.Compare("varbinary",drview.Row["type_name"].ToString(),true)==0)
						{
							((TextBox)c).Text = String.Empty;
							((TextBox)c).TextMode = TextBoxMode.MultiLine; 
						}
					}
				}
			}
		}

		protected string GetDataType(string sValue)
		{
			string sOut = sValue;
			
			//*** IS THIS AN IDENTITY FIELD ***//
			int iIdent = sValue.IndexOf("identity",0);
			if(iIdent > 0)
			{
				// "int identity" has the word at index 4, so this keeps "int" and drops the space
				// before it.
				sOut = sValue.Substring(0,iIdent-1);
			}
			
			return sOut;
		}
		
		protected string GetData(string sValue,string sDefault)
		{
			string sOut = String.Empty;
			
			//*** IS THIS AN IDENTITY FIELD ***//
			if(sValue.IndexOf("identity",0) > 0)
			{
				sOut = "Identity Column";
			}
			else if(sDefault.Length > 0)
			{
				// The outer two characters of the default are stripped: "(0)" gives 0, and
				// "('it''s')" gives 'it''s', which the next step shows as it's. This needs a
				// default of at least two characters.
				sOut = sDefault.Substring(1,sDefault.Length-2);
				// A text default is shown as its value, as it is inserted
				if(sOut.Length > 1 && sOut.StartsWith("'") && sOut.EndsWith("'"))
					sOut = sOut.Substring(1,sOut.Length-2).Replace("''","'");
			}
			return sOut;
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

		protected void btnInsert_Click(object sender, System.EventArgs e)
		{
			string sFields = null;
			string sValues = null;
			System.Collections.ArrayList alValues = new System.Collections.ArrayList();
			SqlDBHandler sqlHandler = (SqlDBHandler)Session["SqlDBHandler"];
			
			foreach (DataListItem di in dlInsertData.Items)
			{				
				foreach(Control c in di.Controls)
				{
					if(String.Compare(c.GetType().ToString(),"System.Web.UI.WebControls.TextBox",true)==0)
					{
						// Each value, without the blanks around it, is a parameter; an empty box is NULL
						string sValue = ((TextBox)c).Text.Trim();
						// A box that still holds the default shown for its column is left out, so the column takes that default
						if(((TextBox)c).Text.IndexOf("Identity",0)==-1 && sValue != ((Label)di.FindControl("lblDefault")).Text.Trim())
						{
							// With a non-empty default shown, an empty box is sent as NULL. With
							// no default, an empty box equals the empty label and is left out.
							if(sFields != null)
							{
								sFields += " , ";
							}
							if(sValues != null)
							{
								sValues += " , ";
							}
							
							sFields += QuoteName(((Label)di.FindControl("lblColName")).Text);
							// Placeholders are numbered by alValues.Count before the add, so names
							// and values line up: @p0 goes with the first value kept.
							sValues += "@p" + alValues.Count;
							alValues.Add(sValue.Length > 0 ? (object)sValue : DBNull.Value);
						}
					}
				}	
			}

			// Execute the query
			

			try
			{
				// Columns a and b with "x" and an empty box over a default give insert into [t]
				// ([a] , [b]) values (@p0 , @p1) with "x" and DBNull. With nothing kept, this
				// becomes default values.
				sqlHandler.ExecNonQuery("insert into " + QuoteName(Request["Table"].ToString()) + (sFields == null ? " default values" : " (" + sFields + ") values (" + sValues + ")"), alValues.ToArray());
				// ' becomes %27 because the URL sits inside a single-quoted script string.
				this.Page.RegisterClientScriptBlock("frameTargetSet","<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'TableProperties.aspx?Table=" + HttpUtility.UrlEncode(Request["Table"].ToString()).Replace("'", "%27") + "';\n</SCRIPT>");
			}
			catch(Exception ex)
			{
				Response.Write(MsgHandlers.DisplayError(ex));
				Response.End();
			}

		}

		private static string QuoteName(string sName)
		{
			// A closing bracket is doubled, so a]b becomes [a]]b].
			return "[" + sName.Replace("]","]]") + "]";
		}
	}
}
