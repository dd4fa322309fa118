/*
 * Builds a CREATE TABLE statement from a form of column rows. Page_Load binds 64 blank rows.
 * Column types come from master..systypes through GetDataTypes. OnDataTypeChange fills and enables
 * the length, precision and scale boxes to suit the chosen type. The first column's controls carry
 * an FR suffix and are found in dlFields.Controls[0]; the other columns live in dlFields.Items.
 * btnSave_Click joins the first column with the others into one statement, runs it, and sends the
 * main frame to the new table's properties page.
 */
namespace SqlEntManager
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for NewTable.
	/// </summary>
	public class NewTable : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtTableName;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.DataList dlFields;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				DataTable dt = new DataTable("Fields");
				
				dt.Columns.Add("id",typeof(System.String));
				dt.Columns.Add("pk",typeof(System.String));
				dt.Columns.Add("name",typeof(System.String));
				dt.Columns.Add("type",typeof(System.String));
				dt.Columns.Add("length",typeof(System.String));
				dt.Columns.Add("precision",typeof(System.String));
				dt.Columns.Add("scale",typeof(System.String));
				dt.Columns.Add("nullable",typeof(System.String));
				dt.Columns.Add("default",typeof(System.String));
				dt.Columns.Add("identity",typeof(System.String));
				dt.Columns.Add("seed",typeof(System.String));
				dt.Columns.Add("increment",typeof(System.String));

				// Sixty-four rows give at most 64 columns beyond the first. Each row holds only
				// its index, with every other field empty.
				for(int i=0;i<64;i++)
					dt.Rows.Add(new object[12] {i.ToString(),"","","","","","","","","","",""});

				dlFields.DataSource = dt;
				dlFields.DataBind();
			}
		}

		protected DataTable GetDataTypes()
		{
			// Get the Handler
			SqlDBHandler sqlHandler = (SqlDBHandler)Session["SqlDBHandler"];
			
			// Create the DataTable
			DataTable dt = new DataTable("DataTypes");
			DataTable dtTypes;
			
			try
			{
				// The rows are copied into a table with typed columns, so callers can filter by
				// name and read xtype as an Int32. On error the response ends with the message.
				dtTypes = sqlHandler.ExecDT(@"select name, xtype, length, xprec, xscale, allownulls from master..systypes");
				
				
				dt.Columns.Add("name",typeof(System.String));
				dt.Columns.Add("xtype",typeof(System.Int32));
				dt.Columns.Add("length",typeof(System.Int32));
				dt.Columns.Add("xprec",typeof(System.Int32));
				dt.Columns.Add("xscale",typeof(System.Int32));
				dt.Columns.Add("allownulls",typeof(System.Boolean));
				
				foreach(DataRow dr in dtTypes.Rows)
				{
					dt.Rows.Add(new object[6] { dr["name"].ToString() ,
												  System.Convert.ToInt32(dr["xtype"].ToString()) ,
												  System.Convert.ToInt32(dr["length"].ToString()),
												  System.Convert.ToInt32(dr["xprec"].ToString()),
												  System.Convert.ToInt32(dr["xscale"].ToString()),
												  System.Convert.ToBoolean(dr["allownulls"].ToString())} );
				}
			}
			catch(Exception e)
			{
				Response.Write(MsgHandlers.DisplayError(e));
				Response.End();
			}
			return dt;
		}

		/// <summary>
		/// Only the first-column seed and increment boxes follow this check box; the Items rows
		/// have none.
		/// </summary>
		protected void OnIdentityClick(object sender, System.EventArgs e)
		{
			((TextBox)dlFields.Controls[0].FindControl("txtSeedFR")).Enabled = ((CheckBox) sender).Checked;
			((TextBox)dlFields.Controls[0].FindControl("txtIncrementFR")).Enabled = ((CheckBox) sender).Checked;
		}

		protected void OnDataTypeChange(object sender, System.EventArgs e)
		{
			// The chosen type's name is placed in single quotes in a filter such as name = 'int'.
			// Only the first match is used.
			DataRow[] rows = GetDataTypes().Select("name = '" + ((DropDownList)sender).Items[((DropDownList)sender).SelectedIndex].Text + "'");

			// The first column's list is matched by its ID. Any other list is found by comparing
			// ClientIDs across the Items rows.
			if(String.Compare(((DropDownList)sender).ID,"cboTypeFR",true)==0)
			{
				((TextBox)dlFields.Controls[0].FindControl("txtLengthFR")).Text = rows[0]["length"].ToString();
				((TextBox)dlFields.Controls[0].FindControl("txtPrecisionFR")).Text = rows[0]["xprec"].ToString();
				((TextBox)dlFields.Controls[0].FindControl("txtScaleFR")).Text = rows[0]["xscale"].ToString();

				// The type's systypes length, xprec and xscale are copied first. Then, for
				// example, a type labelled varchar (167) enables only length, and a type labelled
				// decimal enables only precision and scale.
				switch(System.Convert.ToInt32(rows[0]["xtype"]))
				{
					case 108:	//numeric
					case 106:	//decimal
						{
							((TextBox)dlFields.Controls[0].FindControl("txtLengthFR")).Enabled=false;
							((TextBox)dlFields.Controls[0].FindControl("txtPrecisionFR")).Enabled=true;
							((TextBox)dlFields.Controls[0].FindControl("txtScaleFR")).Enabled=true;
							break;
						}
					case 165:	//varbinary
					case 167:	//varchar
					case 173:	//binary
					case 175:	//char
					case 231:	//nvarchar
					case 239:	//nchar
						{
							((TextBox)dlFields.Controls[0].FindControl("txtLengthFR")).Enabled=true;
							((TextBox)dlFields.Controls[0].FindControl("txtPrecisionFR")).Enabled=false;
							((TextBox)dlFields.Controls[0].FindControl("txtScaleFR")).Enabled=false;
							break;
						}
					default:
						{
							((TextBox)dlFields.Controls[0].FindControl("txtLengthFR")).Enabled=false;
							((TextBox)dlFields.Controls[0].FindControl("txtPrecisionFR")).Enabled=false;
							((TextBox)dlFields.Controls[0].FindControl("txtScaleFR")).Enabled=false;
							break;
						}

				}
	
			}
			else
			{

				for(int i=0;i<dlFields.Items.Count;i++)
				{
					for(int j = 0; j < dlFields.Items[i].Controls.Count ; j++)
					{
						if(String.Compare(((DropDownList)sender).ClientID,dlFields.Items[i].Controls[j].ClientID,true)==0)
						{
							((TextBox)dlFields.Items[i].FindControl("txtLength")).Text = rows[0]["length"].ToString();
							((TextBox)dlFields.Items[i].FindControl("txtPrecision")).Text = rows[0]["xprec"].ToString();
							((TextBox)dlFields.Items[i].FindControl("txtScale")).Text = rows[0]["xscale"].ToString();

							switch(System.Convert.ToInt32(rows[0]["xtype"]))
							{
								case 108:	//numeric
								case 106:	//decimal
									{
										((TextBox)dlFields.Items[i].FindControl("txtLength")).Enabled=false;
										((TextBox)dlFields.Items[i].FindControl("txtPrecision")).Enabled=true;
										((TextBox)dlFields.Items[i].FindControl("txtScale")).Enabled=true;
										break;
									}
								case 165:	//varbinary
								case 167:	//varchar
								case 173:	//binary
								case 175:	//char
								case 231:	//nvarchar
								case 239:	//nchar
									{
										((TextBox)dlFields.Items[i].FindControl("txtLength")).Enabled=true;
										((TextBox)dlFields.Items[i].FindControl("txtPrecision")).Enabled=false;
										((TextBox)dlFields.Items[i].FindControl("txtScale")).Enabled=false;
										break;
									}
								default:
									{
										((TextBox)dlFields.Items[i].FindControl("txtLength")).Enabled=false;
										((TextBox)dlFields.Items[i].FindControl("txtPrecision")).Enabled=false;
										((TextBox)dlFields.Items[i].FindControl("txtScale")).Enabled=false;
										break;
									}

							}
							// Moving i past the count, together with the break, ends both loops
							// once the matching row has been updated.
							i = dlFields.Items.Count+10;
							break;
						}
					}
				}
			}
		}

		/* Wraps a name in brackets so it can be used as an identifier in a statement. */
		private static string QuoteName(string sName)
		{
			// A closing bracket inside the name is doubled, so a]b becomes [a]]b].
			return "[" + sName.Replace("]","]]") + "]";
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

		protected void btnSave_Click(object sender, System.EventArgs e)
		{
			// With an empty table name nothing is built or run.
			if(txtTableName.Text.Length>0)
			{
				SqlDBHandler sqlHandler = (SqlDBHandler)Session["SqlDBHandler"];
	
				try
				{
					string query = "CREATE TABLE " + QuoteName(txtTableName.Text) + " (";
					string sFields = null;
					string sConst = null;
					// Starts as the filegroup clause. An image column adds TEXTIMAGE_ON once.
					string sText = " ON [PRIMARY]";

					// The first column is used only when its name box is filled; otherwise sFields
					// stays null.
					TextBox txtName = (TextBox)dlFields.Controls[0].FindControl("txtNameFR");
					
					if(txtName.Text.Length>0)
					{
						CheckBox chkPK = (CheckBox)dlFields.Controls[0].FindControl("chkPKFR");
						DropDownList cboType = (DropDownList)dlFields.Controls[0].FindControl("cboTypeFR");
						TextBox txtLength = (TextBox)dlFields.Controls[0].FindControl("txtLengthFR");
						TextBox txtPrecision = (TextBox)dlFields.Controls[0].FindControl("txtPrecisionFR");
						TextBox txtScale = (TextBox)dlFields.Controls[0].FindControl("txtScaleFR");
						CheckBox chkNull = (CheckBox)dlFields.Controls[0].FindControl("chkNullFR");
						TextBox txtDF = (TextBox)dlFields.Controls[0].FindControl("txtDefaultFR");
						CheckBox chkId = (CheckBox)dlFields.Controls[0].FindControl("chkIdentityFR");
						TextBox txtSeed = (TextBox)dlFields.Controls[0].FindControl("txtSeedFR");
						TextBox txtIncrement = (TextBox)dlFields.Controls[0].FindControl("txtIncrementFR");

						// The list item's Value holds the xtype and its Text holds the type name.
						// Lengths, precision and scale go through Convert.ToInt32, so an empty or
						// non-numeric box throws, and the catch shows the error.
						switch(System.Convert.ToInt32(cboType.SelectedItem.Value))
						{
							case 108:	//numeric
							case 106:	//decimal
								{
									sFields += QuoteName(txtName.Text) + " [" + cboType.SelectedItem.Text + "](" + Convert.ToInt32(txtPrecision.Text) + "," + Convert.ToInt32(txtScale.Text) + ")" ;
									break;
								}
							case 165:	//varbinary
							case 167:	//varchar
							case 173:	//binary
							case 175:	//char
							case 231:	//nvarchar
							case 239:	//nchar
								{
									sFields += QuoteName(txtName.Text) + " [" + cboType.SelectedItem.Text + "] (" + Convert.ToInt32(txtLength.Text) + ") ";
									break;
								}
							default:
								{
									sFields += QuoteName(txtName.Text) + " [" + cboType.SelectedItem.Text + "] " ;
									break;
								}

						}						
						// Identity takes precedence: seed 1 and increment 1 give IDENTITY (1,1)
						// NOT NULL, and the null and default choices are then skipped.
						if(chkId.Checked)
							sFields += " IDENTITY (" + Convert.ToInt32(txtSeed.Text) + "," + Convert.ToInt32(txtIncrement.Text) + ") NOT NULL "; 
						else
						{
							if(chkNull.Checked)
								sFields += " NULL ";
							else
								sFields += " NOT NULL ";
	
							// The constraint is named DF_table_column in brackets. The default
							// text goes inside DEFAULT ( ) exactly as typed.
							if(txtDF.Text.Length>0)
								sFields += " CONSTRAINT " + QuoteName("DF_" + txtTableName.Text + "_" + txtName.Text) + " DEFAULT (" + txtDF.Text + ") ";
						}
					}
	
					for(int i=0;i<dlFields.Items.Count;i++)
					{
						for(int j = 0; j < dlFields.Items[i].Controls.Count ; j++)
						{
							// Each row is handled when one of its controls has txtColName in its
							// ClientID. Rows whose name box is empty are skipped.
							if(dlFields.Items[i].Controls[j].ClientID.IndexOf("txtColName",0) != -1)
							{
								TextBox txtColName = (TextBox)dlFields.Items[i].FindControl("txtColName");
								if(txtColName.Text.Length>0)
								{
									CheckBox chkPK = (CheckBox)dlFields.Items[i].FindControl("chkPK");
									DropDownList cboType = (DropDownList)dlFields.Items[i].FindControl("cboType");
									TextBox txtLength = (TextBox)dlFields.Items[i].FindControl("txtLength");
									TextBox txtPrecision = (TextBox)dlFields.Items[i].FindControl("txtPrecision");
									TextBox txtScale = (TextBox)dlFields.Items[i].FindControl("txtScale");
									CheckBox chkNull = (CheckBox)dlFields.Items[i].FindControl("chkNull");
									TextBox txtDefault = (TextBox)dlFields.Items[i].FindControl("txtDefault");
									
									// Appending to a null string starts it, so only columns after
									// the first found get a separating comma.
									if(sConst != null)
									{
										sConst += " , ";
									}
								
									switch(System.Convert.ToInt32( cboType.SelectedItem.Value))
									{
										case 34:	//image
											{
												// However many image columns there are, the clause
												// is added only once.
												if(sText.IndexOf("TEXTIMAGE_ON") == -1)
													sText += " TEXTIMAGE_ON [PRIMARY]";
												sConst += QuoteName(txtColName.Text) + " [" + cboType.SelectedItem.Text + "] ";
												break;
											}
										case 108:	//numeric
										case 106:	//decimal
											{
												sConst += QuoteName(txtColName.Text) + " [" + cboType.SelectedItem.Text + "](" + Convert.ToInt32(txtPrecision.Text) + "," + Convert.ToInt32(txtScale.Text) + ")" ;
												break;
											}
										case 165:	//varbinary
										case 167:	//varchar
										case 173:	//binary
										case 175:	//char
										case 231:	//nvarchar
										case 239:	//nchar
											{
												sConst += QuoteName(txtColName.Text) + " [" + cboType.SelectedItem.Text + "] (" + Convert.ToInt32(txtLength.Text) + ") ";
												break;
											}
										default:
											{
												sConst += QuoteName(txtColName.Text) + " [" + cboType.SelectedItem.Text + "] " ;
												break;
											}

									}
								
									if(chkNull.Checked)
										sConst += " NULL ";
									else
										sConst += " NOT NULL ";

									// These columns take the same DF_table_column default
									// constraint as the first column, without the identity option.
									if(txtDefault.Text.Length>0)
										sConst += " CONSTRAINT " + QuoteName("DF_" + txtTableName.Text + "_" + txtColName.Text) + " DEFAULT (" + txtDefault.Text + ") ";
								}
							}
						}
					}

					// A comma joins the first column to the rest. With no columns at all, both
					// parts are null, which concatenates as empty, and the server's error reaches
					// the catch.
					if(sFields != null)
					{
						sFields += " , ";
					}
						
					// For example, columns Id int identity and Name varchar(50) give CREATE TABLE
					// [T] ([Id] [int] IDENTITY (1,1) NOT NULL , [Name] [varchar] (50) NOT NULL )
					// ON [PRIMARY].
					query += sFields + sConst + " ) " + sText;
					sqlHandler.ExecNonQuery(query);
					// ' becomes %27 because the URL sits inside a single-quoted script string.
					this.Page.RegisterClientScriptBlock("frameTargetSet","<SCRIPT language=JavaScript>\nparent.frames[\"MainFrame\"].location = 'TableProperties.aspx?Table=" + System.Web.HttpUtility.UrlEncode(txtTableName.Text).Replace("'", "%27") + "';\n</SCRIPT>");
				}
				catch(Exception exc)
				{
					// Conversion failures and server errors both end here, and the message
					// replaces the page.
					Response.Write(MsgHandlers.DisplayError(exc));
					Response.End();
				}
			}
		}
	}
}
