using System.Data.Common;

namespace BelneTra.BD
{
    public class ConnectionFactory
    {
        /// <summary>
        /// The field is static and shared, so concurrent calls can overwrite each other's
        /// connection before it is returned.
        /// </summary>
        static DbConnection conn;
        public static DbConnection CreaConexion(OrigenDeDatos dataSource)
        {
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
