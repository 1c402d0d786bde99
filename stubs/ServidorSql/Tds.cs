// Stand-in for SQL Server: reading the values and writing the tokens of the TDS 7.4 protocol.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ServidorSql
{
    /// <summary>
    /// Lee un mensaje del cliente: enteros, textos y valores con su TYPE_INFO
    /// </summary>
    public class LectorTds
    {
        private byte[] Datos;
        public int Pos;
        private static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        public LectorTds(byte[] datos, int pos)
        {
            Datos = datos;
            Pos = pos;
        }

        public bool Fin { get { return Pos >= Datos.Length; } }
        public byte U8() { return Datos[Pos++]; }
        public int U16() { Pos += 2; return BitConverter.ToUInt16(Datos, Pos - 2); }
        public int I32() { Pos += 4; return BitConverter.ToInt32(Datos, Pos - 4); }
        public long I64() { Pos += 8; return BitConverter.ToInt64(Datos, Pos - 8); }
        public string Texto(int caracteres) { return Encoding.Unicode.GetString(Bytes(caracteres * 2)); }

        public byte[] Bytes(int n)
        {
            byte[] b = new byte[n];
            Array.Copy(Datos, Pos, b, 0, n);
            Pos += n;
            return b;
        }

        private long Entero(int n)
        {
            long v = 0;
            for (int i = n - 1; i >= 0; i--) v = (v << 8) | Datos[Pos + i];
            Pos += n;
            return v;
        }

        /// <summary>
        /// Lee un valor con partes (PLP): largo total y trozos hasta uno de largo cero
        /// </summary>
        private byte[] Partes()
        {
            if (I64() == -1) return null;
            MemoryStream ms = new MemoryStream();
            for (int n = I32(); n > 0; n = I32()) ms.Write(Bytes(n), 0, n);
            return ms.ToArray();
        }

        /// <summary>
        /// Lee un TYPE_INFO y el valor que lo sigue, como se envian los parametros de un RPC
        /// </summary>
        public object Valor()
        {
            byte tipo = U8();
            int n, escala = 0;
            byte[] b;
            switch (tipo)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:   // INTN BITN FLTN MONEYN DATETIMN GUID
                    U8();
                    n = U8();
                    if (n == 0) return DBNull.Value;
                    if (tipo == 0x24) return new Guid(Bytes(16));
                    if (tipo == 0x68) return U8() != 0;
                    if (tipo == 0x6D) return n == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                    if (tipo == 0x6E) return n == 4 ? I32() / 10000m : ((long)I32() << 32 | (uint)I32()) / 10000m;
                    if (tipo == 0x6F && n == 4) return Base1900.AddDays(U16()).AddMinutes(U16());
                    if (tipo == 0x6F) return Base1900.AddDays(I32()).AddMilliseconds((uint)I32() * 10 / 3.0);
                    return n == 1 ? (long)U8() : n == 2 ? (short)U16() : n == 4 ? I32() : I64();
                case 0x6A: case 0x6C:   // DECIMALN NUMERICN
                    U8(); U8(); escala = U8();
                    n = U8();
                    if (n == 0) return DBNull.Value;
                    bool positivo = U8() == 1;
                    b = new byte[16];
                    Array.Copy(Bytes(n - 1), b, n - 1);
                    return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), !positivo, (byte)escala);
                case 0x28:   // DATE
                    if (U8() == 0) return DBNull.Value;
                    return DateTime.MinValue.AddDays(Entero(3));
                case 0x29: case 0x2A: case 0x2B:   // TIME DATETIME2 DATETIMEOFFSET
                    escala = U8();
                    n = U8();
                    if (n == 0) return DBNull.Value;
                    int largoHora = escala <= 2 ? 3 : escala <= 4 ? 4 : 5;
                    TimeSpan hora = new TimeSpan(Entero(largoHora) * (long)Math.Pow(10, 7 - escala));
                    // TIME and DATETIMEOFFSET parameters reach SQLite as text, not as time values.
                    if (tipo == 0x29) return hora.ToString();
                    DateTime fecha = DateTime.MinValue.AddDays(Entero(3)).Add(hora);
                    if (tipo == 0x2A) return fecha;
                    short minutos = (short)U16();
                    return new DateTimeOffset(fecha.AddMinutes(minutos).Ticks, TimeSpan.FromMinutes(minutos)).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF zzz");
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:   // (N)(VAR)CHAR, (VAR)BINARY
                    n = U16();
                    bool texto = tipo != 0xA5 && tipo != 0xAD;
                    if (texto) Bytes(5);
                    if (n == 0xFFFF) b = Partes();
                    else
                    {
                        n = U16();
                        b = n == 0xFFFF ? null : Bytes(n);
                    }
                    if (b == null) return DBNull.Value;
                    if (!texto) return b;
                    return (tipo == 0xE7 || tipo == 0xEF) ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
                case 0x23: case 0x63: case 0x22:   // TEXT NTEXT IMAGE
                    I32();
                    if (tipo != 0x22) Bytes(5);
                    n = I32();
                    if (n == -1) return DBNull.Value;
                    b = Bytes(n);
                    if (tipo == 0x22) return b;
                    return tipo == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
                case 0xF1:   // XML sin esquema
                    if (U8() != 0) throw new NotSupportedException("XML con esquema no soportado");
                    b = Partes();
                    return b == null ? (object)DBNull.Value : Encoding.Unicode.GetString(b).TrimStart('\uFEFF');
                default:
                    // Types not listed here, such as sql_variant or table-valued parameters, raise
                    // NotSupportedException, which Rpc returns as an error, while SQL Server
                    // accepts them.
                    throw new NotSupportedException(string.Format("Tipo de dato TDS 0x{0:X2} no soportado", tipo));
            }
        }
    }

    /// <summary>
    /// Arma la respuesta al cliente con los tokens de TDS
    /// </summary>
    public class EscritorTds
    {
        private MemoryStream Ms = new MemoryStream();
        private BinaryWriter W;
        /// <summary>
        /// Collation SQL_Latin1_General_CP1_CI_AS (pagina de codigos 1252)
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private const string Servidor = "SERVIDORSQL";

        public EscritorTds() { W = new BinaryWriter(Ms); }

        public byte[] ToArray() { W.Flush(); return Ms.ToArray(); }
        public void Byte(int b) { W.Write((byte)b); }
        public void U16(int v) { W.Write((ushort)v); }
        public void Bytes(byte[] b) { W.Write(b); }
        public void BVarchar(string s) { Byte(s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(int tipo, string nuevo, string viejo)
        {
            EnvChange(tipo, Encoding.Unicode.GetBytes(nuevo), Encoding.Unicode.GetBytes(viejo), 2);
        }

        /// <summary>
        /// ENVCHANGE: el largo de cada valor va en caracteres (divisor 2) o en bytes (divisor 1)
        /// </summary>
        public void EnvChange(int tipo, byte[] nuevo, byte[] viejo, int divisor)
        {
            Byte(0xE3);
            U16(3 + nuevo.Length + viejo.Length);
            Byte(tipo);
            Byte(nuevo.Length / divisor); Bytes(nuevo);
            Byte(viejo.Length / divisor); Bytes(viejo);
        }

        public void LoginAck(string programa)
        {
            Byte(0xAD);
            U16(10 + programa.Length * 2);
            Byte(1);
            // LOGINACK always reports TDS 7.4, whatever version the client sent, while SQL Server
            // answers with the version it agrees on with the client.
            Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarchar(programa);
            Bytes(new byte[] { 12, 0, 0x07, 0xD0 });
        }

        public void Error(int numero, int clase, string mensaje)
        {
            Byte(0xAA);
            U16(4 + 1 + 1 + 2 + mensaje.Length * 2 + 1 + Servidor.Length * 2 + 1 + 4);
            W.Write(numero);
            Byte(1);
            Byte(clase);
            U16(mensaje.Length); W.Write(Encoding.Unicode.GetBytes(mensaje));
            BVarchar(Servidor);
            BVarchar("");
            // The line number is always 1 and the state always 1, with a fixed server name and no
            // procedure name. SQL Server fills these from the failing statement.
            W.Write(1);
        }

        /// <summary>
        /// DONE (0xFD), DONEPROC (0xFE) o DONEINPROC (0xFF)
        /// </summary>
        public void Done(int token, int estado, int comando, long filas)
        {
            Byte(token);
            U16(estado);
            U16(comando);
            W.Write(filas);
        }

        public void ReturnStatus(int valor)
        {
            Byte(0x79);
            W.Write(valor);
        }

        /// <summary>
        /// Envia un conjunto de resultados: COLMETADATA con el tipo que dan los valores de SQLite
        /// (o el tipo declarado si todos son nulos) y un ROW por fila
        /// </summary>
        public void Resultado(string[] nombres, Type[] declarados, List<object[]> filas)
        {
            // Column types come from the first non-null value SQLite returns, so one column can
            // get different TDS types in different queries. SQL Server always sends the declared
            // type. Integers become int or bigint, dates datetime2(7), decimals decimal(38,
            // largest scale seen), and unknown types become nvarchar(max).
            int columnas = nombres.Length;
            Type[] tipos = new Type[columnas];
            int[] escalas = new int[columnas];
            Byte(0x81);
            U16(columnas);
            for (int i = 0; i < columnas; i++)
            {
                foreach (object[] f in filas)
                    if (!(f[i] is DBNull)) { tipos[i] = f[i].GetType(); break; }
                Type t = tipos[i] != null ? tipos[i] : declarados[i];
                W.Write(0);
                U16(1);
                switch (Type.GetTypeCode(t))
                {
                    case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                    case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64:
                        bool largo = filas.Exists(f => !(f[i] is DBNull) && (Convert.ToInt64(f[i]) > int.MaxValue || Convert.ToInt64(f[i]) < int.MinValue));
                        tipos[i] = largo ? typeof(long) : typeof(int);
                        Byte(0x26); Byte(largo ? 8 : 4);
                        break;
                    case TypeCode.Single: case TypeCode.Double:
                        tipos[i] = typeof(double);
                        Byte(0x6D); Byte(8);
                        break;
                    case TypeCode.Decimal:
                        tipos[i] = typeof(decimal);
                        foreach (object[] f in filas)
                            if (!(f[i] is DBNull)) escalas[i] = Math.Max(escalas[i], (decimal.GetBits(Convert.ToDecimal(f[i]))[3] >> 16) & 0xFF);
                        Byte(0x6A); Byte(17); Byte(38); Byte(escalas[i]);
                        break;
                    case TypeCode.Boolean:
                        tipos[i] = typeof(bool);
                        Byte(0x68); Byte(1);
                        break;
                    case TypeCode.DateTime:
                        tipos[i] = typeof(DateTime);
                        Byte(0x2A); Byte(7);
                        break;
                    default:
                        if (t == typeof(Guid)) { tipos[i] = t; Byte(0x24); Byte(16); }
                        else if (t == typeof(byte[])) { tipos[i] = t; Byte(0xA5); U16(0xFFFF); }
                        else { tipos[i] = typeof(string); Byte(0xE7); U16(0xFFFF); Bytes(Collation); }
                        break;
                }
                BVarchar(nombres[i]);
            }
            foreach (object[] f in filas)
            {
                Byte(0xD1);
                for (int i = 0; i < columnas; i++) Valor(tipos[i], f[i], escalas[i]);
            }
        }

        private void Valor(Type t, object v, int escala)
        {
            bool nulo = v is DBNull;
            if (t == typeof(string) || t == typeof(byte[]))
            {
                if (nulo) { W.Write(-1L); return; }
                byte[] b = t == typeof(string) ? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)) : (byte[])v;
                W.Write((long)b.Length);
                if (b.Length > 0) { W.Write(b.Length); Bytes(b); }
                W.Write(0);
                return;
            }
            if (nulo) { Byte(0); return; }
            if (t == typeof(int)) { Byte(4); W.Write(Convert.ToInt32(v)); }
            else if (t == typeof(long)) { Byte(8); W.Write(Convert.ToInt64(v)); }
            else if (t == typeof(double)) { Byte(8); W.Write(Convert.ToDouble(v)); }
            else if (t == typeof(bool)) { Byte(1); Byte(Convert.ToBoolean(v) ? 1 : 0); }
            else if (t == typeof(Guid)) { Byte(16); Bytes(((Guid)v).ToByteArray()); }
            else if (t == typeof(DateTime))
            {
                DateTime d = Convert.ToDateTime(v);
                Byte(8);
                Bytes(BitConverter.GetBytes(d.TimeOfDay.Ticks), 5);
                Bytes(BitConverter.GetBytes((d.Date - DateTime.MinValue).Days), 3);
            }
            else
            {
                // DECIMALN(38, escala de la columna): signo y mantisa de 16 bytes
                decimal d = Convert.ToDecimal(v);
                int[] partes = decimal.GetBits(decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, escala)));
                Byte(17);
                Byte(d < 0 ? 0 : 1);
                for (int i = 0; i < 3; i++) W.Write(partes[i]);
                W.Write(0);
            }
        }

        private void Bytes(byte[] b, int n) { W.Write(b, 0, n); }
    }
}
