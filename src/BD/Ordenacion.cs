/*
 * Enumerates the two sort directions, Ascending and Descending, for ordering results.
 */
namespace BelneTra.BD
{
    public enum Ordenacion
    {
        Ascending,
        Descending
    }
}
