/*
 * Horizontal alignment choices that FormatoCelda.GetFormat turns into align attribute text.
 */
namespace BelneTra.Salida
{
    public enum AlineacionHorizontal
    {
        Centrar,
        Izquierda,
        Derecha
    }
}
