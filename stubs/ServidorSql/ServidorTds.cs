// Stand-in for SQL Server: a TDS 7.4 server on 127.0.0.1 (no encryption) that runs the SQL it
// receives on an SQLite file (Mono.Data.Sqlite). Stored procedures are not available.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace ServidorSql
{
    /// <summary>
    /// Escucha en 127.0.0.1 y atiende cada conexion en su propio hilo
    /// </summary>
    public class ServidorTds
    {
        private TcpListener Escucha;
        private string Archivo;
        private List<Sesion> Sesiones = new List<Sesion>();

        /// <param name="puerto">Puerto; 0 toma uno libre (ver Puerto)</param>
        /// <param name="archivo">Archivo de SQLite donde se ejecuta el SQL</param>
        public ServidorTds(int puerto, string archivo)
        {
            Archivo = archivo;
            Escucha = new TcpListener(IPAddress.Loopback, puerto);
        }

        public int Puerto { get { return ((IPEndPoint)Escucha.LocalEndpoint).Port; } }

        public void Iniciar()
        {
            Escucha.Start();
            new Thread(Atender) { IsBackground = true }.Start();
        }

        public void Detener()
        {
            Escucha.Stop();
            lock (Sesiones)
                foreach (Sesion s in Sesiones) s.Cerrar();
        }

        private void Atender()
        {
            try
            {
                while (true)
                {
                    Sesion s = new Sesion(Escucha.AcceptTcpClient(), Archivo);
                    lock (Sesiones) Sesiones.Add(s);
                    new Thread(s.Atender) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }
    }

    /// <summary>
    /// Una conexion de un cliente con su propia conexion a SQLite
    /// </summary>
    public class Sesion
    {
        private TcpClient Cliente;
        private Stream Red;
        private SqliteConnection Bd;
        private bool EnTransaccion;
        private long Descriptor;

        public Sesion(TcpClient cliente, string archivo)
        {
            Cliente = cliente;
            Red = cliente.GetStream();
            Bd = new SqliteConnection("Data Source=" + archivo + ";Version=3;Default Timeout=10");
        }

        public void Cerrar()
        {
            Cliente.Close();
            Bd.Close();
        }

        public void Atender()
        {
            try
            {
                Bd.Open();
                byte tipo, estado;
                for (byte[] m = LeeMensaje(out tipo, out estado); m != null; m = LeeMensaje(out tipo, out estado))
                {
                    EscritorTds r = new EscritorTds();
                    if ((estado & 0x18) != 0)
                    {
                        // RESETCONNECTION: deshace la transaccion que haya quedado abierta
                        if ((estado & 0x08) != 0 && EnTransaccion) Ejecuta("ROLLBACK", false);
                        EnTransaccion = false;
                        r.EnvChange(18, new byte[0], new byte[0], 1);
                    }
                    switch (tipo)
                    {
                        case 0x12: Prelogin(r); break;
                        case 0x10: Login(m, r); break;
                        case 0x01:
                            int h = BitConverter.ToInt32(m, 0);
                            // The batch text goes to SQLite unchanged, so T-SQL that SQLite does
                            // not understand fails here although SQL Server would run it.
                            Ejecuta(Encoding.Unicode.GetString(m, h, m.Length - h), null, r, false);
                            break;
                        case 0x03: Rpc(m, r); break;
                        case 0x0E: Transaccion(m, r); break;
                        case 0x06: r.Done(0xFD, 0x20, 0, 0); break;
                        default:
                            r.Error(50000, 16, string.Format("Tipo de mensaje TDS 0x{0:X2} no soportado", tipo));
                            r.Done(0xFD, 0x02, 0, 0);
                            break;
                    }
                    Envia(r.ToArray());
                }
            }
            catch (Exception) { }   // cliente desconectado, servidor detenido o mensaje mal formado: se cierra la sesion
            finally { Cerrar(); }
        }

        /// <summary>
        /// Junta los paquetes de un mensaje hasta el de fin (estado 0x01); null si el cliente cerro
        /// </summary>
        private byte[] LeeMensaje(out byte tipo, out byte estado)
        {
            MemoryStream ms = new MemoryStream();
            byte[] cab = new byte[8];
            tipo = estado = 0;
            bool primero = true;
            do
            {
                if (!Lee(cab, 8)) return null;
                tipo = cab[0];
                if (primero) estado = cab[1];
                primero = false;
                byte[] datos = new byte[(cab[2] << 8 | cab[3]) - 8];
                if (!Lee(datos, datos.Length)) return null;
                ms.Write(datos, 0, datos.Length);
            } while ((cab[1] & 0x01) == 0);
            return ms.ToArray();
        }

        private bool Lee(byte[] b, int n)
        {
            for (int i = 0, r; i < n; i += r)
                if ((r = Red.Read(b, i, n - i)) <= 0) return false;
            return true;
        }

        /// <summary>
        /// Envia la respuesta en paquetes de hasta 4096 bytes (tipo 0x04)
        /// </summary>
        private void Envia(byte[] datos)
        {
            byte id = 1;
            int pos = 0;
            do
            {
                int n = Math.Min(4096 - 8, datos.Length - pos);
                int total = n + 8;
                byte[] p = new byte[total];
                p[0] = 0x04;
                p[1] = (byte)(pos + n == datos.Length ? 0x01 : 0x00);
                p[2] = (byte)(total >> 8);
                p[3] = (byte)total;
                p[6] = id++;
                Array.Copy(datos, pos, p, 8, n);
                Red.Write(p, 0, total);
                pos += n;
            } while (pos < datos.Length);
        }

        /// <summary>
        /// PRELOGIN: version, sin cifrado (ENCRYPT_NOT_SUP), instancia aceptada, sin MARS
        /// </summary>
        private void Prelogin(EscritorTds r)
        {
            // Only ENCRYPT_NOT_SUP is offered, so a client that requires encryption cannot
            // connect, unlike SQL Server, which can encrypt the connection.
            r.Bytes(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                12, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 });
        }

        /// <summary>
        /// LOGIN7: acepta el usuario de SQL Server; la autenticacion de Windows (SSPI) no esta disponible
        /// </summary>
        private void Login(byte[] m, EscritorTds r)
        {
            // Only integrated (SSPI) login is refused. The user name and password are never
            // checked and any database name is accepted, while SQL Server rejects wrong
            // credentials or a database that does not exist.
            if (BitConverter.ToUInt16(m, 80) > 0)
            {
                r.Error(18452, 14, "Login failed. Windows authentication is not available on this server.");
                r.Done(0xFD, 0x02, 0, 0);
                return;
            }
            string bd = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
            r.EnvChange(1, bd == "" ? "master" : bd, "master");
            r.EnvChange(7, EscritorTds.Collation, new byte[0], 1);
            r.EnvChange(2, "us_english", "");
            r.LoginAck("Microsoft SQL Server");
            // The packet size is always reported as 4096, whatever size the client asked for,
            // while SQL Server grants the size the client requests within its limits.
            r.EnvChange(4, "4096", "4096");
            r.Done(0xFD, 0, 0, 0);
        }

        /// <summary>
        /// RPC: solo sp_executesql (@stmt, @params y los parametros); otro procedimiento da error
        /// </summary>
        private void Rpc(byte[] m, EscritorTds r)
        {
            LectorTds l = new LectorTds(m, BitConverter.ToInt32(m, 0));
            int n = l.U16();
            string proc = n == 0xFFFF ? "#" + l.U16() : l.Texto(n);
            l.U16();
            // Any procedure other than sp_executesql gives error 2812, while SQL Server runs every
            // stored procedure that exists.
            if (proc != "#10" && string.Compare(proc, "sp_executesql", true) != 0)
            {
                r.Error(2812, 16, string.Format("Could not find stored procedure '{0}'.", proc));
                r.Done(0xFE, 0x02, 0, 0);
                return;
            }
            string sql = null;
            List<KeyValuePair<string, object>> parametros = new List<KeyValuePair<string, object>>();
            try
            {
                for (int i = 0; !l.Fin; i++)
                {
                    string nombre = l.Texto(l.U8());
                    l.U8();
                    object valor = l.Valor();
                    // The @params declaration is skipped and the remaining parameters are bound
                    // only by name. OUTPUT parameters are never sent back, unlike sp_executesql on
                    // SQL Server.
                    if (i == 0) sql = (string)valor;
                    else if (i > 1) parametros.Add(new KeyValuePair<string, object>(nombre, valor));
                }
            }
            catch (NotSupportedException ex)
            {
                r.Error(50000, 16, ex.Message);
                r.Done(0xFE, 0x02, 0, 0);
                return;
            }
            Ejecuta(sql, parametros, r, true);
        }

        /// <summary>
        /// Peticiones del administrador de transacciones: iniciar (5), confirmar (7), deshacer (8), punto de guardado (9)
        /// </summary>
        private void Transaccion(byte[] m, EscritorTds r)
        {
            LectorTds l = new LectorTds(m, BitConverter.ToInt32(m, 0));
            int peticion = l.U16();
            if (peticion == 5) l.U8();
            string nombre = l.Texto(l.U8());
            bool iniciaOtra = peticion != 5 && peticion != 9 && !l.Fin && (l.U8() & 0x01) != 0;
            byte[] actual = BitConverter.GetBytes(Descriptor), vacio = new byte[0];
            try
            {
                switch (peticion)
                {
                    case 5: Inicia(r); break;
                    case 7:
                        Ejecuta("COMMIT", true);
                        EnTransaccion = false;
                        r.EnvChange(9, vacio, actual, 1);
                        break;
                    case 8:
                        if (nombre != "")
                        {
                            Ejecuta("ROLLBACK TO \"" + nombre + "\"", true);
                            break;
                        }
                        Ejecuta("ROLLBACK", true);
                        EnTransaccion = false;
                        r.EnvChange(10, vacio, actual, 1);
                        break;
                    case 9: Ejecuta("SAVEPOINT \"" + nombre + "\"", true); break;
                    default: throw new NotSupportedException("Peticion de transaccion no soportada: " + peticion);
                }
                if (iniciaOtra) Inicia(r);
                r.Done(0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                r.Error(50000, 16, Mensaje(ex));
                r.Done(0xFD, 0x02, 0, 0);
            }
        }

        private void Inicia(EscritorTds r)
        {
            Ejecuta("BEGIN", true);
            EnTransaccion = true;
            r.EnvChange(8, BitConverter.GetBytes(++Descriptor), new byte[0], 1);
        }

        /// <summary>
        /// Ejecuta SQL en SQLite sin resultados
        /// </summary>
        private void Ejecuta(string sql, bool lanzar)
        {
            try
            {
                using (SqliteCommand c = new SqliteCommand(sql, Bd))
                    c.ExecuteNonQuery();
            }
            catch (SqliteException)
            {
                if (lanzar) throw;
            }
        }

        /// <summary>
        /// Ejecuta un lote o el @stmt de sp_executesql y envia sus resultados, el numero de filas
        /// afectadas y, si falla, el error de SQLite como error de SQL Server
        /// </summary>
        private void Ejecuta(string sql, List<KeyValuePair<string, object>> parametros, EscritorTds r, bool rpc)
        {
            int parcial = rpc ? 0xFF : 0xFD, fin = rpc ? 0xFE : 0xFD;
            try
            {
                using (SqliteCommand c = new SqliteCommand(sql, Bd))
                {
                    if (parametros != null)
                        foreach (KeyValuePair<string, object> p in parametros)
                            c.Parameters.AddWithValue(p.Key, p.Value);
                    int afectados;
                    using (SqliteDataReader d = c.ExecuteReader())
                    {
                        do
                        {
                            if (d.FieldCount == 0) continue;
                            string[] nombres = new string[d.FieldCount];
                            Type[] declarados = new Type[d.FieldCount];
                            for (int i = 0; i < nombres.Length; i++)
                            {
                                nombres[i] = d.GetName(i);
                                declarados[i] = d.GetFieldType(i);
                            }
                            List<object[]> filas = new List<object[]>();
                            while (d.Read())
                            {
                                object[] f = new object[nombres.Length];
                                d.GetValues(f);
                                filas.Add(f);
                            }
                            r.Resultado(nombres, declarados, filas);
                            r.Done(parcial, 0x11, 0xC1, filas.Count);
                        } while (d.NextResult());
                        afectados = d.RecordsAffected;
                    }
                    if (afectados >= 0) r.Done(parcial, 0x11, 0xC3, afectados);
                }
                if (rpc) r.ReturnStatus(0);
                r.Done(fin, 0, 0, 0);
            }
            catch (Exception ex)
            {
                // Every failure comes back as error 50000 with class 16 and SQLite's message, not
                // with the error number and severity SQL Server would give.
                r.Error(50000, 16, Mensaje(ex));
                r.Done(fin, 0x02, 0, 0);
            }
        }

        private static string Mensaje(Exception ex)
        {
            return ex.Message.Replace("\r", "").Replace("\n", ": ");
        }
    }
}
