using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// MixMinusBusDisplayViewModel models a typical Bus display, adding an additional
    /// control to indicate whether RoutesSubtractively.
    /// </summary>
    public class MixMinusBusDisplayViewModel : BusDisplayViewModel
    {
        /// <summary>
        /// The index is passed to the base bus unchanged. For this panel it runs from 1 to 8.
        /// </summary>
        public MixMinusBusDisplayViewModel(int index)
            : base(index)
        {
            // Unlike the other controls, RoutesSubtractively is not added with AddChildren. It is
            // built explicitly in LoadInScope.
            RoutesSubtractively = new LedAssignerControlViewModel();
        }

        public LedAssignerControlViewModel RoutesSubtractively { get; private set; }

        public override void LoadInScope(AssignerScope assignerScope)
        {
            // The base controls are built first and the extra LED is built afterwards.
            base.LoadInScope(assignerScope);
            
            // This is built in the same scope the base received, so it gets the same prefix as the
            // bus's own controls.
            assignerScope.BuildAssignerControl(RoutesSubtractively, "RoutesSubtractively");
        }
    }
}
