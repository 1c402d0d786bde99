using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;

namespace BelneTra.Salida
{
    /// <summary>
    /// Writes an HTML table that a spreadsheet program opens as a sheet, one table row per line.
    /// The first line written is preceded by a title row that spans all its cells.
    /// </summary>
    public class GeneradorExcelHtml
    {
        private string Titulo;
        private int Registros;
        private StreamWriter Escritura;
        private bool ConTitulo;

        public GeneradorExcelHtml(string titulo, int registros)
        {
            Titulo = titulo;
            Registros = registros;
        }

        /// <summary>
        /// Creates (or replaces) the file and opens the table.
        /// </summary>
        public void Inicia_Excel(string Archivo)
        {
            Escritura = new StreamWriter(Archivo, false, new UTF8Encoding(true));
            Escritura.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"><title>" + WebUtility.HtmlEncode(Titulo) + "</title></head><body>");
            Escritura.WriteLine("<table>");
            ConTitulo = false;
        }

        /// <summary>
        /// Writes one row in the given colours; a title row is bold and centred.
        /// </summary>
        public void EscribeLinea(List<string> Celdas, Color Fondo, Color Letra, bool EsTitulo)
        {
            if (!ConTitulo)
            {
                FormatoCelda Encabezado = new FormatoCelda(14, AlineacionHorizontal.Izquierda, "#000080", "", "#FFFFFF", 0, Celdas.Count, 0, true);
                Escritura.WriteLine("<tr><td " + Encabezado.GetFormat() + ">" + WebUtility.HtmlEncode(Titulo + " - Registros: " + Registros.ToString()) + "</td></tr>");
                ConTitulo = true;
            }
            FormatoCelda Formato = new FormatoCelda();
            Formato.AlineamientoH = EsTitulo ? AlineacionHorizontal.Centrar : AlineacionHorizontal.Izquierda;
            Formato.Negritas = EsTitulo;
            Formato.ColorFondo = ColorHtml(Fondo);
            Formato.ColorFuente = ColorHtml(Letra);
            StringBuilder Linea = new StringBuilder("<tr>");
            foreach (string Celda in Celdas)
                Linea.Append("<td " + Formato.GetFormat() + ">" + WebUtility.HtmlEncode(Celda) + "</td>");
            Escritura.WriteLine(Linea.Append("</tr>").ToString());
        }

        /// <summary>
        /// Closes the table and the file.
        /// </summary>
        public void Termina_Excel()
        {
            Escritura.WriteLine("</table></body></html>");
            Escritura.Close();
        }

        private static string ColorHtml(Color C)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}", C.R, C.G, C.B);
        }
    }
}
