// Stand-in for Microsoft's data connection dialog library (Microsoft.Data.ConnectionUI), written for
// this project: a kind of data source and the providers that reach it.
using System.Collections.Generic;

namespace Microsoft.Data.ConnectionUI
{
	/// <summary>
	/// A kind of data source offered by the dialog, with the providers it can be reached through.
	/// </summary>
	public class DataSource
	{
		public static readonly DataSource SqlDataSource = new DataSource("Microsoft SQL Server", DataProvider.SqlDataProvider);
		public static readonly DataSource SqlFileDataSource = new DataSource("Microsoft SQL Server Database File", DataProvider.SqlDataProvider);
		public static readonly DataSource OracleDataSource = new DataSource("Oracle Database", DataProvider.OracleDataProvider);
		public static readonly DataSource AccessDataSource = new DataSource("Microsoft Access Database File", DataProvider.OleDBDataProvider);
		public static readonly DataSource OdbcDataSource = new DataSource("Microsoft ODBC Data Source", DataProvider.OdbcDataProvider);

		private readonly string _displayName;
		private readonly List<DataProvider> _providers = new List<DataProvider>();

		public DataSource(string displayName, params DataProvider[] providers)
		{
			_displayName = displayName;
			_providers.AddRange(providers);
		}

		/// <summary>
		/// Providers offered for this source, the first one selected by default.
		/// </summary>
		public ICollection<DataProvider> Providers { get { return _providers; } }

		public override string ToString() { return _displayName; }
	}
}
