/*
 * Vertical alignment choices that FormatoCelda.GetFormat turns into valign attribute text.
 */
namespace BelneTra.Salida
{
    public enum AlineacionVertical
    {
        Arriba,
        EnMedio,
        Abajo
    }
}
