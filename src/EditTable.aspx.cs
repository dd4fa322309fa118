/*
 * Shows the columns of the table named by the Table request value as an editable DataList, one
 * item per column. GetColumns turns sp_columns output into a fixed seven-column DataTable, which
 * feeds the list on first load. As each item is created during that binding, OnItemCreated fills
 * the item's DropDownList with the types from systypes (through GetDataTypes) and selects the
 * column's own type. When a type is changed, OnDataTypeChange finds the item holding that list,
 * copies the type's default length, precision and scale into the item's text boxes, and enables
 * only the boxes that type uses.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SqlEntManager
{
	/// <summary>
	/// Summary description for EditTable.
	/// </summary>
	public class EditTable : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtTableName;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.DataList dlColumns;

		/// <summary>
		/// This method is private, so it runs because InitializeComponent attaches it to Load.
		/// Binding only on first load lets postbacks rebuild the items from view state.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				dlColumns.DataSource = this.GetColumns();
				dlColumns.DataBind();
			}
		}

		#region Get Methods
		protected DataTable GetColumns()
		{
			SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
			DataTable columns = new DataTable("Columns");

			try
			{
				// A missing Table value makes ToString throw inside the try, and that is reported
				// like a database error.
				DataTable dt = myCon.ExecDT("exec sp_columns '" + EscapeSql(Request["Table"].ToString()) + "'");

				// Define the columns of the datatable
				columns.Columns.Add("name", typeof(string));
				columns.Columns.Add("type", typeof(string));
				columns.Columns.Add("length", typeof(Int32));
				columns.Columns.Add("precision", typeof(Int32));
				columns.Columns.Add("scale", typeof(Int32));
				columns.Columns.Add("nullable", typeof(bool));
				columns.Columns.Add("default", typeof(string));

				// Load the table with the good stuff
				foreach (DataRow row in dt.Rows)
				{
					// Values are converted through their string form. A NULL scale becomes 0,
					// nullable is true only for the text 1, and a NULL column_def becomes an empty
					// string. A NULL length or precision turns into an empty string, which
					// Convert.ToInt32 rejects, ending the page with an error.
					columns.Rows.Add(new object[] { row["column_name"].ToString(), row["type_name"].ToString(), Convert.ToInt32(row["length"].ToString()), Convert.ToInt32(row["precision"].ToString()), Convert.IsDBNull(row["scale"]) ? 0 : Convert.ToInt32(row["scale"].ToString()), row["nullable"].ToString() == "1", Convert.IsDBNull(row["column_def"]) ? String.Empty : row["column_def"].ToString() });
				}
			}
			catch (Exception innerEx)
			{
				Response.Write(MsgHandlers.DisplayError(innerEx));
				Response.End();
			}
			// On success this returns the filled table; after an error, Response.End has already
			// stopped the request.
			return columns;
		}
		#endregion

		#region Custom Datalist Column Events
		protected void OnItemCreated(object sender, DataListItemEventArgs e)
		{
			// DataItem is set only while the list is being data bound, so items rebuilt from view
			// state on postback are skipped and keep their restored selections. Each bound item
			// runs its own systypes query through GetDataTypes.
			DataRowView drv = (DataRowView)e.Item.DataItem;

			if (drv != null)
			{
				foreach (Control c in e.Item.Controls)
				{
					// This compares the exact type name of each direct child, so controls nested
					// deeper or derived from DropDownList are not handled.
					if (String.Compare(c.GetType().ToString(), "System.Web.UI.WebControls.DropDownList", true) == 0)
					{
						((DropDownList)c).DataSource = this.GetDataTypes();
						((DropDownList)c).DataTextField = "name";
						((DropDownList)c).DataValueField = "xtype";
						((DropDownList)c).DataBind();

						for (int i = 0; i < ((DropDownList)c).Items.Count; i++)
						{
							// The item whose text equals the column's type, ignoring case, is
							// selected and all others are cleared. The matched text is rewritten
							// in the column's casing; for example, a systypes name of Int would
							// show as int when sp_columns reports int.
							if (String.Compare(((DropDownList)c).Items[i].Text, drv.Row["type"].ToString(), true) == 0)
							{
								((DropDownList)c).Items[i].Text = drv.Row["type"].ToString();
								((DropDownList)c).Items[i].Selected = true;
							}
							else
							{
								((DropDownList)c).Items[i].Selected = false;
							}
						}
						// Bound once: the item's own DataBind must not bind the list again and lose the selection
						((DropDownList)c).DataSource = null;
					}
				}
			}
		}

		protected void OnIdentityClick(object sender, System.EventArgs e)
		{

		}

		protected DataTable GetDataTypes()
		{
			SqlDBHandler myCon = (SqlDBHandler)Session["SqlDBHandler"];
			DataTable columns = new DataTable("DataTypes");

			try
			{
				// Every systypes row is read and retyped through its string form. The allownulls
				// conversion relies on that text being True or False.
				DataTable dt = myCon.ExecDT("select name, xtype, length, xprec, xscale, allownulls from systypes");

				// Define the columns of the datatable
				columns.Columns.Add("name", typeof(string));
				columns.Columns.Add("xtype", typeof(int));
				columns.Columns.Add("length", typeof(Int32));
				columns.Columns.Add("xprec", typeof(Int32));
				columns.Columns.Add("xscale", typeof(Int32));
				columns.Columns.Add("allownulls", typeof(bool));

				// Load the table with the good stuff
				foreach (DataRow row in dt.Rows)
				{
					columns.Rows.Add(new object[] { row["name"].ToString(), Convert.ToInt32(row["xtype"].ToString()), Convert.ToInt32(row["length"].ToString()), Convert.ToInt32(row["xprec"].ToString()), Convert.ToInt32(row["xscale"].ToString()), Convert.ToBoolean(row["allownulls"].ToString()) });
				}
			}
			catch (Exception innerEx)
			{
				Response.Write(MsgHandlers.DisplayError(innerEx));
				Response.End();
			}
			return columns;
		}

		protected void OnDataTypeChange(object sender, System.EventArgs e)
		{
			// The sender is the list that changed. Its selected Text is looked up in a fresh
			// systypes table with DataTable.Select, whose filter syntax also escapes quotes by
			// doubling. rows[0] assumes the name is found.
			DataRow[] rows = this.GetDataTypes().Select("name = '" + EscapeSql(((DropDownList)sender).Items[((DropDownList)sender).SelectedIndex].Text) + "'");
			for (int j = 0; j < dlColumns.Items.Count; j++)
			{
				for (int i = 0; i < dlColumns.Items[j].Controls.Count; i++)
				{
					// Only the direct children of each item are compared, by ClientID, to find the
					// item that owns the changed list.
					if (String.Compare(((DropDownList)sender).ClientID, dlColumns.Items[j].Controls[i].ClientID, true) == 0)
					{
						((TextBox)dlColumns.Items[j].FindControl("txtLength")).Text = rows[0]["length"].ToString();
						((TextBox)dlColumns.Items[j].FindControl("txtPrecision")).Text = rows[0]["xprec"].ToString();
						((TextBox)dlColumns.Items[j].FindControl("txtScale")).Text = rows[0]["xscale"].ToString();

						// Character and binary types enable only the length box, while decimal and
						// numeric enable precision and scale. Every other type has all three boxes
						// disabled, though they still show the systypes defaults.
						switch (Convert.ToInt32(rows[0]["xtype"]))
						{
							case 231: // nvarchar
							case 239: // nchar
							case 167: // varchar
							case 165: // varbinary
							case 175: // char
							case 173: // binary
								((TextBox)dlColumns.Items[j].FindControl("txtLength")).Enabled = true;
								((TextBox)dlColumns.Items[j].FindControl("txtPrecision")).Enabled = false;
								((TextBox)dlColumns.Items[j].FindControl("txtScale")).Enabled = false;
								break;
							case 106: // decimal
							case 108: // numeric
								((TextBox)dlColumns.Items[j].FindControl("txtLength")).Enabled = false;
								((TextBox)dlColumns.Items[j].FindControl("txtPrecision")).Enabled = true;
								((TextBox)dlColumns.Items[j].FindControl("txtScale")).Enabled = true;
								break;
							default:
								((TextBox)dlColumns.Items[j].FindControl("txtLength")).Enabled = false;
								((TextBox)dlColumns.Items[j].FindControl("txtPrecision")).Enabled = false;
								((TextBox)dlColumns.Items[j].FindControl("txtScale")).Enabled = false;
								break;
						}
						// Pushing j past the end and then breaking ends both loops once the owning
						// item has been handled.
						j = dlColumns.Items.Count + 10;
						break;					
					}
				}
			}
		}
		#endregion

		private static string EscapeSql(string value)
		{
			// Doubles single quotes; null stays null.
			return value == null ? null : value.Replace("'", "''");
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
