/*
 * Builds the show-mode list: one ShowModeViewModel per ShowMode value, exposed as a read-only
 * collection and registered as a child.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO;

namespace PRIRORA.ViewModel.Query
{

	public class ShowModesViewModel : ContainerViewModel
	{
		private readonly ObservableCollection<ShowModeViewModel> m_list;

		public ShowModesViewModel()
		{
			m_list = new ObservableCollection<ShowModeViewModel>();

			// Enum order sets the list order that QueryPathViewModel walks when generating show
			// controls.
			foreach (var showModes in Enum.GetValues(typeof(ShowMode)).Cast<ShowMode>())
			{
				m_list.Add(new ShowModeViewModel(showModes));
			}

			this.AddChildren(ShowModes = new ReadOnlyObservableCollection<ShowModeViewModel>(m_list));
		}

		public ReadOnlyObservableCollection<ShowModeViewModel> ShowModes { get; private set; }
	}
}
