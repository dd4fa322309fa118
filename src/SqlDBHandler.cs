namespace SqlEntManager
{
	using System;
	using System.Data;
	using System.Data.SqlClient;

	/// <summary>
	///		Summary description for SqlDBHandler.
	///		Holds the connection settings of the session and runs the queries of the pages.
	/// </summary>
	public class SqlDBHandler
	{
		private string m_sServer;
		private string m_sCatalog;
		private string m_sUserName;
		private string m_sPassword;

		public SqlDBHandler(string sServer, string sCatalog, string sUserName, string sPassword)
		{
			m_sServer = sServer;
			m_sCatalog = sCatalog;
			m_sUserName = sUserName;
			m_sPassword = sPassword;
		}

		public string Catalog
		{
			get { return m_sCatalog; }
			set { m_sCatalog = value; }
		}

		public string UserName
		{
			get { return m_sUserName; }
		}

		public string Password
		{
			set { m_sPassword = value; }
		}

		/* Opens a connection to the current catalog. */
		private SqlConnection Open()
		{
			SqlConnectionStringBuilder oBuilder = new SqlConnectionStringBuilder();
			oBuilder.DataSource = m_sServer;
			oBuilder.InitialCatalog = m_sCatalog;
			oBuilder.UserID = m_sUserName;
			oBuilder.Password = m_sPassword;

			SqlConnection oConnection = new SqlConnection(oBuilder.ConnectionString);
			oConnection.Open();
			return oConnection;
		}

		public DataTable ExecDT(string sSQL)
		{
			DataTable oTable = new DataTable();
			using (SqlConnection oConnection = Open())
			{
				new SqlDataAdapter(sSQL, oConnection).Fill(oTable);
			}
			return oTable;
		}

		public DataSet ExecDS(string sSQL)
		{
			DataSet oDataSet = new DataSet();
			using (SqlConnection oConnection = Open())
			{
				new SqlDataAdapter(sSQL, oConnection).Fill(oDataSet);
			}
			return oDataSet;
		}

		/* Runs the statement with its values as the parameters @p0, @p1, ... */
		public int ExecNonQuery(string sSQL, params object[] aValues)
		{
			using (SqlConnection oConnection = Open())
			{
				SqlCommand oCommand = new SqlCommand(sSQL, oConnection);
				for (int i = 0; i < aValues.Length; i++)
					oCommand.Parameters.AddWithValue("@p" + i, aValues[i]);
				return oCommand.ExecuteNonQuery();
			}
		}

		/* Runs the statement inside a transaction. */
		public int ExecTran(string sSQL)
		{
			using (SqlConnection oConnection = Open())
			{
				SqlTransaction oTransaction = oConnection.BeginTransaction();
				try
				{
					int iRows = new SqlCommand(sSQL, oConnection, oTransaction).ExecuteNonQuery();
					oTransaction.Commit();
					return iRows;
				}
				catch
				{
					oTransaction.Rollback();
					throw;
				}
			}
		}

		/* Replaces an object: drops the old one (if there is one) and creates the new one in one transaction. */
		public void ExecDropObject(string sDropSQL, string sCreateSQL)
		{
			using (SqlConnection oConnection = Open())
			{
				SqlTransaction oTransaction = oConnection.BeginTransaction();
				try
				{
					new SqlCommand(sDropSQL, oConnection, oTransaction).ExecuteNonQuery();
				}
				catch (SqlException)
				{
					// A new object has nothing to drop.
				}
				try
				{
					new SqlCommand(sCreateSQL, oConnection, oTransaction).ExecuteNonQuery();
					oTransaction.Commit();
				}
				catch
				{
					oTransaction.Rollback();
					throw;
				}
			}
		}

		public DataTable GetTables()
		{
			return ExecDT("SELECT name FROM sysobjects WHERE xtype = 'U' ORDER BY name");
		}

		public DataTable GetViews()
		{
			return ExecDT("SELECT name FROM sysobjects WHERE xtype = 'V' ORDER BY name");
		}

		/* The state of a right: GRANT, REVOKE (denied) or EMPTY. */
		private static string PermissionColumn(int iAction, string sName)
		{
			return "COALESCE((SELECT CASE MAX(p.protecttype) WHEN 205 THEN 'GRANT' WHEN 206 THEN 'REVOKE' END FROM sysprotects p " +
				"WHERE p.id = o.id AND p.uid = u.uid AND p.action = " + iAction + "), 'EMPTY') AS [" + sName + "]";
		}

		/* One row per table, view and stored procedure with the rights of the user on it. */
		public DataTable GetPermissions(string sUserName)
		{
			string sSQL = "SELECT RTRIM(o.xtype) AS type, o.name, " +
				PermissionColumn(193, "Select") + ", " + PermissionColumn(195, "Insert") + ", " +
				PermissionColumn(197, "Update") + ", " + PermissionColumn(196, "Delete") + ", " +
				PermissionColumn(26, "References") + ", " + PermissionColumn(224, "Execute") +
				" FROM sysobjects o, sysusers u WHERE u.name = @UserName AND o.xtype IN ('U', 'V', 'P') ORDER BY o.xtype, o.name";

			DataTable oTable = new DataTable();
			using (SqlConnection oConnection = Open())
			{
				SqlDataAdapter oAdapter = new SqlDataAdapter(sSQL, oConnection);
				oAdapter.SelectCommand.Parameters.AddWithValue("@UserName", sUserName);
				oAdapter.Fill(oTable);
			}
			return oTable;
		}
	}
}
