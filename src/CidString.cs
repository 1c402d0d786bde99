using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Data;
using System.Text;


namespace BelneTra
{
    /// <summary>
    /// Clase para trabajar con strings, etc
    /// </summary>
    public class CidString
    {
        // Esto sirve para quitar los acentos de una cadena
        private const string consignos = "áàäéèëíìïóòöúùüÁÀÄÉÈËÍÌÏÓÒÖÚÙÜçÇ";
        /// <summary>
        /// Must stay the same length as consignos: each accented character is replaced by the one
        /// at the same index here.
        /// </summary>
        private const string sinsignos = "aaaeeeiiiooouuuAAAEEEIIIOOOUUUcC";

        /// <summary>
        /// Rellena la cadena con espacios para alcanzar la longitud selecionada
        /// Si la longitud es menos entonces le lonitud es la lonitud del string
        /// </summary>
        /// <param name="Original">Cadena Original</param>
        /// <param name="Longitud">Longitud de la cadena final</param>
        /// <returns>Cadena rellena de espacios</returns>
        public static string FillString(string Original, int Longitud)
        {
            return FillString(Original, " ", Longitud);
        }

        /// <summary>
        /// Rellena la cadena con relleno para alcanzar la longitud selecionada
        /// Si la longitud es menos entonces le lonitud es la lonitud del string
        /// </summary>
        /// <param name="Original">Cadena Original, string.Empty si es nulo</param>
        /// <param name="Relleno">Cadena para rellenar, " " si es nulo o vacío</param>
        /// <param name="Longitud">Longitud de la cadena final</param>
        /// <returns></returns>
        public static string FillString(string Original, string Relleno, int Longitud)
        {
            // A negative length is treated as its absolute value; int.MinValue makes Math.Abs
            // throw OverflowException.
            Longitud = Math.Abs(Longitud);
            if (Original == null)
                Original = "";
            if (Relleno == null || Relleno == "")
                Relleno = " ";
            while (Original.Length < Longitud)
                Original += Relleno;

            // Also cuts Original when it is longer than Longitud: ("abcdef", 3) gives "abc". With
            // Relleno "xy", ("ab", 5) builds "abxyxy" and returns "abxyx".
            return Original.Substring(0, Longitud);
        }

        /// <summary>
        /// Genera una cadena con numeros raros (y caracteres raros)
        /// </summary>
        /// <param name="Longitud">Longitud deseada</param>
        /// <returns></returns>
        public static string GenerateCrap(int Longitud)
        {
            string Resultado = "";
            Longitud = Math.Abs(Longitud);
            using (System.Security.Cryptography.RNGCryptoServiceProvider rnd = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] bytes = new byte[4];
                for (int i = 0; i < Longitud; i++)
                {
                    rnd.GetBytes(bytes);
                    // Maps each random 32-bit value onto codes 33 to 124, so every character is
                    // printable and never a space.
                    Resultado += ((char)(33 + BitConverter.ToUInt32(bytes, 0) % 92)).ToString();
                }
            }
            // Each single quote is turned into '|' so the result can sit inside a quoted SQL
            // literal.
            return Resultado.Replace("'", "|");
        }

        /// <summary>
        /// Genera una cadena con numeros raros (y caracteres raros), con un Random especifico
        /// </summary>
        /// <param name="Longitud">Longitud deseada</param>
        /// <param name="RandomKey">Random a utilizar</param>
        public static string GenerateCrap(int Longitud, int RandomKey)
        {
            string Resultado = "";
            // The same RandomKey always yields the same string, since the Random is seeded from
            // it.
            Random rnd = new Random(RandomKey);
            Longitud = Math.Abs(Longitud);
            for (int i = 0; i < Longitud; i++)
                Resultado += ((char)rnd.Next(33, 125)).ToString();
            return Resultado.Replace("'", "|");
        }

        /// <summary>
        /// Quita los acentos de una cadena
        /// </summary>
        /// <param name="texto">Cadena con Acentos</param>
        /// <returns>Cadena sin Acentos</returns>
        public static string QuitarAcentos(string texto)
        {
            for (int i = 0; i < consignos.Length; i++)
            {
                // A null texto throws here.
                if (texto.Contains(consignos[i].ToString()))
                {
                    texto = texto.Replace(consignos[i].ToString(), sinsignos[i].ToString());
                }
            }
            return texto;
        }

        /// <summary>
        /// Genera cadena para utilizar en Sentencias SQL una lista de palabras
        /// </summary>
        /// <param name="CList">Lista de elementos</param>
        /// <returns>para (MA, CA, GL) ( 'MA', 'CA', 'GL' )</returns>
        public static string SQL_List(List<string> CList)
        {
            string Resultado = "( ";
            if (CList == null || CList.Count == 0)
            {
                // An empty or null list gives "( )".
                return "( )";
            }
            else
            {
                foreach (string S in CList)
                    Resultado += "'" + (S == null ? "" : S.Replace("'", "''")) + "', ";
                // Drops the trailing ", " left by the loop: ["MA", "O'X"] gives "( 'MA', 'O''X'
                // )".
                Resultado = Resultado.Substring(0, Resultado.Length - 2) + " )";
                return Resultado;
            }
        }

        /// <summary>
        /// Convierte una sentencia SQL en el código C# que la asigna a una variable nueva.
        /// </summary>
        public static string SQLSent_To_CSharpStr(string sentencia ,bool OnlyVariables)
        {
            StringBuilder Resultado = new System.Text.StringBuilder();

            string[] arr;
            List<string> Variables = new List<string>();
            string InSentSQL;

            arr = sentencia.Split('\n');
            // The last line that is emitted, the empty ones at the end left out.
            int Ultima = arr.Length - 1;
            while (Ultima > 0 && arr[Ultima].Trim('\r').Length == 0)
                Ultima--;
            Resultado.AppendLine("string Sent_SQL;");
            Resultado.Append("Sent_SQL = ");
            for (int i = 0; i < arr.Length; i++)
            {
                // Strips the '\r' left by splitting CRLF text on '\n'; lines left empty are not
                // emitted.
                arr[i] = arr[i].Trim('\r');
                if (arr[i].Length > 0)
                {
                    // Only the last line emitted closes the expression with ';'; the others chain
                    // with '+'.
                    if(i==Ultima)
                        Resultado.AppendLine("\"" + arr[i] + " \\n\";");
                    else
                        Resultado.AppendLine("\"" + arr[i] + " \\n\" + ");
                    for (int j = 0; j < arr[i].Length; j++)
                    {  
                       
                        if (arr[i][j] == '\'')
                        {
                            for (int k = j + 1; k < arr[i].Length; k++)
                            {
                                if (arr[i][k] == '\'')
                                {
                                    // Two adjacent quotes ('') end the scan of this opening quote
                                    // without collecting anything.
                                    if (j + 1 == k)
                                    {
                                        break;
                                    }
                                    // The text between the quotes, without them, e.g. "@Id" from
                                    // 'WHERE x = '@Id''.
                                    InSentSQL = arr[i].Substring(j + 1, k - (j + 1));
                                    if(OnlyVariables)
                                    {
                                        if (InSentSQL.StartsWith("@"))
                                            if (!Variables.Contains(InSentSQL))
                                                Variables.Add(InSentSQL);
                                    }
                                    else
                                    {
                                        // Duplicates are skipped, so each value gets only one
                                        // Replace line.
                                        if (!Variables.Contains(InSentSQL))
                                            Variables.Add(InSentSQL);
                                    }
                                    // This sets j to the closing quote; the loop's j++ then
                                    // resumes after it, so a closing quote never opens a new pair.
                                    j += (k - j) ;
                                    break;
                                }
                            }
                        }
                    }
                }
                
            }
            Resultado.AppendLine();
            Resultado.AppendLine();
            foreach (string s in Variables)
                Resultado.AppendLine( "Sent_SQL = Sent_SQL.Replace(\"" + s + "\", \"\");");
            return Resultado.ToString();
        }

        public static string SQLSent_To_CSharpStr(string sentencia)
        {
            return SQLSent_To_CSharpStr(sentencia, true);
        }
        #region PRIMITIVOS

        /// <summary>
        /// metodo usado para remplazar MID() de VB6
        /// </summary>
        /// <param name="Texto">Texto a manipular</param>
        /// <param name="PosicionInicial">Posicion donde tomará el string desde</param>
        /// <param name="Longitud">Longitud del nuevo string</param>
        /// <returns></returns>
        public static string Subcadena(string Texto, int PosicionInicial, int Longitud)
        {
            string Resultado = "";
            if (Texto == null || Texto.Length == 0)//si el texto es nulo o esta vacio, devolvemos el resultado nulo
                return Resultado;
            // PosicionInicial is zero-based and passed straight to Substring; a negative value
            // throws.
            if (PosicionInicial >= Texto.Length)//si la posicion inicial no llega al final, devolvemos el nulo
                return Resultado;

            // Longitud is clipped at the end of the text: ("ABCDE", 3, 10) gives "DE".
            if (Texto.Length < PosicionInicial + Longitud)//armamos lo que se necesita hacer
                Resultado = Texto.Substring(PosicionInicial);
            else
                Resultado = Texto.Substring(PosicionInicial, Longitud);

            return Resultado;
        }
        // Devuelve un substring según un rango (posiciones inicial y final)
        public static string SubRango(string Texto, int PosicionInicial, int PosicionFinal)
        {
            string Resultado = "";
            if (Texto == null || Texto.Length == 0)//si el texto es nulo o esta vacio, devolvemos el resultado nulo
                return Resultado;
            if (PosicionInicial >= Texto.Length)//si la posicion inicial no llega al final, devolvemos el nulo
                return Resultado;


            // A final position at or past the end takes the rest of the text.
            if (Texto.Length <= PosicionFinal)//armamos lo que se necesita hacer
                Resultado = Texto.Substring(PosicionInicial);
            else
                Resultado = Texto.Substring(PosicionInicial, PosicionFinal - PosicionInicial + 1);

            return Resultado;
        }

        /// <summary>
        /// Convierte una fecha a estandar ANSI YYYYMMDD hh:mm:ss
        /// </summary>
        /// <param name="Fecha">Fecha a convertir</param>
        /// <returns>String en formato ANSI</returns>
        public static string FechaToANSI(DateTime Fecha)
        {
            return Fecha.ToString("yyyyMMdd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        private string IndexCN_To_ExcelCN(int columna)
        {
            string value = string.Empty;
            int primeraLetra = 0;

            // 701 gives "ZY"; larger numbers return an empty string.
            if (columna > 701)
            {
                return string.Empty;
            }

            if (columna <= 26)
            {
                // 0 maps to "Z", the same as 26, so multiples of 26 can recurse on columna % 26.
                if (columna == 0)
                {
                    value = Convert.ToChar(90).ToString();
                }
                else
                {
                    value = Convert.ToChar(64 + columna).ToString();
                }
            }
            else
            {
                // 27 gives primeraLetra 0, so "AA"; 52 gives primeraLetra 1 and remainder 0, so
                // "A" + "Z" = "AZ".
                primeraLetra = (columna / 26) - 1;
                if ((columna % 26) == 0)
                {
                    value = IndexCN_To_ExcelCN(primeraLetra) + IndexCN_To_ExcelCN(columna % 26);
                }
                else
                {
                    value = Convert.ToChar(65 + primeraLetra) + IndexCN_To_ExcelCN(columna % 26);
                }
            }
            return value;
        }
    }
}
