namespace BelneTra.Controles.Grid.GridViewExtensions
{
    /// <summary>
    /// Where the strip of filter controls goes: above the grid, below it, or nowhere.
    /// </summary>
    public enum FilterPosition
    {
        Top,
        Bottom,
        Off
    }

    /// <summary>
    /// OnInput applies the filters as they are typed; OnDemand waits for RefreshFilters.
    /// </summary>
    public enum RefreshMode
    {
        OnInput,
        OnDemand
    }

    public enum LogicalOperators
    {
        And,
        Or
    }

    /// <summary>
    /// What is told when the view rejects the filter: nothing, a general notice, or the notice
    /// with the filter and the error.
    /// </summary>
    public enum FilterErrorModes
    {
        Off,
        General,
        Detailed
    }
}
