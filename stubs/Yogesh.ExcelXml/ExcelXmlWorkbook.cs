// Stand-in for the Yogesh.ExcelXml library (not served by the package registries): a workbook
// kept in memory and written as an Excel 2003 XML spreadsheet (SpreadsheetML).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Yogesh.ExcelXml
{
    public class DocumentProperties
    {
        string _author = "";

        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }
    }

    public class ExcelXmlWorkbook
    {
        const string SS = "urn:schemas-microsoft-com:office:spreadsheet";
        const string O = "urn:schemas-microsoft-com:office:office";
        const string X = "urn:schemas-microsoft-com:office:excel";

        Worksheet Hoja = new Worksheet("Sheet1");
        DocumentProperties _properties = new DocumentProperties();

        public DocumentProperties Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Gives the workbook's sheet; the Exporter writes one, at index 0.
        /// </summary>
        public Worksheet this[int indice]
        {
            get { return Hoja; }
        }

        /// <summary>
        /// Writes the whole workbook to the file. Each distinct style is written once; date cells
        /// get a copy of their style with a date format, so they show as dates.
        /// </summary>
        public void Export(string archivo)
        {
            List<XmlStyle> Estilos = new List<XmlStyle>();
            List<XmlStyle> EstilosFecha = new List<XmlStyle>();
            foreach (Row R in Hoja.Renglones)
                foreach (Cell C in R.Celdas)
                {
                    if (C.Value is DateTime)
                    {
                        if (!EstilosFecha.Contains(C.Style)) EstilosFecha.Add(C.Style);
                    }
                    else if (C.Style != null && !Estilos.Contains(C.Style))
                        Estilos.Add(C.Style);
                }

            XmlWriterSettings Opciones = new XmlWriterSettings();
            Opciones.Indent = true;
            using (XmlWriter W = XmlWriter.Create(archivo, Opciones))
            {
                W.WriteStartDocument();
                W.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                W.WriteStartElement("", "Workbook", SS);
                W.WriteAttributeString("xmlns", "o", null, O);
                W.WriteAttributeString("xmlns", "x", null, X);
                W.WriteAttributeString("xmlns", "ss", null, SS);

                W.WriteStartElement("DocumentProperties", O);
                W.WriteElementString("Author", O, Properties.Author);
                W.WriteEndElement();

                W.WriteStartElement("", "Styles", SS);
                for (int i = 0; i < Estilos.Count; i++) EscribeEstilo(W, "s" + i, Estilos[i], false);
                for (int i = 0; i < EstilosFecha.Count; i++) EscribeEstilo(W, "d" + i, EstilosFecha[i], true);
                W.WriteEndElement();

                W.WriteStartElement("", "Worksheet", SS);
                W.WriteAttributeString("ss", "Name", SS, Hoja.Name);
                W.WriteStartElement("", "Table", SS);
                foreach (Row R in Hoja.Renglones)
                {
                    W.WriteStartElement("", "Row", SS);
                    if (R.Height > 0)
                    {
                        W.WriteAttributeString("ss", "Height", SS, R.Height.ToString(CultureInfo.InvariantCulture));
                        W.WriteAttributeString("ss", "CustomHeight", SS, "1");
                    }
                    // Cells covered by a merge are not written, so the next one names its column.
                    int Siguiente = 0;
                    foreach (Cell C in R.Celdas)
                    {
                        if (C.Cubierta) continue;
                        W.WriteStartElement("", "Cell", SS);
                        if (C.Columna != Siguiente) W.WriteAttributeString("ss", "Index", SS, (C.Columna + 1).ToString());
                        Siguiente = C.Columna + C.UnirDerecha + 1;
                        if (C.UnirDerecha > 0) W.WriteAttributeString("ss", "MergeAcross", SS, C.UnirDerecha.ToString());
                        if (C.Value is DateTime)
                            W.WriteAttributeString("ss", "StyleID", SS, "d" + EstilosFecha.IndexOf(C.Style));
                        else if (C.Style != null)
                            W.WriteAttributeString("ss", "StyleID", SS, "s" + Estilos.IndexOf(C.Style));
                        EscribeDato(W, C.Value);
                        W.WriteEndElement();
                    }
                    W.WriteEndElement();
                }
                W.WriteEndElement();

                if (Hoja.FreezeTopRows > 0)
                {
                    string Filas = Hoja.FreezeTopRows.ToString();
                    W.WriteStartElement("WorksheetOptions", X);
                    W.WriteElementString("FreezePanes", X, "");
                    W.WriteElementString("FrozenNoSplit", X, "");
                    W.WriteElementString("SplitHorizontal", X, Filas);
                    W.WriteElementString("TopRowBottomPane", X, Filas);
                    W.WriteElementString("ActivePane", X, "2");
                    W.WriteEndElement();
                }
                W.WriteEndElement();
                W.WriteEndElement();
                W.WriteEndDocument();
            }
        }

        static void EscribeEstilo(XmlWriter W, string id, XmlStyle S, bool fecha)
        {
            W.WriteStartElement("", "Style", SS);
            W.WriteAttributeString("ss", "ID", SS, id);
            if (S != null)
            {
                AlignmentOptions A = S.Alignment;
                if (A.Horizontal != null || A.Vertical != null || A.WrapText)
                {
                    W.WriteStartElement("", "Alignment", SS);
                    if (A.Horizontal != null) W.WriteAttributeString("ss", "Horizontal", SS, A.Horizontal.ToString());
                    if (A.Vertical != null) W.WriteAttributeString("ss", "Vertical", SS, A.Vertical.ToString());
                    if (A.WrapText) W.WriteAttributeString("ss", "WrapText", SS, "1");
                    W.WriteEndElement();
                }
                if (S.Border.Sides != BorderSides.None)
                {
                    W.WriteStartElement("", "Borders", SS);
                    foreach (BorderSides Lado in new BorderSides[] { BorderSides.Left, BorderSides.Top, BorderSides.Right, BorderSides.Bottom })
                        if ((S.Border.Sides & Lado) != 0)
                        {
                            W.WriteStartElement("", "Border", SS);
                            W.WriteAttributeString("ss", "Position", SS, Lado.ToString());
                            W.WriteAttributeString("ss", "LineStyle", SS, "Continuous");
                            W.WriteAttributeString("ss", "Weight", SS, "1");
                            W.WriteEndElement();
                        }
                    W.WriteEndElement();
                }
                if (S.Font.Bold || !S.Font.Color.IsEmpty)
                {
                    W.WriteStartElement("", "Font", SS);
                    if (S.Font.Bold) W.WriteAttributeString("ss", "Bold", SS, "1");
                    if (!S.Font.Color.IsEmpty) W.WriteAttributeString("ss", "Color", SS, ColorHex(S.Font.Color));
                    W.WriteEndElement();
                }
                if (!S.Interior.Color.IsEmpty)
                {
                    W.WriteStartElement("", "Interior", SS);
                    W.WriteAttributeString("ss", "Color", SS, ColorHex(S.Interior.Color));
                    W.WriteAttributeString("ss", "Pattern", SS, "Solid");
                    W.WriteEndElement();
                }
            }
            if (fecha)
            {
                W.WriteStartElement("", "NumberFormat", SS);
                W.WriteAttributeString("ss", "Format", SS, "General Date");
                W.WriteEndElement();
            }
            W.WriteEndElement();
        }

        /// <summary>
        /// Types the cell from its value: numbers and dates keep their type, the rest is text. Null
        /// or empty text writes no data.
        /// </summary>
        static void EscribeDato(XmlWriter W, object valor)
        {
            if (valor == null || valor as string == "") return;
            string Tipo;
            string Texto;
            TypeCode Codigo = Type.GetTypeCode(valor.GetType());
            if (Codigo == TypeCode.DateTime)
            {
                Tipo = "DateTime";
                Texto = ((DateTime)valor).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            else if (Codigo >= TypeCode.SByte && Codigo <= TypeCode.Decimal)
            {
                Tipo = "Number";
                Texto = Convert.ToString(valor, CultureInfo.InvariantCulture);
            }
            else
            {
                Tipo = "String";
                Texto = valor.ToString();
            }
            W.WriteStartElement("", "Data", SS);
            W.WriteAttributeString("ss", "Type", SS, Tipo);
            W.WriteString(Texto);
            W.WriteEndElement();
        }

        static string ColorHex(Color C)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}", C.R, C.G, C.B);
        }
    }
}
