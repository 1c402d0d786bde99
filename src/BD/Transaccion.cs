/*
 * Wraps one open connection and the transaction begun on it, so callers commit or roll back
 * through one object and a single Dispose releases both. Each log line names the transaction by
 * its hash code.
 */
using System;
using System.Data.Common;
using System.Diagnostics;

namespace BelneTra.BD
{
    public class Transaccion : IDisposable
    {
        private DbConnection Conx;
        private DbTransaction Trans;
        /// <summary>
        /// Takes ownership of conn, which must already be open, as CreaConexion leaves it. Dispose
        /// later disposes the connection too.
        /// </summary>
        public Transaccion(DbConnection conn)
        {
            try
            {
                Conx = conn;
                Trans = conn.BeginTransaction();
                Trace.WriteLine(string.Format("Transaccion {0} creada", Trans.GetHashCode()));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Callers attach this transaction to their commands through these two getters.
        /// </summary>
        public DbConnection ObtenConexion() { return Conx; }
        public DbTransaction ObtenTransaccion() { return Trans; }
        public void Commit()
        {
            try
            {
                Trans.Commit();
                Trace.WriteLine(string.Format("Transaccion {0} terminada", Trans.GetHashCode()));
            }
            catch (Exception e)
            {
                // The placeholders are swapped so the hash code prints before the message.
                Trace.WriteLine(string.Format("Error al Terminar Transaccion: {1}, {0}",e.Message,Trans.GetHashCode()));
                throw e;
            }
        }
        public void Rollback()
        {
            try
            {
                Trans.Rollback();
                Trace.WriteLine(string.Format("Transaccion {0} cancelada", Trans.GetHashCode()));
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Error al cancelar Transaccion: {1}, {0}", e.Message,Trans.GetHashCode()));
                throw e;
            }
        }
        public void Dispose()
        {
            // The transaction is released before the connection it belongs to.
            if (Trans != null) Trans.Dispose();
            if (Conx != null) Conx.Dispose();
            Trace.WriteLine(string.Format("Transaccion {0} y conexion {1} desechada",Trans.GetHashCode(),Conx.GetHashCode()));
        }
    }
}
