namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    /// <summary>
    /// A path live setup with actions taken while a mic is live (the monitor cut, dim and talkback inhibit options
    /// extend it).
    /// </summary>
    public interface IHasMicLiveActions
    {
    }
}
