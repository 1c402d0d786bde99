/*
 * Enumerates eight text comparison choices, each positive form paired with its negation.
 */
namespace BelneTra.Controles.Grid
{
    public enum ComparadoresTexto
    {
        EmpiezaCon,
        NoEmpiezaCon,
        TerminaCon,
        NoTerminaCon,
        Igual,
        Diferente,
        Contiene,
        NoContiene
    }
}
