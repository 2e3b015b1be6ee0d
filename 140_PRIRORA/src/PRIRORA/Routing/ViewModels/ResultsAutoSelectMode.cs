namespace PRIRORA.Routing.ViewModels
{
    public enum ResultsAutoSelectMode
    {
        None,
        Routed,
        PreserveLast,
    }
}
