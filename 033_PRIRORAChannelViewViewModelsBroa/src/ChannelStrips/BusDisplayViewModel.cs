/*
 * Base view model for one bus display. It holds the name, path index, availability, selection and
 * routing controls, and binds them by name into an assigner scope tagged with its index.
 * SelectAndToggleIsRoutedCommand lets the view select the bus and, while the sidebar padlock LED
 * is on, also press routing. Subclasses add controls by overriding LoadInScope and calling the
 * base first.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class BusDisplayViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		/// <summary>
		/// Set once in the constructor and written into the scope's Index on each LoadInScope call.
		/// </summary>
		protected readonly int m_displayIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="BusDisplayViewModel"/> class.
		/// </summary>
		/// <param name="index">The index of the bus that this VM represents.</param>
		public BusDisplayViewModel(int index)
		{
			m_displayIndex = index;
			SelectAndToggleIsRoutedCommand = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = SelectAndToggleIsRouted };

			AddChildren(new UIFramework.ViewModel[] {
				Name = new LabelDisplayViewModel(),
				PathIndex = new LabelDisplayViewModel(),
				IsAvailable = new LedSwitchAssignerControlViewModel(),
				IsSelected = new LedSwitchAssignerControlViewModel(),
				IsRouted = new LedSwitchAssignerControlViewModel()
			});
		}

		#region Public Properties

		public LabelDisplayViewModel PathIndex { get ; protected set; }

		public LabelDisplayViewModel Name { get; protected set; }

		public LedSwitchAssignerControlViewModel IsAvailable { get; protected set; }

		public LedSwitchAssignerControlViewModel IsSelected { get; protected set; }

		public LedSwitchAssignerControlViewModel IsRouted { get; protected set; }

		public ICommand SelectAndToggleIsRoutedCommand { get; private set; }

		#endregion
		#region Private helpers

		/// <summary>
		/// The parameter is ignored. The selection press is always sent. The routing press follows
		/// only while the padlock's BoolLedState is true, so with the padlock off a click only
		/// selects.
		/// </summary>
		private void SelectAndToggleIsRouted(object parameter)
		{
			IsSelected.SendPress();

			if (StripsSideBarViewModel.Instance.BusNavigation.Padlock.BoolLedState)
			{
				IsRouted.SendPress();
			}
		}

		#endregion

		#region Interface overrides
		public virtual void LoadInScope (AssignerScope assignerScope)
		{
			// Index is set on the scope that was passed in, not on an extended copy. Controls
			// bound later on the same scope, as in the aux subclass, therefore share this index.
			assignerScope.Index = m_displayIndex;

			assignerScope.BuildAssignerControls (new Dictionary<IBuildsAssignerControl, string> {
				{ Name, "PathName"},
				{ PathIndex, "PathRegular"},
				{ IsAvailable, "IsAvailable"},
				{ IsSelected, "IsSelected"},
				{ IsRouted, "IsRoutedTo"}
			});
		}
		#endregion
	}
}
