// Stand-in for an open NiceLabel 5 template. The template file holds one variable a line, as
// "Name" or "Name=Value". Each Print appends a line to "<template>.impresiones.txt" beside it:
// printer, template, the variables as Name=Value separated by ';', and the quantity, split by tabs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace NiceLabel5WR
{
    public class NiceLabel
    {
        string _FileName;
        string _PrinterName;
        WRVars _Variables = new WRVars();

        public NiceLabel(string FileName)
        {
            _FileName = FileName;
            foreach (string Linea in File.ReadAllLines(FileName))
            {
                if (Linea.Trim() == "") continue;
                string[] Partes = Linea.Split(new char[] { '=' }, 2);
                WRVar Var = new WRVar(Partes[0].Trim());
                if (Partes.Length > 1) Var.SetValue(Partes[1]);
                _Variables.Lista.Add(Var);
            }
        }

        public string PrinterName { get { return _PrinterName; } set { _PrinterName = value; } }

        public WRVars Variables { get { return _Variables; } }

        /// <summary>
        /// Draws the variables' values on a white bitmap of the given size and saves it as BMP.
        /// </summary>
        public bool GetLabelPreview(string FileName, int Width, int Height)
        {
            try
            {
                using (Bitmap Imagen = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
                {
                    using (Graphics G = Graphics.FromImage(Imagen))
                    using (Font Letra = new Font(FontFamily.GenericSansSerif, 10))
                    {
                        G.Clear(Color.White);
                        float Y = 4;
                        foreach (WRVar Var in _Variables.Lista)
                        {
                            G.DrawString(Var.Name + ": " + Var.Value, Letra, Brushes.Black, 4, Y);
                            Y += Letra.Height + 2;
                        }
                    }
                    Imagen.Save(FileName, ImageFormat.Bmp);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the print as one line of the template's print log.
        /// </summary>
        public bool Print(string Quantity)
        {
            List<string> Valores = new List<string>();
            foreach (WRVar Var in _Variables.Lista) Valores.Add(Var.Name + "=" + Var.Value);
            string Linea = PrinterName + "\t" + _FileName + "\t" + string.Join(";", Valores.ToArray()) + "\t" + Quantity;
            File.AppendAllText(_FileName + ".impresiones.txt", Linea + Environment.NewLine);
            return true;
        }

        public void Free()
        {
        }
    }

    /// <summary>
    /// The variables of an open template.
    /// </summary>
    public class WRVars
    {
        internal List<WRVar> Lista = new List<WRVar>();

        /// <summary>
        /// Gives null when the template has no variable of that name.
        /// </summary>
        public WRVar FindByName(string Name)
        {
            return Lista.Find(delegate(WRVar V) { return V.Name == Name; });
        }
    }

    public class WRVar
    {
        internal string Name;
        internal string Value = "";

        internal WRVar(string Name)
        {
            this.Name = Name;
        }

        public void SetValue(string Value)
        {
            this.Value = Value;
        }
    }
}
