// Stand-in for the Yogesh.ExcelXml library (not served by the package registries): sheets, rows,
// cells and merged ranges, with only the members BelneTra's Exporter uses.
using System.Collections.Generic;

namespace Yogesh.ExcelXml
{
    public class Worksheet
    {
        internal List<Row> Renglones = new List<Row>();
        string _name;
        int _freezeTopRows;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Number of rows kept in view at the top while scrolling; 0 freezes nothing.
        /// </summary>
        public int FreezeTopRows
        {
            get { return _freezeTopRows; }
            set { _freezeTopRows = value; }
        }

        internal Worksheet(string nombre)
        {
            _name = nombre;
        }

        public Row AddRow()
        {
            Row Renglon = new Row();
            Renglones.Add(Renglon);
            return Renglon;
        }
    }

    public class Row
    {
        internal List<Cell> Celdas = new List<Cell>();
        double _height;

        /// <summary>
        /// Height in points; 0 leaves the spreadsheet's own height.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set { _height = value; }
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
        internal bool Cubierta;
        object _value;
        XmlStyle _style;

        /// <summary>
        /// Numbers and dates keep their type in the file; anything else is text.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public XmlStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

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
        /// Joins the cells of a row from the first to the last into the first one; the others are
        /// not written.
        /// </summary>
        public void Merge()
        {
            Inicio.UnirDerecha = Fin.Columna - Inicio.Columna;
            for (int c = Inicio.Columna + 1; c <= Fin.Columna; c++)
                Inicio.Renglon[c].Cubierta = true;
        }
    }
}
