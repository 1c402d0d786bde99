/*
 * Describes how one table cell should look and renders that as HTML-style attribute text. A caller
 * sets the public fields, through a constructor or directly, then calls GetFormat, which reads
 * them in a fixed order and appends alignment, background and border colors, an inline style,
 * width and span attributes.
 */
namespace BelneTra.Salida
{
    public class FormatoCelda
    {
        /// <summary>
        /// Font size in pixels; it is always written into the style attribute and defaults to 12.
        /// </summary>
        public int Pixeles;
        public AlineacionHorizontal AlineamientoH;
        public AlineacionVertical AlineamientoV;
        public string ColorFondo;
        public string ColorBorde;
        public string ColorFuente;
        public int Width;
        /// <summary>
        /// Column and row spans; only values above zero produce colspan or rowspan attributes.
        /// </summary>
        public int CombinacionColumnas;
        public int CombinacionFilas;
        public bool Negritas;

        public FormatoCelda() 
        {
            Pixeles = 12;
            AlineamientoH = AlineacionHorizontal.Centrar;
            AlineamientoV = AlineacionVertical.EnMedio;
            ColorFondo = "";
            ColorBorde = "";
            ColorFuente = "";
            Width = 0;
            CombinacionColumnas = 0;
            CombinacionFilas = 0;
            Negritas = false;
        }

        /// <summary>
        /// AlineamientoV is not a parameter here and is always set to EnMedio, so another vertical
        /// alignment must be assigned to the field afterwards.
        /// </summary>
        public FormatoCelda(int FontSizePx, AlineacionHorizontal _AlineamientoH, string _ColorFondo,
                            string _ColorBorde, string _ColorFuente, int _Width, int _CombinacionColumnas,
                            int _CombinacionFilas, bool _Negritas)
        {
            Pixeles = FontSizePx;
            AlineamientoH = _AlineamientoH;
            AlineamientoV = AlineacionVertical.EnMedio;
            ColorFondo = _ColorFondo;
            ColorBorde = _ColorBorde;
            ColorFuente = _ColorFuente;
            Width = _Width;
            CombinacionColumnas = _CombinacionColumnas;
            CombinacionFilas = _CombinacionFilas;
            Negritas = _Negritas;
        }

        public string GetFormat()
        {
            string Result = "";

            // This first attribute uses assignment rather than appending; a value outside the
            // three cases leaves Result empty.
            switch (AlineamientoH)
            {
                case AlineacionHorizontal.Centrar:
                    Result = "align = center ";
                    break;
                case AlineacionHorizontal.Derecha:
                    Result = "align = right ";
                    break;
                case AlineacionHorizontal.Izquierda:
                    Result = "align = left ";
                    break;
            }

            switch (AlineamientoV)
            {
                case AlineacionVertical.Abajo:
                    Result += "valign = bottom ";
                    break;
                case AlineacionVertical.Arriba:
                    Result += "valign = top ";
                    break;
                case AlineacionVertical.EnMedio:
                    Result += "valign = middle ";
                    break;
            }

            // An empty color string counts as unset and emits no attribute.
            if (ColorFondo != "")
            {
                Result += "bgcolor=\"" + ColorFondo + "\" ";
            }

            if (ColorBorde != "")
                Result += "bordercolor=\"" + ColorBorde + "\" ";

            // The style attribute's opening quote is written here and closed only by the color
            // branch below, so both must stay together to keep the quote balanced.
            if (Negritas)
            {
                Result += "style=\"font-weight:bold;";
                Result += "font-size: " + Pixeles.ToString() + "px;";
            }
            else
            {
                Result += "style=\"font-size: " + Pixeles.ToString() + "px;";
            }

            // An empty ColorFuente falls back to black, so the style always ends with a color.
            if (ColorFuente != "")
                Result += "color: " + ColorFuente + ";\" ";
            else
                Result += "color: black\" ";

            if (Width > 0)
                Result += "width = \"" + Width.ToString() + "\" ";

            if (CombinacionColumnas > 0)
                Result += "colspan = \"" + CombinacionColumnas.ToString() + "\" ";

            if (CombinacionFilas > 0)
                Result += "rowspan = \"" + CombinacionFilas.ToString() + "\" ";

            // With the default constructor this returns align = center valign = middle
            // style="font-size: 12px;color: black" followed by a trailing space.
            return Result;
        }
    }
}
