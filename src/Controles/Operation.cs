/*
 * Enumerates the three record operations: Insert, Update and Delete, for controls.
 */
namespace BelneTra.Controles
{
    public enum Operation
    {
        Insert,
        Update,
        Delete
    }
}
