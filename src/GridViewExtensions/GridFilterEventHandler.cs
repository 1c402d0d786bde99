/*
 * Declares the delegate for handlers that receive a GridFilterEventArgs.
 */
namespace BelneTra.Controles.Grid.GridViewExtensions
{
    public delegate void GridFilterEventHandler(object sender, GridFilterEventArgs e);
}
