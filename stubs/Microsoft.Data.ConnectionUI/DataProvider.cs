// Stand-in for Microsoft's data connection dialog library (Microsoft.Data.ConnectionUI), written for
// this project: a data provider, named by its ADO.NET invariant name for DbProviderFactories.
namespace Microsoft.Data.ConnectionUI
{
	/// <summary>
	/// An ADO.NET provider that a data source can be reached through.
	/// </summary>
	public class DataProvider
	{
		public static readonly DataProvider SqlDataProvider = new DataProvider("System.Data.SqlClient", ".NET Framework Data Provider for SQL Server");
		public static readonly DataProvider OracleDataProvider = new DataProvider("System.Data.OracleClient", ".NET Framework Data Provider for Oracle");
		public static readonly DataProvider OleDBDataProvider = new DataProvider("System.Data.OleDb", ".NET Framework Data Provider for OLE DB");
		public static readonly DataProvider OdbcDataProvider = new DataProvider("System.Data.Odbc", ".NET Framework Data Provider for ODBC");

		private readonly string _name;
		private readonly string _displayName;

		public DataProvider(string name, string displayName)
		{
			_name = name;
			_displayName = displayName;
		}

		/// <summary>
		/// Invariant name of the provider, as DbProviderFactories.GetFactory takes it.
		/// </summary>
		public string Name { get { return _name; } }

		public override string ToString() { return _displayName; }
	}
}
