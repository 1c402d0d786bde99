/*
 * Wraps a SQL Server connection and one reusable SqlCommand so callers can queue parameters, run
 * text or stored-procedure commands, and get back row counts, scalars, DataSets, readers or filled
 * WinForms controls, with failures reported through LastMessage and Error instead of thrown
 * exceptions. Parameters build up in an internal list and are copied onto the shared command at
 * each execution. Every Execute method except ExecuteReader opens the connection, optionally wraps
 * the call in a transaction stored on that command, logs through the EventListener, and closes the
 * connection in finally. ExecuteTable, ExecuteColumn and the Fill overloads each build on
 * ExecuteDataSet. The connection string can be loaded from or saved to a one-line file at
 * Path\FileName, optionally encrypted by static Rijndael helpers whose shared settings must match
 * between Encripta and Desencripta.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace BelneTra.BD
{
    public class MSqlConector
    {
        #region Private Properties
        /// <summary>
        /// The connection used by every execution, replaced or reconfigured by LoadConnection and
        /// the Connection and ConnectionString setters.
        /// </summary>
        private SqlConnection _connection;
        /// <summary>
        /// Start and End are stamped by the Executing setter and subtracted by TiempoEjecucion.
        /// </summary>
        private DateTime Start;
        private DateTime End;
        private Boolean _onExecution;
        private String _path;
        private String _fileName;
        private Boolean _crypted;
        /// <summary>
        /// Receives a message at construction and the SQL text, transaction steps and errors of
        /// each execution.
        /// </summary>
        private EventListener _logger;
        #endregion

        #region Protected Properties
        /// <summary>
        /// Parameters queued by the Add methods; they stay here across executions until Reset is
        /// called, so the next command reuses them unless cleared.
        /// </summary>
        protected ArrayList _parameters = new ArrayList();
        /// <summary>
        /// Points at the shared command's live Parameters after an execution, so output and return
        /// values can be read from it; it is null before the first execution and after Reset.
        /// </summary>
        protected SqlParameterCollection _parameterCollection;
        private String _lastMessage;

        /// <summary>
        /// LastException and LastSqlException are each set only by their own kind of failure and
        /// are never cleared, so after a SqlException LastException may still hold an older error.
        /// </summary>
        private Exception _lastException;
        private SqlException _lastSqlException;
        #endregion

        #region Public Properties
        /// <summary>
        /// Public setter: assigning anything other than "OK" makes Error report true.
        /// </summary>
        public string LastMessage
        {
            get { return _lastMessage; }
            set { _lastMessage = value; }
        }

        public SqlParameterCollection Parameters
        {
            get { return _parameterCollection; }
        }

        /// <summary>
        /// Looks up the parameter by the fixed name used by AddReturnValueParameter, so it must be
        /// added before executing. _parameterCollection is set only by an execution, so this is
        /// meaningful only after one has run.
        /// </summary>
        public int ReturnValue
        {
            get
            {
                if (_parameterCollection.Contains("@ReturnValue"))
                {
                    return (int)_parameterCollection["@ReturnValue"].Value;
                }
                else
                {
                    throw new Exception(
                        "You must call the AddReturnValueParameter method before executing your request.");
                }
            }
        }

        public bool Crypted
        {
            get { return _crypted; }
            set { _crypted = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public SqlConnection Connection
        {
            get { return this._connection; }
            set { this._connection = value; }
        }

        public string ConnectionString
        {
            get { return this._connection.ConnectionString; }
            set { this._connection.ConnectionString = value; }
        }

        public SqlTransaction Transaction
        {
            // Reads and writes the transaction held by the shared command, so a transaction set
            // here applies to every later execution made through that command.
            get { return (this.cmd == null ? null : this.cmd.Transaction); }
            set { this.cmd.Transaction = value; }
        }

        /// <summary>
        /// End minus Start. While a command runs, End still holds the previous run's time, so read
        /// this only after execution returns; before any run both are default and the result is
        /// zero.
        /// </summary>
        public TimeSpan TiempoEjecucion
        {
            get { return End.Subtract(Start); }
        }

        public Boolean OnExecution
        {
            get { return _onExecution; }
        }

        /// <summary>
        /// Setting true stamps Start and setting false stamps End, so each execution brackets its
        /// work with true then false to time it.
        /// </summary>
        private Boolean Executing
        {
            get { return _onExecution; }
            set
            {
                if (value)
                {
                    Start = DateTime.Now;
                    _onExecution = true;
                }
                else
                {
                    End = DateTime.Now;
                    _onExecution = false;
                }
            }
        }

        private int _timeOut = 0;
        public int TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }

        /// <summary>
        /// Compares exactly with "OK", so any other message, including one assigned through
        /// LastMessage, counts as an error.
        /// </summary>
        public Boolean Error
        {
            get { return (_lastMessage != "OK"); }
        }

        public Exception LastException
        {
            get { return _lastException; }
        }

        public SqlException LastSqlException
        {
            get { return _lastSqlException; }
        }

        /// <summary>
        /// Falls back to an empty string because the Connection setter accepts null.
        /// </summary>
        public string Server
        {
            get
            {
                if (Connection != null)
                    return Connection.DataSource;
                else
                    return "";
            }
        }

        public string DataBase
        {
            get
            {
                if (Connection != null)
                    return Connection.Database;
                else
                    return "";
            }
        }
        #endregion

        #region Private Declarations

        /// <summary>
        /// One command is shared by all executions; its Parameters, CommandType and Transaction
        /// carry over from call to call, so one instance runs one statement at a time.
        /// </summary>
        private SqlCommand cmd = null;
        /// <summary>
        /// Replaced with a new adapter wrapping cmd on each ExecuteDataSet call.
        /// </summary>
        private SqlDataAdapter da = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Defaults: empty path, fixed file name and encryption on. With an empty path the log and
        /// connection file paths start with a bare backslash.
        /// </summary>
        public MSqlConector()
        {
            _path = "";
            _fileName = "MSqlConector.cid";
            _crypted = true;
            _logger = new EventListener(string.Format("{0}\\DBLog.cid", _path), "LoggingDbActivity", "1.0");
            _connection = new SqlConnection();
            _logger.GuardaMensaje("Creado Componente de Conexion a Base de Datos", Severity.Depuracion);
            _lastMessage = "OK";

            cmd = new SqlCommand();
            da = new SqlDataAdapter();
        }

        /// <summary>
        /// Leaves the connection string empty; LoadConnection or the ConnectionString setter must
        /// supply it before executing.
        /// </summary>
        public MSqlConector(string path, string file)
        {
            _path = path;
            _fileName = file;
            _crypted = true;
            _logger = new EventListener(string.Format("{0}\\DBLog.cid", _path), "LoggingDbActivity", "1.0");
            _connection = new SqlConnection();
            _logger.GuardaMensaje("Creado Componente de Conexion a Base de Datos", Severity.Depuracion);
            _lastMessage = "OK";

            cmd = new SqlCommand();
            da = new SqlDataAdapter();
        }

        public MSqlConector(string path, string file, string connectionString)
        {
            _path = path;
            _fileName = file;
            _crypted = true;
            _logger = new EventListener(string.Format("{0}\\DBLog.cid", _path), "LoggingDbActivity", "1.0");
            _connection = new SqlConnection(connectionString);
            _logger.GuardaMensaje("Creado Componente de Conexion a Base de Datos", Severity.Depuracion);
            _lastMessage = "OK";

            cmd = new SqlCommand();
            da = new SqlDataAdapter();
        }

        /// <summary>
        /// Same as the connection-string constructor but lets the caller turn off encryption of the
        /// saved connection file.
        /// </summary>
        public MSqlConector(string path, string file, string connectionString, Boolean crypted)
        {
            _path = path;
            _fileName = file;
            _crypted = crypted;
            _logger = new EventListener(string.Format("{0}\\DBLog.cid", _path), "LoggingDbActivity", "1.0");
            _connection = new SqlConnection(connectionString);
            _logger.GuardaMensaje("Creado Componente de Conexion a Base de Datos", Severity.Depuracion);
            _lastMessage = "OK";

            cmd = new SqlCommand();
            da = new SqlDataAdapter();
        }

        /// <summary>
        /// A null connection is replaced by a new unconfigured SqlConnection, so Connection is not
        /// null after construction.
        /// </summary>
        public MSqlConector(string path, string file, SqlConnection connection)
        {
            _path = path;
            _fileName = file;
            _crypted = true;
            _logger = new EventListener(string.Format("{0}\\DBLog.cid", _path), "LoggingDbActivity", "1.0");
            _connection = (connection == null) ? new SqlConnection(): connection;
            _logger.GuardaMensaje("Creado Componente de Conexion a Base de Datos", Severity.Depuracion);
            _lastMessage = "OK";

            cmd = new SqlCommand();
            da = new SqlDataAdapter();
        }

        public MSqlConector(string path, string file, SqlConnection connection, Boolean crypted)
        {
            _path = path;
            _fileName = file;
            _crypted = crypted;
            _logger = new EventListener(string.Format("{0}\\DBLog.cid", _path), "LoggingDbActivity", "1.0");
            _connection = (connection == null) ? new SqlConnection() : connection;
            _logger.GuardaMensaje("Creado Componente de Conexion a Base de Datos", Severity.Depuracion);
            _lastMessage = "OK";

            cmd = new SqlCommand();
            da = new SqlDataAdapter();
        }

        #endregion

        #region Conectividad

        /// <summary>
        /// Reads only the first line of Path\FileName and takes it as the connection string,
        /// decrypting it with the default key when Crypted is true. Returns false with a message in
        /// LastMessage if the file is missing or empty; otherwise it updates the connection and
        /// returns true.
        /// </summary>
        public Boolean LoadConnection()
        {
            StreamReader objInput;
            String Cadena = "";
            
            if (File.Exists(string.Format("{0}{1}{2}", _path, System.IO.Path.DirectorySeparatorChar, _fileName)))
            {
                objInput = new StreamReader(string.Format("{0}\\{1}", _path,_fileName));
                String Linea = objInput.ReadLine();
                if (Linea != null)
                {
                    if (_crypted)
                        Cadena = Desencripta(Linea);
                    else
                        Cadena = Linea;
                }
                else
                {
                    Cadena = "";
                    objInput.Close();
                    _lastMessage = "Archivo sin  datos"; 
                    return false;
                }
                objInput.Close();
                // Reuses the existing SqlConnection when there is one, so code holding a reference
                // to it sees the new string.
                if (Connection == null)
                    Connection = new SqlConnection(Cadena);
                else
                    Connection.ConnectionString = Cadena;
                _lastMessage = "OK";
                
            }
            else
            {
                _lastMessage = "No existe el archivo con los datos de conexion";
                return false;
            }
            _lastMessage = "OK";
            return true;
        }

        /// <summary>
        /// Overwrites Path\FileName with a single line holding the current connection string,
        /// encrypted with the default key when Crypted is true, so LoadConnection can read it back
        /// under the same setting.
        /// </summary>
        public Boolean SaveConnection()
        {
            try
            {
                StreamWriter objOutput = new StreamWriter(string.Format("{0}\\{1}", _path, _fileName));
                if (_crypted)
                    objOutput.WriteLine( Encripta(Connection.ConnectionString) );
                else
                    objOutput.WriteLine(Connection.ConnectionString);
                objOutput.Close();
                _lastMessage = "OK";
            }
            catch (Exception ex)
            {
                _lastMessage = ex.Message;
                _lastException = ex;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens and immediately closes the connection to check it; the finally block closes it
        /// whether or not Open succeeded, and the error text is left in LastMessage on failure.
        /// </summary>
        public Boolean TestConnection()
        {

            try
            {
                Connection.Open();
                _lastMessage = "OK";
            }
            catch (Exception ex)
            {
                _lastMessage = ex.Message;
                _lastException = ex;
                return false;
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                    Connection.Close();
            }
            _lastMessage = "OK";
            return true;
        }

        /// <summary>
        /// Prefills the dialog from the saved file when one loads; on OK the new string is applied
        /// and written back through SaveConnection.
        /// </summary>
        public Boolean ShowConnection()
        {
            SQLConnectForm frmSqlConnect = new SQLConnectForm();

            if (LoadConnection())
                frmSqlConnect.ConnectionString = this.ConnectionString;

            if (frmSqlConnect.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            { 
                this.ConnectionString = frmSqlConnect.ConnectionString;
                SaveConnection();
                return true;
            }
            else
                return false;
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Each AddParameter overload builds an input parameter, passes the value through
        /// PrepareSqlValue and queues it; the returned object is the one later copied onto the
        /// command, so output values can be read from it after execution.
        /// </summary>
        public SqlParameter AddParameter(string name, SqlDbType type, object value)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Input;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;
            parameter.Value = PrepareSqlValue(value);

            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// With convertZeroToDBNull true, an empty string or Guid.Empty is sent as NULL.
        /// </summary>
        public SqlParameter AddParameter(string name, SqlDbType type, object value, Boolean convertZeroToDBNull)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Input;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;
            parameter.Value = PrepareSqlValue(value, convertZeroToDBNull);
            
            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Same as the SqlDbType overload but sets DbType, letting the provider map it to a
        /// SqlDbType.
        /// </summary>
        public SqlParameter AddParameter(string name, DbType type, object value, Boolean convertZeroToDBNull)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Input;
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Value = PrepareSqlValue(value, convertZeroToDBNull);

            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// The explicit size matters for variable-length types such as VarChar or VarBinary.
        /// </summary>
        public SqlParameter AddParameter(string name, SqlDbType type, object value, int size)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Input;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;
            parameter.Size = size;
            parameter.Value = PrepareSqlValue(value);
            
            _parameters.Add(parameter);
            return parameter;
        }

        public SqlParameter AddParameter(string name, SqlDbType type, object value, ParameterDirection direction)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = direction;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;
            parameter.Value = PrepareSqlValue(value);

            _parameters.Add(parameter);
            return parameter;
        }

        public SqlParameter AddParameter(string name, SqlDbType type, object value, int size, ParameterDirection direction)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = direction;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;
            parameter.Size = size;
            parameter.Value = PrepareSqlValue(value);

            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Queues a caller-built parameter as is, without PrepareSqlValue.
        /// </summary>
        public void AddParameter(SqlParameter parameter)
        {
            _parameters.Add(parameter);
        }

        /// <summary>
        /// No value is set; the server fills it, and it is read from the returned parameter or from
        /// Parameters after execution.
        /// </summary>
        public SqlParameter AddOutputParameter(string name, SqlDbType type)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Output;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;

            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Variable-length output types need a size to hold the returned value.
        /// </summary>
        public SqlParameter AddOutputParameter(string name, SqlDbType type, int size)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Output;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;
            parameter.Size = size;

            _parameters.Add(parameter);
            return parameter;
        }

        public SqlParameter AddReturnValueParameter()
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.ReturnValue;
            parameter.ParameterName = "@ReturnValue";
            parameter.SqlDbType = SqlDbType.Int;

            _parameters.Add(parameter);
            return parameter;
        }

        public SqlParameter AddStreamParameter(string name, System.IO.Stream value)
        {
            return AddStreamParameter(name, value, SqlDbType.Image);
        }

        /// <summary>
        /// Rewinds the stream and copies its whole length into a byte array with one Read, so the
        /// stream must be seekable and its Length known.
        /// </summary>
        public SqlParameter AddStreamParameter(string name, System.IO.Stream value, SqlDbType type)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Input;
            parameter.ParameterName = name;
            parameter.SqlDbType = type;
            value.Position = 0;
            Byte[] buffer = new byte[value.Length];
            value.Read(buffer, 0, (int)value.Length);
            parameter.Value = buffer;
            
            _parameters.Add(parameter);
            return parameter;
        }

        public SqlParameter AddTextParameter(string name, string value)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Direction = ParameterDirection.Input;
            parameter.ParameterName = name;
            parameter.SqlDbType = SqlDbType.Text;
            parameter.Value = PrepareSqlValue(value);

            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Copies the queued parameters in order onto the command; callers clear the command's
        /// collection first.
        /// </summary>
        private void CopyParameters(SqlCommand command)
        {
            for (int i = 0; i < _parameters.Count; i++)
            {
                command.Parameters.Add(_parameters[i]);
            }
        }

        private Object PrepareSqlValue(Object value)
        {
            return PrepareSqlValue(value, false);
        }

        /// <summary>
        /// Only two cases change the value: with convertZeroToDBNull true, String.Empty and
        /// Guid.Empty become DBNull.Value. Every other type, including numeric zero, and a null
        /// value are returned unchanged.
        /// </summary>
        private Object PrepareSqlValue(Object value, Boolean convertZeroToDBNull)
        {
            if (value is String)
            {
                if (convertZeroToDBNull && (String)value == String.Empty)
                {
                    return DBNull.Value;
                }
                else
                {
                    return value;
                }
            }
            else if (value is Guid)
            {
                if (convertZeroToDBNull && (Guid)value == Guid.Empty)
                {
                    return DBNull.Value;
                }
                else
                {
                    return value;
                }
            }
            else if (value is DateTime)
            {
                return value;
            }
            else if (value is Int16)
            {
                return value;
            }
            else if (value is Int32)
            {
                return value;
            }
            else if (value is Int64)
            {
                return value;
            }
            else if (value is Single)
            {
                return value;
            }
            else if (value is Double)
            {
                return value;
            }
           
            else if (value is Decimal)
            {
                return value;
            }
            else
            {
                return value;
            }

        }

        /// <summary>
        /// Splits "key=value;key=value" into a case-insensitive table; for example "Server=a;
        /// Database=b" gives Server→a and Database→b. A piece without exactly one '=' is stored
        /// whole as a key with a null value, so "Password=a=b" becomes key "Password=a=b". A
        /// trailing ';' adds an empty key, and Hashtable.Add throws on any repeated key.
        /// </summary>
        Hashtable ParseConfigString(String config)
        {
            Hashtable hash = new Hashtable(10, StringComparer.InvariantCultureIgnoreCase);
            String[] pairs;

            pairs = config.Split(';');
            for (int i = 0; i < pairs.Length; i++)
            {
                String[] keyValue = pairs[i].Split('=');
                if (keyValue.Length == 2)
                {
                    hash.Add(keyValue[0].Trim(), keyValue[1].Trim());
                }
                else
                {
                    hash.Add(pairs[i].Trim(), null);
                }
            }

            return hash;
        }

        /// <summary>
        /// Clears the queued parameters so the next execution starts with none, and drops the
        /// captured collection, so ReturnValue can't be read again until another execution.
        /// </summary>
        public void Reset()
        {
            if (_parameters != null)
            {
                _parameters.Clear();
            }
            if (_parameterCollection != null)
            {
                _parameterCollection = null;
            }
        }


        /// <summary>
        /// SqlConnection.BeginTransaction needs an open connection, so the Execute methods open it
        /// first. The transaction is stored on the shared command, so that command runs inside it.
        /// </summary>
        public void BeginTransaction()
        {
            if (_connection != null && cmd != null)
            {
                cmd.Transaction = _connection.BeginTransaction();
            }
            else
            {
                throw new InvalidOperationException("You must have a valid connection object before calling BeginTransaction.");
            }
        }

        /// <summary>
        /// Commit and Rollback both require a transaction on the shared command and rethrow any
        /// failure unchanged.
        /// </summary>
        public void CommitTransaction()
        {
            if (cmd != null && cmd.Transaction != null)
            {
                try
                {
                    cmd.Transaction.Commit();
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                throw new InvalidOperationException("You must call BeginTransaction before calling CommitTransaction.");
            }
        }

        public void RollbackTransaction()
        {
            if (cmd != null && cmd.Transaction != null)
            {
                try
                {
                    cmd.Transaction.Rollback();
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                throw new InvalidOperationException("You must call BeginTransaction before calling RollbackTransaction.");
            }
        }

        /// <summary>
        /// The one-argument form runs without a transaction, while the two-argument form below
        /// turns the automatic transaction on.
        /// </summary>
        public Int32 ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, false, false);
        }

        public Int32 ExecuteNonQuery(string sql, Boolean isStoredProcedure)
        {
            return ExecuteNonQuery(sql, isStoredProcedure, true);
        }

        /// <summary>
        /// Flow: log, point the command at the connection, open it, optionally begin a transaction,
        /// copy parameters, execute, commit, then set LastMessage to "OK". On any failure it rolls
        /// back if a transaction was started, logs, stores the message and exception, and returns
        /// -1; the connection is closed in finally either way.
        /// </summary>
        public Int32 ExecuteNonQuery(string sql, Boolean isStoredProcedure, Boolean autoTransact)
        {
            int rows = 0;

            //--- Try to execute the query
            try
            {
                _logger.GuardaMensajeDepuracion("Inicio de Ejecucion de Script SQL (NonQuery)");
                _logger.GuardaMensajeDepuracion(sql);

                //--- Get the connection
                cmd.Connection = Connection;
                cmd.CommandText = sql;
                // Stamps the start time just before opening, so TiempoEjecucion includes
                // connection open time.
                Executing = true;

                //--- Open the connection
                cmd.Connection.Open();

                //--- Start the transaction
                if (autoTransact)
                {
                    BeginTransaction();
                    _logger.GuardaMensajeDepuracion("Creacion de Transaccion (Automatica)");
                }

                //--- Initialize the command object for the query
                if (isStoredProcedure)
                    cmd.CommandType = CommandType.StoredProcedure;
                else
                    cmd.CommandType = CommandType.Text;

                // A SqlParameter can belong to only one collection, so the previous run's
                // parameters are detached here before the same objects are re-added.
                cmd.Parameters.Clear();
                CopyParameters(cmd);
                // Keeps the live collection so output and return values can be read after the
                // call.
                _parameterCollection = cmd.Parameters;

                // Execute the command
                rows = cmd.ExecuteNonQuery();

                _logger.GuardaMensajeDepuracion("Termino de Ejecucion de Script SQL (NonQuery) Correctamente");

                //--- Commit the transaction
                if (autoTransact)
                {
                    CommitTransaction();
                    _logger.GuardaMensajeDepuracion("Confirmar Termino de Transaccion (Commit)");
                }
                _lastMessage = "OK";

            }
            catch (SqlException SqlEx)
            {
                // The transaction check covers failures that happen before BeginTransaction, such
                // as Open failing.
                if (autoTransact && Transaction != null)
                {
                    //--- Rollback the transaction
                    RollbackTransaction();
                    _logger.GuardaMensajeDepuracion("Cancelada Transaccion (Rollback)");
                }
                // Only the first error's text is logged and stored; the whole exception, with all
                // its errors, stays in LastSqlException.
                _logger.GuardaMensajeError(string.Format("Error: {0}", SqlEx.Errors[0].Message));

                _lastMessage = SqlEx.Errors[0].Message;
                _lastSqlException = SqlEx;
                rows = -1;
            }
            catch (Exception ex)
            {
                if (autoTransact && Transaction != null)
                {
                    //--- Rollback the transaction
                    RollbackTransaction();
                    _logger.GuardaMensajeDepuracion("Cancelada Transaccion");
                }
                _logger.GuardaMensajeError(string.Format("Error: {0}", ex.Message));

                _lastMessage = ex.Message;
                _lastException = ex;
                rows = -1;
            }
            finally
            {
                //--- That instance is no longer executing
                if (cmd != null)
                {
                    // Closing here releases the connection after success and failure alike; the
                    // open check avoids closing one that never opened.
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
                }
                Executing = false;
            }
            return rows;
        }

        public Object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, false, false);
        }

        public Object ExecuteScalar(string sql, Boolean isStoredProcedure)
        {
            return ExecuteScalar(sql, isStoredProcedure, true);
        }

        /// <summary>
        /// Same flow as ExecuteNonQuery. It returns the first column of the first row, null when
        /// there is no row or on failure, and DBNull when that cell is NULL, so check Error to tell
        /// the cases apart.
        /// </summary>
        public Object ExecuteScalar(string sql, Boolean isStoredProcedure, Boolean autoTransact)
        {
            Object scalar = null;

            //--- Try to execute the query
            try
            {
                _logger.GuardaMensajeDepuracion("Inicio de Ejecucion de Script SQL (ExecuteScalar)");
                _logger.GuardaMensajeDepuracion(sql);

                //--- Get the connection
                cmd.Connection = Connection;
                cmd.CommandText = sql;
                Executing = true;

                //--- Open the connection
                cmd.Connection.Open();

                //--- Start the transaction
                if (autoTransact)
                {
                    BeginTransaction();
                    _logger.GuardaMensajeDepuracion("Creacion de Transaccion (Automatica)");
                }

                //--- Initialize the command object for the query
                if (isStoredProcedure)
                    cmd.CommandType = CommandType.StoredProcedure;
                else
                    cmd.CommandType = CommandType.Text;

                cmd.Parameters.Clear();
                CopyParameters(cmd);
                _parameterCollection = cmd.Parameters;

                // Execute the command
                scalar = cmd.ExecuteScalar();

                _logger.GuardaMensajeDepuracion("Termino de Ejecucion de Script SQL (ExecuteScalar) Correctamente");
                //--- Commit the transaction
                if (autoTransact)
                {
                    CommitTransaction();
                    _logger.GuardaMensajeDepuracion("Confirmar Termino de Transaccion (Commit)");
                }
                _lastMessage = "OK";

            }
            catch (SqlException SqlEx)
            {
                if (autoTransact && Transaction != null)
                {
                    //--- Rollback the transaction
                    RollbackTransaction();
                    _logger.GuardaMensajeDepuracion("Cancelada Transaccion (Rollback)");
                }
                _logger.GuardaMensajeError(string.Format("Error: {0}", SqlEx.Errors[0].Message));

                _lastMessage = SqlEx.Errors[0].Message;
                _lastSqlException = SqlEx;
                scalar = null;
            }
            catch (Exception ex)
            {
                if (autoTransact && Transaction != null)
                {
                    //--- Rollback the transaction
                    RollbackTransaction();
                    _logger.GuardaMensajeDepuracion("Cancelada Transaccion");
                }
                _logger.GuardaMensajeError(string.Format("Error: {0}", ex.Message));

                _lastMessage = ex.Message;
                _lastException = ex;
                scalar = null;
            }
            finally
            {
                //--- That instance is no longer executing
                if (cmd != null)
                {
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
                }
                Executing = false;
            }
            return scalar;
        }

        public DataSet ExecuteDataSet(string sql)
        {
            return ExecuteDataSet(sql, false, false);
        }

        public DataSet ExecuteDataSet(string sql, Boolean isStoredProcedure)
        {
            return ExecuteDataSet(sql, isStoredProcedure, true);
        }

        /// <summary>
        /// Same flow as ExecuteNonQuery but filling a new DataSet; on failure it returns null
        /// instead of a partly filled set.
        /// </summary>
        public DataSet ExecuteDataSet(string sql, Boolean isStoredProcedure, Boolean autoTransact)
        {
            
            //--- Try to execute the query
            DataSet ds = new DataSet();
            try
            {
                _logger.GuardaMensajeDepuracion("Inicio de Ejecucion de Script SQL (ExecuteDataSet)");
                _logger.GuardaMensajeDepuracion(sql);

                //--- Get the connection
                cmd.Connection = Connection;
                cmd.CommandText = sql;
                // The adapter wraps the shared command, so its SelectCommand is cmd and the
                // transaction begun below on cmd applies to the fill.
                da = new SqlDataAdapter(cmd);

                // The timing starts after setup here, but before opening as in the other methods.
                Executing = true;

                //--- Initialize the command object for the query
                if (isStoredProcedure)
                    cmd.CommandType = CommandType.StoredProcedure;
                else
                    cmd.CommandType = CommandType.Text;

                cmd.Parameters.Clear();
                CopyParameters(cmd);
                _parameterCollection = cmd.Parameters;

                // Execute the command
                da.SelectCommand.Connection.Open();

                //--- Start the transaction
                if (autoTransact)
                {
                    BeginTransaction();
                    _logger.GuardaMensajeDepuracion("Creacion de Transaccion (Automatica)");
                }


                // Each result set returned by the command becomes one DataTable in the set, in
                // order.
                da.Fill(ds);

                _logger.GuardaMensajeDepuracion("Termino de Ejecucion de Script SQL (ExecuteDataSet) Correctamente");

                //--- Commit the transaction
                if (autoTransact)
                {
                    CommitTransaction();
                    _logger.GuardaMensajeDepuracion("Confirmar Termino de Transaccion (Commit)");
                }

                _lastMessage = "OK";

            }
            catch (SqlException SqlEx)
            {
                if (autoTransact && Transaction != null)
                {
                    //--- Rollback the transaction
                    RollbackTransaction();
                    _logger.GuardaMensajeDepuracion("Cancelada Transaccion (Rollback)");
                }
                _logger.GuardaMensajeError(string.Format("Error: {0}", SqlEx.Errors[0].Message));

                _lastMessage = SqlEx.Errors[0].Message;
                _lastSqlException = SqlEx;
                ds = null;

            }
            catch (Exception ex)
            {
                if (autoTransact && Transaction != null)
                {
                    //--- Rollback the transaction
                    RollbackTransaction();
                    _logger.GuardaMensajeDepuracion("Cancelada Transaccion");
                }
                _logger.GuardaMensajeError(string.Format("Error: {0}", ex.Message));

                _lastMessage = ex.Message;
                _lastException = ex;
                ds = null;
            }
            finally
            {
                //--- That instance is no longer executing
                if (da.SelectCommand != null)
                {
                    if (da.SelectCommand.Connection.State == ConnectionState.Open)
                        da.SelectCommand.Connection.Close();
                }
                Executing = false;

            }
            return ds;
        }

        public DataTable ExecuteTable(string sql)
        {
            return ExecuteTable(sql, false, false);
        }

        public DataTable ExecuteTable(string sql, Boolean isStoredProcedure)
        {
            return ExecuteTable(sql, isStoredProcedure, true);
        }

        /// <summary>
        /// Returns only the first table; null when the DataSet is null after a failure or has no
        /// tables.
        /// </summary>
        public DataTable ExecuteTable(string sql, Boolean isStoredProcedure, Boolean autoTransact)
        {
            DataTable dt = null;
            
            DataSet ds = ExecuteDataSet(sql, isStoredProcedure, autoTransact);
            
            if (ds != null)
                if (ds.Tables.Count > 0)
                    dt = ds.Tables[0];

            return dt;
        }

        public SqlDataReader ExecuteReader(string sql)
        {
            return ExecuteReader(sql, false);
        }

        /// <summary>
        /// Runs without a transaction and leaves the connection open for the returned reader. The
        /// caller must close the reader, which closes the connection because of
        /// CommandBehavior.CloseConnection; on failure it returns null.
        /// </summary>
        public SqlDataReader ExecuteReader(string sql, Boolean isStoredProcedure)
        {
            SqlDataReader reader = null;

            //--- Try to execute the query
            try
            {
                _logger.GuardaMensajeDepuracion("Inicio de Ejecucion de Script SQL (ExecuteReader)");
                _logger.GuardaMensajeDepuracion(sql);
                //--- Get the connection
                cmd.Connection = Connection;
                cmd.CommandText = sql;
                Executing = true;

                //--- Initialize the command object for the query
                if (isStoredProcedure)
                    cmd.CommandType = CommandType.StoredProcedure;
                else
                    cmd.CommandType = CommandType.Text;

                cmd.Parameters.Clear();
                CopyParameters(cmd);
                _parameterCollection = cmd.Parameters;

                // Execute the command
                cmd.Connection.Open();
                // CloseConnection ties the connection's lifetime to the reader, since the method
                // can't close it while rows are still unread.
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                _logger.GuardaMensajeDepuracion("Termino de Ejecucion de Script SQL (ExecuteReader) Correctamente");
                _lastMessage = "OK";

            }
            catch (SqlException SqlEx)
            {
                _logger.GuardaMensajeError(string.Format("Error: {0}",SqlEx.Errors[0].Message));

                _lastMessage = SqlEx.Errors[0].Message;
                _lastSqlException = SqlEx;
                reader = null;
            }
            catch (Exception ex)
            {
                _logger.GuardaMensajeError(string.Format("Error: {0}",ex.Message));

                _lastMessage = ex.Message;
                _lastException = ex;
                reader = null;

            }
            finally
            {
                //--- That instance is no longer executing
                Executing = false;

            }

            // Executing is cleared before any rows are read, so TiempoEjecucion covers only
            // opening the reader, not reading it.
            return reader;
        }

        public List<String> ExecuteColumn(string sql)
        {
            return ExecuteColumn(sql, false, false);
        }

        public List<String> ExecuteColumn(string sql, Boolean isStoredProcedure)
        {
            return ExecuteColumn(sql, isStoredProcedure, true);
        }

        /// <summary>
        /// Returns the first column of every row as text; DBNull becomes an empty string through
        /// ToString. On error, no table or no rows the list is empty, never null.
        /// </summary>
        public List<String> ExecuteColumn(string sql, Boolean isStoredProcedure, Boolean autoTransact)
        {
            //--- Try to execute the query
            List<String> Registros = new List<String>();
            DataTable Tabla;

            Tabla = ExecuteTable(sql, isStoredProcedure, autoTransact);

            if (!Error)
            {
                if (Tabla != null)
                {
                    int Filas = Tabla.Rows.Count;
                    if (Filas > 0)
                    {
                        for (int i = 0; i < Filas; i++)
                            Registros.Add(Tabla.Rows[i][0].ToString());
                    }
                }
            }
            return Registros;

        }

        public int Fill(TextBox txt, String sql)
        {
            return Fill( txt, sql,false,false);
        }

        public int Fill(TextBox txt, String sql, Boolean isStoredProcedure)
        {
            return Fill(txt, sql,isStoredProcedure,false); 
        }

        /// <summary>
        /// Sets the box to suggest from a custom list and clears its text and list before querying.
        /// Returns the number of suggestions, or -1 on error or when the query returns no rows.
        /// </summary>
        public int Fill(TextBox txt, String sql, Boolean isStoredProcedure, Boolean autoTransact)
        {
            txt.AutoCompleteMode = AutoCompleteMode.SuggestAppend;  
            txt.AutoCompleteSource = AutoCompleteSource.CustomSource;
            txt.AutoCompleteCustomSource.Clear();
            txt.Text = "";

            List<String> Registros;            
            Registros = ExecuteColumn(sql,isStoredProcedure,autoTransact);

            if (!Error && Registros != null && Registros.Count > 0)
                txt.AutoCompleteCustomSource.AddRange(Registros.ToArray());
            else
                return -1;
            return Registros.Count;
        }

        /// <summary>
        /// The shorter ComboBox overloads default to no transaction and a non-editable list.
        /// </summary>
        public int Fill(ComboBox cmb, String sql)
        {
            return Fill( cmb, sql, false, false, false);
        }

       public int Fill(ComboBox cmb, String sql, Boolean isStoredProcedure)
        {
            return Fill(cmb, sql, isStoredProcedure, false, false);
        }

        public int Fill(ComboBox cmb, String sql, Boolean isStoredProcedure, Boolean autoTransact)
        {
            return Fill(cmb, sql, isStoredProcedure, autoTransact, false);
        }

        /// <summary>
        /// With AutoComplete the combo is editable and suggests from its own items; without it the
        /// combo becomes a fixed drop-down list with no autocomplete source. The first column of
        /// the result is both shown and used as the value. Returns the item count, or -1 on error
        /// or an empty result.
        /// </summary>
        public int Fill(ComboBox cmb, String sql, Boolean isStoredProcedure, Boolean autoTransact, Boolean AutoComplete)
        {

            if (AutoComplete)
            {
                cmb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                cmb.AutoCompleteSource = AutoCompleteSource.ListItems;
                cmb.DropDownStyle = ComboBoxStyle.DropDown;
            }
            else
            {

                cmb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                cmb.AutoCompleteSource = AutoCompleteSource.None;
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;  
            }
            cmb.Text = "";

            //--- Try to execute the query
            cmb.DataSource = null;
            // DataSource was set to null just above because Items can't be modified while a data
            // source is bound.
            cmb.Items.Clear();
            DataTable dt;

            dt = ExecuteTable(sql, isStoredProcedure, autoTransact); 
            if (!Error && dt != null && dt.Rows.Count > 0)
            {
                cmb.DataSource = dt;
                cmb.DisplayMember = dt.Columns[0].ColumnName;
                cmb.ValueMember =  dt.Columns[0].ColumnName;
            }
            else
                return -1;
            return cmb.Items.Count;
        }


        /// <summary>
        /// Shows and returns the named columns, which must exist in the result. Unlike the overload
        /// above, an empty result is bound and returns 0; -1 means an error.
        /// </summary>
        public int Fill(ComboBox cmb, String sql, Boolean isStoredProcedure, Boolean autoTransact, Boolean AutoComplete, String DisplayMember, String ValueMember)
        {

            if (AutoComplete)
            {
                cmb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                cmb.AutoCompleteSource = AutoCompleteSource.ListItems;
                cmb.DropDownStyle = ComboBoxStyle.DropDown;
            }
            else
            {

                cmb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                cmb.AutoCompleteSource = AutoCompleteSource.None;
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            cmb.Text = "";

            //--- Try to execute the query
            cmb.DataSource = null;
            cmb.Items.Clear();
            DataTable dt;

            dt = ExecuteTable(sql, isStoredProcedure, autoTransact);
            if (!Error && dt != null)
            {
                cmb.DataSource = dt;
                cmb.DisplayMember = DisplayMember;
                cmb.ValueMember = ValueMember;
            }
            else
                return -1;
            return dt.Rows.Count;
        }

        public int Fill(ListBox lbx, String sql)
        {
            return Fill(lbx, sql, false, false);
        }

        public int Fill(ListBox lbx, String sql, Boolean isStoredProcedure)
        {
            return Fill(lbx, sql, isStoredProcedure, false);
        }

        /// <summary>
        /// Binds the first column as both display and value. Returns -1 only on error; an empty
        /// result gives 0.
        /// </summary>
        public int Fill(ListBox lbx, String sql, Boolean isStoredProcedure, Boolean autoTransact)
        {

            //--- Try to execute the query
            lbx.DataSource = null;
            lbx.Items.Clear();
            DataTable dt;            
            dt = ExecuteTable(sql, isStoredProcedure, autoTransact); 
            if (!Error && dt != null)
            {
                lbx.DataSource = dt;
                 lbx.DisplayMember = dt.Columns[0].ColumnName;
                lbx.ValueMember = dt.Columns[0].ColumnName;
            }
            else
                return -1;
            return lbx.Items.Count;
        }

        /// <summary>
        /// Same as above with caller-named columns, returning the table's row count.
        /// </summary>
        public int Fill(ListBox lbx, String sql, Boolean isStoredProcedure, Boolean autoTransact, string DisplayMember, String ValueMember)
        {

            //--- Try to execute the query
            lbx.DataSource = null;
            lbx.Items.Clear();
            DataTable dt;

            dt = ExecuteTable(sql, isStoredProcedure, autoTransact);
            if (!Error && dt != null)
            {
                lbx.DataSource = dt;
                lbx.DisplayMember = DisplayMember;
                lbx.ValueMember = ValueMember;
            }
            else
                return -1;
            return dt.Rows.Count;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Formats as an eight-digit year-month-day, a space, then a 24-hour time with the
        /// invariant culture. SQL Server reads the unseparated yyyyMMdd form the same way under any
        /// language or date-format setting.
        /// </summary>
        public static string FechaToANSI(DateTime Fecha)
        {
            return Fecha.ToString("yyyyMMdd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The argument is not read; the result is always built from the current local time.
        /// </summary>
        public static string NowToANSI(DateTime Fecha)
        {
            return FechaToANSI(DateTime.Now);
        }

        /// <summary>
        /// Returns null for null input or bytes that aren't a readable image. The stream is left
        /// open because a Bitmap built from a stream needs it for the bitmap's lifetime.
        /// </summary>
        public static Image Bytes2Image(byte[] bytes)
        //function converts byte[] to image
        {
            if (bytes == null)
                return null;
            MemoryStream stream = new MemoryStream(bytes);
            
            Bitmap img = null;
            
            try
            {
                img = new Bitmap(stream);
            }
            catch (Exception ex)
            {
                // This call is compiled in because DEBUG is defined at the top of the file,
                // whatever the build configuration.
                Debug.WriteLine(ex.Message);
                img = null;
            }
            return img;
        }

        /// <summary>
        /// Saves the image as PNG to a temporary file, reads the file back into an array of its
        /// exact length, then deletes the file. A null image gives a one-byte array holding zero,
        /// not an empty array.
        /// </summary>
        public static byte[] Image2Bytes(Image img)
        //function converts image to byte[]
        {
            if (img == null)
                return new byte[1];

            String tmp_file = System.IO.Path.GetTempFileName();
            System.IO.FileStream fs = new System.IO.FileStream(tmp_file, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);


            img.Save(fs, ImageFormat.Png);

            fs.Position = 0;

            int bcount = Convert.ToInt32(fs.Length);
            byte[] data = new byte[bcount];

            fs.Read(data, 0, (int)fs.Length);
            fs.Close();
            System.IO.File.Delete(tmp_file);

            return data;

        }

        /// <summary>
        /// Returns null when the file is missing; otherwise the file's image re-encoded as PNG
        /// through the overload above.
        /// </summary>
        public static Byte[] Image2Bytes(String FileName)
        //function converts image to byte[]
        {
            
            if(System.IO.File.Exists (FileName))
            {
                System.Drawing.Image newImage; 
                newImage = Image.FromFile(FileName);                
                byte[] datos = Image2Bytes(newImage);
                // Image.FromFile keeps the file locked until the image is disposed.
                newImage.Dispose();
                return datos;
            }
            else
                return null;
        }
        #endregion

        #region Funciones Static Encriptacion
        /// <summary>
        /// These settings are static, so they are shared by every instance and by both Encripta and
        /// Desencripta. Text encrypted under one set of values decrypts correctly only under the
        /// same values.
        /// </summary>
        static string _SaltValue = "YOUR_SALT_VALUE";
        static int _PasswordIterations = 2;
        static string _InitVector = "YOUR_INIT_VECTOR";
        static string _HashAlgorithm = "SHA1"; // can be "MD5"
        static int _KeySize = 128;            // can be 192 or 256

        public static string  SaltValue
        {
            get
            {
                return _SaltValue;
            }
            set
            {
                _SaltValue = value;
            }
        }

        public static int PasswordIterations
        {
            get
            {
                return _PasswordIterations;    
            }
            set
            {
                _PasswordIterations = value;
            }
        }

        public static string InitVector
        {
            get
            {
                return _InitVector;
            }
            set
            {
                _InitVector = value;
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive; any other name, such as "sha1", silently becomes
        /// "SHA1".
        /// </summary>
        public static string HashAlgorithm
        {
            get
            {
                return _HashAlgorithm;
            }
            set
            {
                switch (value)
                {
                    case "SHA1" : 
                    case "MD5" : 
                    {
                        _HashAlgorithm = value ;
                        break;
                    }
                    default :
                    {
                        _HashAlgorithm = "SHA1";
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Any size other than 128, 192 or 256 silently becomes 128.
        /// </summary>
        public static int  KeySize
        {
            get
            {
                return _KeySize;
            }
            set
            {
                switch (value)
                {
                    case 128 :
                    case 192 :
                    case 256:
                    {
                        _KeySize  = value;
                        break;
                    }
                    default :
                    {
                        _KeySize = 128;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Turns the key text and salt into a key, encrypts the UTF-8 text with Rijndael in CBC
        /// mode under the fixed InitVector, and returns Base64. The same inputs always give the
        /// same output.
        /// </summary>
        public static String Encripta(String TextoPlano, String LlaveEncriptacion)
        {
            // With Rijndael's default 128-bit block the IV must be 16 bytes; an InitVector of
            // another ASCII length makes CreateEncryptor throw.
            byte[] InitVectorBytes = System.Text.Encoding.ASCII.GetBytes(InitVector);
            byte[] SaltValueBytes = System.Text.Encoding.ASCII.GetBytes(SaltValue);
            byte[] PlainTextBytes = System.Text.Encoding.UTF8.GetBytes(TextoPlano);
            // The key is derived from the key text, salt, hash name and iteration count, so
            // Desencripta rebuilds the same key from the same settings.
            PasswordDeriveBytes DerivedPassword = new PasswordDeriveBytes(LlaveEncriptacion, SaltValueBytes, HashAlgorithm, PasswordIterations);
            // Converts bits to bytes: 128 gives a 16-byte key, 192 gives 24 and 256 gives 32.
            byte[] KeyBytes = DerivedPassword.GetBytes(KeySize / 8);
            RijndaelManaged SymmetricKey = new RijndaelManaged();
            SymmetricKey.Mode = CipherMode.CBC;
            ICryptoTransform Encryptor = SymmetricKey.CreateEncryptor(KeyBytes, InitVectorBytes);
            MemoryStream MemStream = new MemoryStream();
            CryptoStream CryptoStream = new CryptoStream(MemStream, Encryptor, CryptoStreamMode.Write);
            CryptoStream.Write(PlainTextBytes, 0, PlainTextBytes.Length);
            // Writes the padded final block; without it the last partial block would be missing.
            // With the default PKCS7 padding, 20 bytes of text become 32 bytes of ciphertext,
            // which is 44 Base64 characters.
            CryptoStream.FlushFinalBlock();
            byte[] CipherTextBytes = MemStream.ToArray();
            MemStream.Close();
            CryptoStream.Close();
            // Base64 keeps the result printable so it fits on the single line SaveConnection
            // writes.
            return Convert.ToBase64String(CipherTextBytes);
             
        }

        /// <summary>
        /// Reverses Encripta: Base64 decode, rebuild the key from the same static settings, then
        /// decrypt. Input that isn't valid Base64 makes FromBase64String throw.
        /// </summary>
        public static String Desencripta(String TextoEncriptado, String LlaveEncriptacion)
        {
            byte[] InitVectorBytes = System.Text.Encoding.ASCII.GetBytes(InitVector);
            byte[] SaltValueBytes = System.Text.Encoding.ASCII.GetBytes(SaltValue);
            byte[] CipherTextBytes = Convert.FromBase64String(TextoEncriptado);
            
            PasswordDeriveBytes DerivedPassword = new PasswordDeriveBytes(LlaveEncriptacion, SaltValueBytes, HashAlgorithm, PasswordIterations);
            byte[] KeyBytes = DerivedPassword.GetBytes(KeySize / 8);

            RijndaelManaged SymmetricKey = new RijndaelManaged();
            SymmetricKey.Mode = CipherMode.CBC;
            ICryptoTransform Decryptor = SymmetricKey.CreateDecryptor(KeyBytes, InitVectorBytes);
            MemoryStream MemStream = new MemoryStream(CipherTextBytes);
            CryptoStream CryptoStream = new CryptoStream(MemStream, Decryptor, CryptoStreamMode.Read);
            // Padded ciphertext is never shorter than its plaintext, so a buffer of ciphertext
            // length is large enough.
            byte[] PlainTextBytes = new byte[CipherTextBytes.Length];
            int BytesRead = CryptoStream.Read(PlainTextBytes, 0, PlainTextBytes.Length);
            MemStream.Close();
            CryptoStream.Close();
            // Decodes only the bytes actually read, which drops the unused tail of the buffer.
            return System.Text.Encoding.UTF8.GetString(PlainTextBytes, 0, BytesRead);
        }

        /// <summary>
        /// Both default-key forms use the same built-in key, which SaveConnection and
        /// LoadConnection rely on to read back what they wrote.
        /// </summary>
        public static String Encripta(String Texto)
        {
            return Encripta(Texto, "YOUR_DEFAULT_KEY");
        }

        public static String Desencripta( String Texto)
        {
            return Desencripta(Texto, "YOUR_DEFAULT_KEY");
        }

        /// <summary>
        /// Restores the same values the static fields start with, undoing any changes made through
        /// the setters.
        /// </summary>
        public static void ValoresDefault()
        {
            _SaltValue = "YOUR_SALT_VALUE";
            _PasswordIterations = 2;
            _InitVector = "YOUR_INIT_VECTOR";
             _HashAlgorithm = "SHA1"; // can be "MD5"
            _KeySize  = 128;            // can be 192 or 256
        }

        private static byte[] ValidateByteArraySize(String Cad, int lenght)
        {
            return ValidateByteArraySize(Cad, lenght, (byte)'S');
        }

        /// <summary>
        /// Copies the string's ASCII bytes into an array of exactly the given length, truncating or
        /// padding with Filler. For example "abc" with length 5 gives a,b,c then two fillers, and
        /// "abcdef" with length 4 gives a,b,c,d.
        /// </summary>
        private static byte[] ValidateByteArraySize(String Cad, int lenght, byte Filler)
        {
            byte[] byteArray = new byte[lenght];
            byte[] cad = System.Text.Encoding.ASCII.GetBytes(Cad);

            for (int i = 0; i < lenght; i++)
            {
                if (cad.Length > i)
                    byteArray[i] = cad[i];
                else
                    byteArray[i] = Filler;
            }

            return byteArray;
        }

        #endregion

    }


}
