/*
 * Enumerates seven numeric comparison choices for grid conditions, from Mayor to Entre.
 */
namespace BelneTra.Controles.Grid
{
    public enum ComparadoresNumericos
    {
        Mayor,
        MayorIgual,
        Igual,
        MenorIgual,
        Menor,
        Diferente,
        Entre
    }
}
