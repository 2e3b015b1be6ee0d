namespace PRIRORA.Routing.ViewModels
{
    public enum RangeRoutingSelection
    {
        None,
        IsFirstInRange,
        IsMiddleInRange,
        IsLastInRange
    }
}
