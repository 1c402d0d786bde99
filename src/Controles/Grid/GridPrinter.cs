using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Draws a DataGridView on a print document page by page: the column headers on every page,
    /// then the visible columns' cells, each row in its colour entry.
    /// </summary>
    public class GridPrinter
    {
        private DataGridView Data;
        private PrintDocument Documento;
        private List<CondicionMarcado> Colores;
        private int RenglonActual;

        public GridPrinter()
        {
        }

        /// <summary>
        /// Starts a new document at the first row and forgets the colours of an earlier one. Each
        /// time the document prints again (the preview, then the printer) it starts at the first row.
        /// </summary>
        public void InitializeForPrint(DataGridView data, PrintDocument documento)
        {
            if (Documento != null) Documento.BeginPrint -= Documento_BeginPrint;
            Data = data;
            Documento = documento;
            Documento.BeginPrint += Documento_BeginPrint;
            Colores = null;
            RenglonActual = 0;
        }

        /// <summary>
        /// One entry per grid row, in row order. Without it rows print black on white.
        /// </summary>
        public void SetFormatColors(List<CondicionMarcado> colores)
        {
            Colores = colores;
        }

        private void Documento_BeginPrint(object sender, PrintEventArgs e)
        {
            RenglonActual = 0;
        }

        /// <summary>
        /// Draws the next page inside the document's margins. The columns keep their share of the
        /// grid's width, fitted to the page. Returns true while rows remain for another page.
        /// </summary>
        public bool DrawDataGridView(Graphics g)
        {
            Rectangle Area = Documento.DefaultPageSettings.Bounds;
            // Mono gives the bounds already inside the margins; .NET gives the whole page.
            if (Type.GetType("Mono.Runtime") == null)
            {
                Margins M = Documento.DefaultPageSettings.Margins;
                Area = new Rectangle(Area.X + M.Left, Area.Y + M.Top, Area.Width - M.Left - M.Right, Area.Height - M.Top - M.Bottom);
            }

            List<DataGridViewColumn> Columnas = new List<DataGridViewColumn>();
            float Ancho = 0;
            foreach (DataGridViewColumn C in Data.Columns)
                if (C.Visible)
                {
                    Columnas.Add(C);
                    Ancho += C.Width;
                }
            float Escala = Ancho > 0 ? Area.Width / Ancho : 1;

            Font Letra = Data.DefaultCellStyle.Font != null ? Data.DefaultCellStyle.Font : Data.Font;
            Font LetraTitulos = Data.ColumnHeadersDefaultCellStyle.Font != null ? Data.ColumnHeadersDefaultCellStyle.Font : Letra;
            float Alto = Letra.GetHeight(g) + 6;
            StringFormat Formato = new StringFormat(StringFormatFlags.NoWrap);
            Formato.LineAlignment = StringAlignment.Center;
            Formato.Trimming = StringTrimming.EllipsisCharacter;

            float x = Area.Left;
            float y = Area.Top;
            float AltoTitulos = LetraTitulos.GetHeight(g) + 8;
            foreach (DataGridViewColumn C in Columnas)
            {
                RectangleF Celda = new RectangleF(x, y, C.Width * Escala, AltoTitulos);
                g.FillRectangle(Brushes.LightGray, Celda);
                g.DrawRectangle(Pens.Black, Celda.X, Celda.Y, Celda.Width, Celda.Height);
                g.DrawString(C.HeaderText, LetraTitulos, Brushes.Black, Celda, Formato);
                x += Celda.Width;
            }
            y += AltoTitulos;

            // At least one row goes on each page, so a page too short for a row still ends.
            bool Primero = true;
            while (RenglonActual < Data.Rows.Count && (Primero || y + Alto <= Area.Bottom))
            {
                DataGridViewRow R = Data.Rows[RenglonActual];
                using (SolidBrush Fondo = new SolidBrush(Colores != null ? Colores[RenglonActual].Fondo : Color.White))
                using (SolidBrush Texto = new SolidBrush(Colores != null ? Colores[RenglonActual].Letra : Color.Black))
                {
                    x = Area.Left;
                    foreach (DataGridViewColumn C in Columnas)
                    {
                        RectangleF Celda = new RectangleF(x, y, C.Width * Escala, Alto);
                        g.FillRectangle(Fondo, Celda);
                        g.DrawRectangle(Pens.Gray, Celda.X, Celda.Y, Celda.Width, Celda.Height);
                        g.DrawString(Convert.ToString(R.Cells[C.Index].FormattedValue), Letra, Texto, Celda, Formato);
                        x += Celda.Width;
                    }
                }
                y += Alto;
                RenglonActual++;
                Primero = false;
            }
            Formato.Dispose();
            return RenglonActual < Data.Rows.Count;
        }
    }
}
