using System.Data.Common;

namespace BelneTra.BD
{
    public class ConnectionFactory
    {
        /// <summary>
        /// Each call keeps its connection in its own variable, so concurrent calls each get theirs.
        /// </summary>
        public static DbConnection CreaConexion(OrigenDeDatos dataSource)
        {
            DbConnection conn;
            try
            {
                // Returns null instead of throwing when the source, its provider or its connection
                // string is missing.
                if (dataSource == null || dataSource.Proveedor == null || dataSource.CadenaDeConexion == null) return null;
                DbProviderFactory factory = DbProviderFactories.GetFactory(dataSource.Proveedor);
                conn = factory.CreateConnection();
                conn.ConnectionString = dataSource.CadenaDeConexion;
                conn.Open();
            }
            catch(DbException e)
            {
                throw e;
            }
            return conn;
        }
    }
}
