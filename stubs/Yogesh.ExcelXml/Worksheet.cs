// Stand-in for the Yogesh.ExcelXml library (not served by the package registries): sheets, rows,
// cells and merged ranges, with only the members BelneTra's Exporter uses.
using System.Collections.Generic;

namespace Yogesh.ExcelXml
{
    public class Worksheet
    {
        internal List<Row> Renglones = new List<Row>();

        public string Name { get; set; }

        /// <summary>
        /// Number of rows kept in view at the top while scrolling; 0 freezes nothing.
        /// </summary>
        public int FreezeTopRows { get; set; }

        internal Worksheet(string nombre)
        {
            Name = nombre;
        }

        public Row AddRow()
        {
            Row Renglon = new Row(this, Renglones.Count);
            Renglones.Add(Renglon);
            return Renglon;
        }
    }

    public class Row
    {
        internal List<Cell> Celdas = new List<Cell>();
        internal Worksheet Hoja;
        internal int Indice;

        /// <summary>
        /// Height in points; 0 leaves the spreadsheet's own height.
        /// </summary>
        public double Height { get; set; }

        internal Row(Worksheet hoja, int indice)
        {
            Hoja = hoja;
            Indice = indice;
        }

        /// <summary>
        /// Gives the cell of that column, adding the empty cells up to it.
        /// </summary>
        public Cell this[int columna]
        {
            get
            {
                while (Celdas.Count <= columna) AddCell();
                return Celdas[columna];
            }
        }

        public Cell AddCell()
        {
            Cell Celda = new Cell(this, Celdas.Count);
            Celdas.Add(Celda);
            return Celda;
        }
    }

    public class Cell
    {
        internal Row Renglon;
        internal int Columna;
        internal int UnirDerecha;
        internal int UnirAbajo;
        internal bool Cubierta;

        /// <summary>
        /// Numbers, dates and booleans keep their type in the file; anything else is text.
        /// </summary>
        public object Value { get; set; }
        public XmlStyle Style { get; set; }

        internal Cell(Row renglon, int columna)
        {
            Renglon = renglon;
            Columna = columna;
        }
    }

    public class Range
    {
        Cell Inicio;
        Cell Fin;

        public Range(Cell inicio, Cell fin)
        {
            Inicio = inicio;
            Fin = fin;
        }

        /// <summary>
        /// Joins the cells between both corners into the first one; the others are not written.
        /// </summary>
        public void Merge()
        {
            Worksheet Hoja = Inicio.Renglon.Hoja;
            Inicio.UnirDerecha = Fin.Columna - Inicio.Columna;
            Inicio.UnirAbajo = Fin.Renglon.Indice - Inicio.Renglon.Indice;
            for (int r = Inicio.Renglon.Indice; r <= Fin.Renglon.Indice; r++)
                for (int c = Inicio.Columna; c <= Fin.Columna; c++)
                    if (r != Inicio.Renglon.Indice || c != Inicio.Columna)
                        Hoja.Renglones[r][c].Cubierta = true;
        }
    }
}
