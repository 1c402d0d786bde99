/*
 * Enumerates five grid menu placements, including Contextual and Ninguno for none.
 */
namespace BelneTra.Controles.Grid
{
    public enum Menues
    {
        HerramientasArriba,
        HerramientasIzquierda,
        HerramientasDerecha,
        Contextual,
        Ninguno
    }
}
