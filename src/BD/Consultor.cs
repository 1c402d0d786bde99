/*
 * Runs SQL text or stored procedures over one ADO.NET connection and returns the result as an
 * affected-row count, a reader, a DataSet, its first DataTable, a single value or the first column
 * as strings. Each result shape has five overloads: plain, with a caller's Transaccion, with a
 * transaction created on the spot, and the last two again with a Parametro list and a
 * stored-procedure switch. ExecuteTable and ExecuteColumn only reshape what ExecuteDataset and
 * ExecuteReader return. Each direct database call sets Ejecutando just before it runs and clears
 * it in finally, so TiempoEjecucion gives the length of the last finished call, and its failures
 * are traced and rethrown. Static date conversions and a schema lookup sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace BelneTra.BD
{
  /// <summary>
  /// Clase encargada de Ejecutar las consultas SQL
  /// </summary>
  public class Consultor
  {
    #region AtributosDeClase
    /// <summary>
    /// Inicio and Termino are stamped only by the Ejecutando setter, around each database call;
    /// TiempoEjecucion subtracts one from the other.
    /// </summary>
    DateTime Inicio;
    DateTime Termino;
    /// <summary>
    /// True only between the moment a command starts executing and the finally block of that call.
    /// </summary>
    private bool _enEjecucion = false;
    /// <summary>
    /// The one connection every command of this instance is created on; only the constructors
    /// assign it.
    /// </summary>
    private DbConnection Conx = null;
    /// <summary>
    /// Stays null when the instance is built from a bare DbConnection, which makes ObtenFabrica
    /// fall back to the connection's own factory and Datos return null.
    /// </summary>
    private OrigenDeDatos _datos = null;
    #endregion

    #region Propiedades
    /// <summary>
    /// Duration of the last finished call. Before any call both stamps are DateTime.MinValue,
    /// giving zero; while a call runs, Termino still holds the previous end, so read it after the
    /// call returns. For ExecuteReader(string) it covers only opening the reader, not the caller's
    /// later reads.
    /// </summary>
    public TimeSpan TiempoEjecucion
    {
      get
      {
        return Termino.Subtract(Inicio);
      }
    }
    public bool EnEjecucion
    {
      get
      {
        return _enEjecucion;
      }
    }
    /// <summary>
    /// Setting true stamps Inicio and setting false stamps Termino. The execute methods set it
    /// right before the database call and clear it in finally, so the span leaves out building the
    /// command but includes loading rows in LeeEnMemoria or Fill.
    /// </summary>
    bool Ejecutando
    {
      get
      {
        return _enEjecucion;
      }
      set
      {
        if (value)
        {
          Inicio = DateTime.Now;
          _enEjecucion = true;
        }
        else
        {
          Termino = DateTime.Now;
          _enEjecucion = false;
        }
      }
    }
    #endregion

    //MEMBRESÍA DE CLASE

    /// <summary>
    /// Constructor que recibe una conexión activa
    /// </summary>
    public Consultor(System.Data.Common.DbConnection conx)
    {
      // The connection is used as given: its state is neither checked nor changed here, and _datos
      // stays null.
      Conx = conx;
    }
    /// <summary>
    /// Constructor que trabaja a partir de datos de conexión de BD
    /// </summary>
    public Consultor(OrigenDeDatos datos)
    {
      _datos = datos;
      // ExecuteNonQuery, ExecuteReader, ExecuteScalar and ObtenEsquema need this connection open
      // when they run, while DataAdapter.Fill opens a closed connection itself and closes it
      // again.
      Conx = ConnectionFactory.CreaConexion(_datos);
    }
    /// <summary>
    /// The parameter is built by the command itself, so it belongs to whatever provider is in use.
    /// Parameters are appended in list order, so providers that bind by position, such as OLE DB,
    /// need the list in placeholder order. For Output or ReturnValue directions, the value the
    /// provider writes back stays on this DbParameter; nothing here copies it back to the
    /// Parametro.
    /// </summary>
    private void AddParameter(DbCommand cmd, Parametro param)
    {
      DbParameter p = cmd.CreateParameter();
      p.Direction = param.Direccion;
      p.DbType = param.Tipo;
      p.ParameterName = param.Nombre;
      p.Value = param.Argumento;
      cmd.Parameters.Add(p);
    }
    /// <summary>
    /// The provider factory the DataSet and DataTable methods need: the one named in the connection
    /// data, or, for an instance built from a bare DbConnection, the one of that connection.
    /// </summary>
    private DbProviderFactory ObtenFabrica()
    {
      // GetFactory(string) expects the provider's invariant name and throws if that provider is
      // not registered; the callers invoke this inside their try blocks, so such an error is
      // traced and rethrown like any other.
      return _datos != null ? DbProviderFactories.GetFactory(_datos.Proveedor) : DbProviderFactories.GetFactory(Conx);
    }
    /// <summary>
    /// Runs the command and gives a reader over its rows held in memory, so the transaction or the
    /// connection can end while the caller still reads.
    /// </summary>
    private DbDataReader LeeEnMemoria(DbCommand Cmd)
    {
      System.Data.DataTable Tabla = new System.Data.DataTable();
      // The source reader is disposed as soon as Load has consumed every row, which leaves the
      // command free for the Commit that the callers run next.
      using (DbDataReader Lector = Cmd.ExecuteReader()) Tabla.Load(Lector);
      // CreateDataReader returns a DataTableReader, which is a DbDataReader, so the as-casts in
      // ExecuteColumn succeed on it just as on a provider reader.
      return Tabla.CreateDataReader();
    }
    /// <summary>
    /// Exposes the shared connection itself, so anything run on it outside this class shares its
    /// state.
    /// </summary>
    public DbConnection Connection
    {
      get
      {
        return Conx;
      }
    }
    public OrigenDeDatos Datos
    {
      get
      {
        return _datos;
      }
    }
    /// <summary>
    /// Returns a new Transaccion on Conx for a caller to pass to the Transaccion overloads; those
    /// overloads commit or roll it back after their single command, so one Transaccion covers one
    /// call.
    /// </summary>
    public Transaccion IniciaTransaccion()
    {
      return new Transaccion(Conx);
    }
    # region Ejecutores

    #region NonQuery
    /// <summary>
    /// Runs the text with no transaction and returns the provider's affected-row count, which is -1
    /// for statements other than INSERT, UPDATE and DELETE.
    /// </summary>
    public int ExecuteNonQuery(string sql)
    {
      int regsAfectados = 0;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.CommandType = System.Data.CommandType.Text;
        Cmd.CommandText = sql;
        Ejecutando = true;
        regsAfectados = Cmd.ExecuteNonQuery();
      }
      catch (Exception Error)
      {
        // The full exception text goes to the trace listeners, then the exception propagates, so
        // callers still see the failure.
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        // Runs on success and failure alike, so EnEjecucion is cleared and Termino stamped
        // whatever happened.
        Ejecutando = false;
        Cmd.Dispose();
      }
      return regsAfectados;
    }
    /// <summary>
    /// The Transaccion is consumed: committed on success, rolled back on any failure and disposed
    /// in finally, so it cannot carry a later command. Passing null runs the command with no
    /// transaction.
    /// </summary>
    public int ExecuteNonQuery(string sql, Transaccion Trans)
    {
      int regsAfectados = 0;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.CommandType = System.Data.CommandType.Text;
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        Cmd.CommandText = sql;
        Ejecutando = true;
        regsAfectados = Cmd.ExecuteNonQuery();
        // Commit comes only after the command has returned, so an error from ExecuteNonQuery leads
        // to the rollback instead.
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
        if (Trans != null) Trans.Dispose();
      }
      return regsAfectados;

    }
    /// <summary>
    /// With AutoTransaccionar true, a fresh Transaccion is created for this one command and only
    /// its DbTransaction is kept, on the command; commit and rollback go straight through
    /// Cmd.Transaction rather than through a wrapper.
    /// </summary>
    public int ExecuteNonQuery(string sql, bool AutoTransaccionar)
    {
      int regsAfectados = 0;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.CommandType = System.Data.CommandType.Text;
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        Cmd.CommandText = sql;
        Ejecutando = true;
        regsAfectados = Cmd.ExecuteNonQuery();
        // Testing Cmd.Transaction rather than the flag lets one check cover both cases: with
        // AutoTransaccionar false no transaction was attached, so neither commit nor rollback
        // happens.
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();

      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
      }
      return regsAfectados;
    }

    /// <summary>
    /// Text is a stored-procedure name when IsStoredProc is true and SQL text otherwise. Parametros
    /// must not be null, because foreach on null throws inside the try, which rolls back Trans and
    /// rethrows; an empty list simply adds no parameters.
    /// </summary>
    public int ExecuteNonQuery(List<Parametro> Parametros,bool IsStoredProc,string Text, Transaccion Trans)
    {
      int regsAfectados = 0;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros)
        {
          AddParameter(Cmd,p);
        }
        Ejecutando = true;
        regsAfectados = Cmd.ExecuteNonQuery();
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
        if (Trans != null) Trans.Dispose();
      }
      return regsAfectados;
    }
    /// <summary>
    /// Same flow as the overload above, except that the transaction is created here when
    /// AutoTransaccionar is true and is settled through Cmd.Transaction.
    /// </summary>
    public int ExecuteNonQuery(List<Parametro> Parametros, bool IsStoredProc, string Text, bool AutoTransaccionar)
    {
      int regsAfectados = 0;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros) AddParameter(Cmd, p);
        Ejecutando = true;
        regsAfectados = Cmd.ExecuteNonQuery();
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();        
      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();        
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
      }
      return regsAfectados;
    }
    #endregion
    #region Reader

    /// <summary>
    /// Returns the provider's live reader, not a copy: rows come from the database as the caller
    /// reads, so the caller must close it. CommandType keeps its default, which is Text.
    /// </summary>
    public System.Data.IDataReader ExecuteReader(string sql)
    {
      DbDataReader Reader = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        Cmd.CommandText = sql;
        Ejecutando = true;
        Reader = Cmd.ExecuteReader();
      }
      catch (Exception Error)
      {
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        if (Cmd != null) Cmd.Dispose();
      }
      return Reader;
    }
    /// <summary>
    /// Because the rows are copied by LeeEnMemoria, the returned reader is usable after the
    /// Transaccion has been committed and disposed here; on failure the Transaccion is rolled back
    /// instead.
    /// </summary>
    public System.Data.IDataReader ExecuteReader(string sql, Transaccion Trans)
    {
      DbDataReader Reader = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        Cmd.CommandText = sql;
        Ejecutando = true;
        // The rows are read into memory first, because ending the Transaccion closes the connection.
        Reader = LeeEnMemoria(Cmd);
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
        if (Trans != null) Trans.Dispose();
      }
      return Reader;

    }
    /// <summary>
    /// The copy into memory is made even when AutoTransaccionar is false, so unlike
    /// ExecuteReader(string) this overload never hands back a live provider reader.
    /// </summary>
    public System.Data.IDataReader ExecuteReader(string sql, bool AutoTransaccionar)
    {
      DbDataReader Reader = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        Cmd.CommandText = sql;
        Ejecutando = true;
        // The rows are read into memory first, because the transaction is committed here.
        Reader = LeeEnMemoria(Cmd);
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();

      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
      }
      return Reader;
    }
    /// <summary>
    /// Parameterised form of ExecuteReader(string, Transaccion); since the rows are copied first, a
    /// large result set is held in memory in full before the caller's first Read.
    /// </summary>
    public System.Data.IDataReader ExecuteReader(List<Parametro> Parametros, bool IsStoredProc, string Text, Transaccion Trans)
    {
      DbDataReader Reader = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros)
        {
          AddParameter(Cmd, p);
        }
        Ejecutando = true;
        // The rows are read into memory first, because ending the Transaccion closes the connection.
        Reader = LeeEnMemoria(Cmd);
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
        if (Trans != null) Trans.Dispose();
      }
      return Reader;
    }
    /// <summary>
    /// Parameterised form of ExecuteReader(string, bool), with the same in-memory copy taken before
    /// the commit.
    /// </summary>
    public System.Data.IDataReader ExecuteReader(List<Parametro> Parametros, bool IsStoredProc, string Text, bool AutoTransaccionar)
    {
      DbDataReader Reader = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros) AddParameter(Cmd, p);
        Ejecutando = true;
        // The rows are read into memory first, because the transaction is committed here.
        Reader = LeeEnMemoria(Cmd);
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();
      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
      }
      return Reader;
    }

    #endregion
    #region Dataset

    /// <summary>
    /// Fills a new DataSet through an adapter from ObtenFabrica, so that factory must match the
    /// connection's provider. Fill adds one table per result set, named Table, Table1 and so on,
    /// and opens Conx itself if it is closed, closing it again afterwards.
    /// </summary>
    public System.Data.DataSet ExecuteDataset(string sql)
    {
      System.Data.DataSet ConjuntoDatos = null;
      DbCommand Cmd = null;
      DbDataAdapter Adaptador = null;
      DbProviderFactory DbFactory = null;
      try
      {
        DbFactory = ObtenFabrica();
        Adaptador = DbFactory.CreateDataAdapter();
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        Cmd.CommandText = sql;
        ConjuntoDatos = new System.Data.DataSet();
        Adaptador.SelectCommand = Cmd;
        Ejecutando = true;
        Adaptador.Fill(ConjuntoDatos);
      }
      catch (Exception Error)
      {
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        // The filled DataSet holds its own rows, so the adapter and command can be disposed before
        // it is returned.
        if (Adaptador != null) Adaptador.Dispose();
        if (Cmd != null) Cmd.Dispose();
      }
      return ConjuntoDatos;
    }
    /// <summary>
    /// Trans is committed on success and rolled back on failure, but unlike the Transaccion
    /// overloads of ExecuteNonQuery, ExecuteReader and ExecuteScalar it is not disposed here, which
    /// leaves that to the caller.
    /// </summary>
    public System.Data.DataSet ExecuteDataset(string sql, Transaccion Trans)
    {
      System.Data.DataSet ConjuntoDatos = null;
      DbCommand Cmd = null;
      DbDataAdapter Adaptador = null;
      DbProviderFactory DbFactory = null;
      try
      {
        DbFactory = ObtenFabrica();
        Adaptador = DbFactory.CreateDataAdapter();
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        Cmd.CommandText = sql;
        ConjuntoDatos = new System.Data.DataSet();
        Adaptador.SelectCommand = Cmd;
        Ejecutando = true;
        Adaptador.Fill(ConjuntoDatos);
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        if (Adaptador != null) Adaptador.Dispose();
        if (Cmd != null) Cmd.Dispose();
      }
      return ConjuntoDatos;
    }
    /// <summary>
    /// Same flow as ExecuteDataset(string, Transaccion), except that the transaction is created
    /// here and settled through Cmd.Transaction.
    /// </summary>
    public System.Data.DataSet ExecuteDataset(string sql, bool AutoTransaccionar)
    {
      System.Data.DataSet ConjuntoDatos = null;
      DbCommand Cmd = null;
      DbDataAdapter Adaptador = null;
      DbProviderFactory DbFactory = null;
      try
      {
        DbFactory = ObtenFabrica();
        Adaptador = DbFactory.CreateDataAdapter();
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        Cmd.CommandText = sql;
        ConjuntoDatos = new System.Data.DataSet();
        Adaptador.SelectCommand = Cmd;
        Ejecutando = true;
        Adaptador.Fill(ConjuntoDatos);
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();

      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        if (Adaptador != null) Adaptador.Dispose();
        if (Cmd != null) Cmd.Dispose();
      }
      return ConjuntoDatos;
    }
    /// <summary>
    /// A stored procedure that returns several result sets yields one DataTable per set in the
    /// DataSet; ExecuteTable keeps only the first.
    /// </summary>
    public System.Data.DataSet ExecuteDataset(List<Parametro> Parametros, bool IsStoredProc, string Text, Transaccion Trans)
    {
      System.Data.DataSet ConjuntoDatos = null;
      DbCommand Cmd = null;
      DbDataAdapter Adaptador = null;
      DbProviderFactory DbFactory = null;
      try
      {
        DbFactory = ObtenFabrica();
        Adaptador = DbFactory.CreateDataAdapter();
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros) AddParameter(Cmd, p);
        ConjuntoDatos = new System.Data.DataSet();
        Adaptador.SelectCommand = Cmd;
        Ejecutando = true;
        Adaptador.Fill(ConjuntoDatos);
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        if (Adaptador != null) Adaptador.Dispose();
        if (Cmd != null) Cmd.Dispose();
      }
      return ConjuntoDatos;
    }
    /// <summary>
    /// Parameterised form of ExecuteDataset(string, bool), with the same Parametro and IsStoredProc
    /// handling as the overload above.
    /// </summary>
    public System.Data.DataSet ExecuteDataset(List<Parametro> Parametros, bool IsStoredProc, string Text, bool AutoTransaccionar)
    {
      System.Data.DataSet ConjuntoDatos = null;
      DbCommand Cmd = null;
      DbDataAdapter Adaptador = null;
      DbProviderFactory DbFactory = null;
      try
      {
        DbFactory = ObtenFabrica();
        Adaptador = DbFactory.CreateDataAdapter();
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros) AddParameter(Cmd, p);
        ConjuntoDatos = new System.Data.DataSet();
        Adaptador.SelectCommand = Cmd;
        Ejecutando = true;
        Adaptador.Fill(ConjuntoDatos);
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();
      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        if (Adaptador != null) Adaptador.Dispose();
        if (Cmd != null) Cmd.Dispose();
      }
      return ConjuntoDatos;
    }
    #endregion

    #region Table

    /// <summary>
    /// Returns Tables[0], or null when the command produced no result set, such as a plain UPDATE.
    /// Example: a batch of two SELECT statements fills two tables and only the first comes back;
    /// that table still belongs to its DataSet, so it cannot be added to another one as it is.
    /// </summary>
    public System.Data.DataTable ExecuteTable(string sql)
    {
      System.Data.DataSet ConjuntoDatos = null;
      System.Data.DataTable Tabla = null;
      ConjuntoDatos = ExecuteDataset(sql);
      if (ConjuntoDatos != null && ConjuntoDatos.Tables.Count > 0) Tabla = ConjuntoDatos.Tables[0];
      return Tabla;
    }
    /// <summary>
    /// Trans is passed on, so it is committed or rolled back inside ExecuteDataset and, as there,
    /// left undisposed.
    /// </summary>
    public System.Data.DataTable ExecuteTable(string sql, Transaccion Trans)
    {
      System.Data.DataSet ConjuntoDatos = null;
      System.Data.DataTable Tabla = null;
      ConjuntoDatos = ExecuteDataset(sql, Trans);
      if (ConjuntoDatos != null && ConjuntoDatos.Tables.Count > 0) Tabla = ConjuntoDatos.Tables[0];
      return Tabla;
    }
    /// <summary>
    /// Delegates to ExecuteDataset(string, bool), so the transaction, if any, has ended before the
    /// table is returned.
    /// </summary>
    public System.Data.DataTable ExecuteTable(string sql, bool AutoTransaccionar)
    {
      System.Data.DataSet ConjuntoDatos = null;
      System.Data.DataTable Tabla = null;
      ConjuntoDatos = ExecuteDataset(sql, AutoTransaccionar);
      if (ConjuntoDatos != null && ConjuntoDatos.Tables.Count > 0) Tabla = ConjuntoDatos.Tables[0];
      return Tabla;
    }
    /// <summary>
    /// Delegates to the parameterised ExecuteDataset; Parametros must not be null for the same
    /// reason as there.
    /// </summary>
    public System.Data.DataTable ExecuteTable(List<Parametro> Parametros, bool IsStoredProc, string Text, Transaccion Trans)
    {
      System.Data.DataSet ConjuntoDatos = null;
      System.Data.DataTable Tabla = null;
      ConjuntoDatos = ExecuteDataset(Parametros, IsStoredProc, Text, Trans);
      if (ConjuntoDatos != null && ConjuntoDatos.Tables.Count > 0) Tabla = ConjuntoDatos.Tables[0];
      return Tabla;
    }
    /// <summary>
    /// Delegates to ExecuteDataset with a transaction made there when AutoTransaccionar is true.
    /// </summary>
    public System.Data.DataTable ExecuteTable(List<Parametro> Parametros, bool IsStoredProc, string Text, bool AutoTransaccionar)
    {
      System.Data.DataSet ConjuntoDatos = null;
      System.Data.DataTable Tabla = null;
      ConjuntoDatos = ExecuteDataset(Parametros, IsStoredProc, Text, AutoTransaccionar);
      if (ConjuntoDatos != null && ConjuntoDatos.Tables.Count > 0) Tabla = ConjuntoDatos.Tables[0];
      return Tabla;
    }
    #endregion

    #region Scalar

    /// <summary>
    /// Returns the first column of the first row and ignores every other value. With no rows the
    /// result is null, and a SQL NULL comes back as DBNull.Value, so callers must test for both.
    /// </summary>
    public object ExecuteScalar(string sql)
    {
      object ValorEscalar = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        Cmd.CommandText = sql;
        Ejecutando = true;
        ValorEscalar = Cmd.ExecuteScalar();
      }
      catch (Exception Error)
      {
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        if (Cmd != null) Cmd.Dispose();
      }
      return ValorEscalar;
    }
    /// <summary>
    /// Trans is committed, rolled back on failure and disposed, as in ExecuteNonQuery(string,
    /// Transaccion).
    /// </summary>
    public object ExecuteScalar(string sql, Transaccion Trans)
    {
      object ValorEscalar = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        Cmd.CommandText = sql;
        Ejecutando = true;
        ValorEscalar = Cmd.ExecuteScalar();
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
        if (Trans != null) Trans.Dispose();
      }
      return ValorEscalar;
    }
    /// <summary>
    /// Same single-value rule as ExecuteScalar(string), run inside a transaction created here when
    /// AutoTransaccionar is true.
    /// </summary>
    public object ExecuteScalar(string sql, bool AutoTransaccionar)
    {
      object ValorEscalar = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        Cmd.Connection = Conx;
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        Cmd.CommandText = sql;
        Ejecutando = true;
        ValorEscalar = Cmd.ExecuteScalar();
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();

      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
      }
      return ValorEscalar;
    }
    /// <summary>
    /// Stored procedures return their value here only through the first column of a result set; a
    /// value sent through an output parameter does not reach the caller.
    /// </summary>
    public object ExecuteScalar(List<Parametro> Parametros, bool IsStoredProc, string Text, Transaccion Trans)
    {
      object ValorEscalar = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        if (Trans != null) Cmd.Transaction = Trans.ObtenTransaccion();
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros)
        {
          AddParameter(Cmd, p);
        }
        Ejecutando = true;
        ValorEscalar = Cmd.ExecuteScalar();
        if (Trans != null) Trans.Commit();
      }
      catch (Exception Error)
      {
        if (Trans != null) Trans.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
        if (Trans != null) Trans.Dispose();
      }
      return ValorEscalar;
    }
    /// <summary>
    /// Parameterised form of ExecuteScalar(string, bool); Parametros must not be null.
    /// </summary>
    public object ExecuteScalar(List<Parametro> Parametros, bool IsStoredProc, string Text, bool AutoTransaccionar)
    {
      object ValorEscalar = null;
      DbCommand Cmd = null;
      try
      {
        Cmd = Conx.CreateCommand();
        if (AutoTransaccionar) Cmd.Transaction = new Transaccion(Conx).ObtenTransaccion();
        //debe ser llamado un stored procedure
        if (IsStoredProc) Cmd.CommandType = System.Data.CommandType.StoredProcedure;
        //debe ser llamado un texto SQL
        else Cmd.CommandType = System.Data.CommandType.Text;
        Cmd.CommandText = Text;
        //Parametros
        foreach (Parametro p in Parametros)
        {
          AddParameter(Cmd, p);
        }
        Ejecutando = true;
        ValorEscalar = Cmd.ExecuteScalar();
        if (Cmd.Transaction != null) Cmd.Transaction.Commit();
      }
      catch (Exception Error)
      {
        if (Cmd.Transaction != null) Cmd.Transaction.Rollback();
        System.Diagnostics.Trace.WriteLine(String.Format("Error al Ejecutar: {0}", Error.ToString()));
        throw Error;
      }
      finally
      {
        Ejecutando = false;
        Cmd.Dispose();
      }
      return ValorEscalar;
    }
    #endregion

    #region Column

    /// <summary>
    /// Collects the first column of every row as strings, in row order. Example: rows 5, NULL and
    /// 'abc' give "5", "", "abc", because a SQL NULL arrives as DBNull, whose ToString is the empty
    /// string. This overload reads a live reader, so rows stream from the database.
    /// </summary>
    public List<String> ExecuteColumn(string sql)
    {
      List<String> Valores = new List<string>();
      DbDataReader Reader = null;
      // ExecuteReader returns either a live provider reader or an in-memory DataTableReader, and
      // both are DbDataReader, so this cast succeeds in every overload.
      Reader = ExecuteReader(sql) as DbDataReader;
      if (Reader != null)
      {
        while (Reader.Read())
        {
          if (Reader[0] == null) Valores.Add("");
          else Valores.Add(Reader[0].ToString());
        }
      }
      // Closing here releases the open result set of the live reader that this overload uses.
      Reader.Close();
      return Valores;
    }
    /// <summary>
    /// Trans ends inside ExecuteReader before any row is read here, so the rows come from the
    /// in-memory copy.
    /// </summary>
    public List<String> ExecuteColumn(string sql, Transaccion Trans)
    {
      List<String> Valores = new List<string>();
      DbDataReader Reader = null;
      Reader = ExecuteReader(sql, Trans) as DbDataReader;
      if (Reader != null)
      {
        while (Reader.Read())
        {
          if (Reader[0] == null) Valores.Add("");
          else Valores.Add(Reader[0].ToString());
        }
      }
      Reader.Close();
      return Valores;
    }
    /// <summary>
    /// Reads the in-memory copy made by ExecuteReader(string, bool), after any auto transaction has
    /// been committed.
    /// </summary>
    public List<String> ExecuteColumn(string sql, bool AutoTransaccionar)
    {
      List<String> Valores = new List<string>();
      DbDataReader Reader = null;
      Reader = ExecuteReader(sql, AutoTransaccionar) as DbDataReader;
      if (Reader != null)
      {
        while (Reader.Read())
        {
          if (Reader[0] == null) Valores.Add("");
          else Valores.Add(Reader[0].ToString());
        }
      }
      Reader.Close();
      return Valores;
    }
    /// <summary>
    /// Rows come from the copy made inside the parameterised ExecuteReader, after Trans has been
    /// committed and disposed.
    /// </summary>
    public List<String> ExecuteColumn(List<Parametro> Parametros, bool IsStoredProc, string Text, Transaccion Trans)
    {
      List<String> Valores = new List<string>();
      DbDataReader Reader = null;
      Reader = ExecuteReader(Parametros, IsStoredProc, Text, Trans) as DbDataReader;
      if (Reader != null)
      {
        while (Reader.Read())
        {
          if (Reader[0] == null) Valores.Add("");
          else Valores.Add(Reader[0].ToString());
        }
      }
      Reader.Close();
      return Valores;
    }
    /// <summary>
    /// Rows come from the in-memory copy made by the parameterised ExecuteReader with its own
    /// optional transaction.
    /// </summary>
    public List<String> ExecuteColumn(List<Parametro> Parametros, bool IsStoredProc, string Text, bool AutoTransaccionar)
    {
      List<String> Valores = new List<string>();
      DbDataReader Reader = null;
      Reader = ExecuteReader(Parametros, IsStoredProc, Text, AutoTransaccionar) as DbDataReader;
      if (Reader != null)
      {
        while (Reader.Read())
        {
          if (Reader[0] == null) Valores.Add("");
          else Valores.Add(Reader[0].ToString());
        }
      }
      Reader.Close();
      return Valores;
    }
    #endregion
    # endregion

    #region IndependentUtilitys
    /// <summary>
    /// Permite convertir una fecha a int SQL para fechas
    /// </summary>
    public static int FechaToInt(int Year, int Month, int Day)
    {
      // The DateTime constructor rejects impossible dates, such as month 13 or 30 February, with
      // ArgumentOutOfRangeException.
      return FechaToInt(new System.DateTime(Year, Month, Day));
    }
    /// <summary>
    /// Counts whole days since 1900-01-01: 1900-01-02 gives 1 and 2000-01-01 gives 36524.
    /// TimeSpan.Days truncates toward zero, so 1900-01-01 18:00 gives 0; dates before 1900 give
    /// negative numbers, though 1899-12-31 12:00 also gives 0, since -0.5 days truncates to 0.
    /// </summary>
    public static int FechaToInt(System.DateTime Fecha)
    {
      System.DateTime Base = new System.DateTime(1900, 1, 1);
      return Fecha.Subtract(Base).Days;
    }
    /// <summary>
    /// Fractional seconds are dropped and DateTimeKind is ignored, so the text carries no time
    /// zone.
    /// </summary>
    public static string FechaToANSI(System.DateTime Fecha)
    {
      // Produces year, month and day with no separators, then a 24-hour time; for example,
      // midnight on 2000-01-01 gives "20000101 00:00:00". The invariant culture keeps ':' and the
      // Gregorian calendar whatever the current culture is.
      return Fecha.ToString("yyyyMMdd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }
    #endregion

    #region Managment
    /// <summary>
    /// Returns the named schema collection of Conx, or null on any failure, including an unknown
    /// collection name or a closed connection, since GetSchema needs an open one.
    /// </summary>
    public System.Data.DataTable ObtenEsquema(string Scheme)
    {
      try
      {
        return Conx.GetSchema(Scheme);
      }
      catch (Exception )
      {
        return null;
      }
    }
    #endregion
  }
}
