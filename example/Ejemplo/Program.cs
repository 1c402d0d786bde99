/*
 * Builds a four-row product table in memory, binds it to a SmartGrid that fills a 640 by 400
 * window, and runs that window as the application's main form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BelneTra.Controles.Grid;

namespace Ejemplo
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Each column is typed (string, decimal, DateTime), so every row added below must give
            // its values in this column order and with these types.
            DataTable Tabla = new DataTable("Productos");
            Tabla.Columns.Add("Nombre", typeof(string));
            Tabla.Columns.Add("Precio", typeof(decimal));
            Tabla.Columns.Add("Alta", typeof(DateTime));
            Tabla.Rows.Add("Tornillo", 1.25m, new DateTime(2024, 1, 15));
            Tabla.Rows.Add("Tuerca", 0.80m, new DateTime(2024, 3, 2));
            Tabla.Rows.Add("Arandela", 0.15m, new DateTime(2024, 6, 30));
            Tabla.Rows.Add("Taladro", 899.00m, new DateTime(2025, 2, 10));

            Form Ventana = new Form();
            Ventana.Text = "Ejemplo de SmartGrid";
            Ventana.Size = new System.Drawing.Size(640, 400);
            SmartGrid Rejilla = new SmartGrid();
            Rejilla.Dock = DockStyle.Fill;
            Ventana.Controls.Add(Rejilla);
            // The grid is docked and placed on the form before the table is bound to it.
            Rejilla.DataSource = Tabla;

            // Application.Run blocks until the window closes.
            Application.Run(Ventana);
        }
    }
}
