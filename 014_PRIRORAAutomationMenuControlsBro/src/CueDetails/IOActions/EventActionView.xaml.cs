using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails.IOActions
{
    /// <summary>
    /// Interaction logic for EventActionView.xaml
    /// </summary>
    public partial class EventActionView : UserControl
    {
        public EventActionView()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Mouse and touch presses share this handler. Only a press on an element whose DataContext
		/// is a LinkableEventModule changes the link.
		/// </summary>
		private void EventItem_OnInputDown(object sender, InputEventArgs e)
		{
			if (e.OriginalSource is FrameworkElement source && source.DataContext is LinkableEventModule context && DataContext is EventActionViewModel viewModel)
			{
				viewModel.SetEventAndEventModuleUniqueId(context.EventUniqueId, context.EventModuleUniqueId);
			}
		}

		/// <summary>
		/// Both ids are set to -1 to drop the current link.
		/// </summary>
		public void Unlink()
		{
			if (DataContext is EventActionViewModel viewModel)
			{
				viewModel.SetEventAndEventModuleUniqueId(-1, -1);
			}
		}
	}
}
