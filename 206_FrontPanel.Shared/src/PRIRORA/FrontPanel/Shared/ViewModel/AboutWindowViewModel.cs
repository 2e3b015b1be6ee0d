namespace PRIRORA.FrontPanel.Shared.ViewModel
{
    /// <summary>
    /// The view model of the front panel's About window (the setup menu's system page, 151, holds one; its data group
    /// box, 150, gives it to the window).
    /// </summary>
    public class AboutWindowViewModel : PRIRORA.UIFramework.ViewModel
    {
    }
}
