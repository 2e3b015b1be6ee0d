/*
 * Builds one popout view model per Daw regular value, keyed by that value, adds each as a child
 * and selects the one for the minimum value. Load then loads the children inside an assigner scope
 * carrying the "Daw." prefix.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ChannelView.ViewModels.Common
{
	public class DawControlViewModel : ContainerViewModel
	{
		private const string NamePrefix = "Daw.";
		
		private readonly Dictionary<int, DawPopoutViewModel> _dawPopoutViewModels;

		private DawPopoutViewModel _selectedDawViewModel;

		public DawControlViewModel()
		{
			// Each key is the regular value itself; ToDictionary throws if two values are equal.
			_dawPopoutViewModels = AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw).ToDictionary(_ => _, _ => new DawPopoutViewModel(_));

			DawPopoutViewModels.Values.ForEach(AddPopout);
			
			// Assumes Min is among AllRegulars, otherwise the indexer throws.
			SelectedDawViewModel = DawPopoutViewModels[AssignerRegularityHelper.Min(AssignerRegularity.Daw)];
		}

		public Dictionary<int, DawPopoutViewModel> DawPopoutViewModels => _dawPopoutViewModels;

		public DawPopoutViewModel SelectedDawViewModel
		{
			get { return _selectedDawViewModel; }
			set
			{
				// Reassigning the same instance raises no change notification.
				if (ReferenceEquals(_selectedDawViewModel, value))
					return;

				_selectedDawViewModel = value;
				OnPropertyChanged(nameof(SelectedDawViewModel));
			}
		}

		public override void Load()
		{
			base.Load();

			// The scope is disposed once all scoped children have loaded.
			using (var scope = new AssignerScope { NamePrefix = NamePrefix })
				LoadAllScopedChildren(scope);
		}

		private void AddPopout(DawPopoutViewModel viewModel)
		{
			AddChildren(viewModel);
		}
	}
}
