/*
 * Builds one meter source selection per mixer path category and loads each selection into the
 * assigner under a scope name for that category. Display labels and scope names are kept in
 * separate tables. The two tables match except that inputs are shown as "Input" but scoped as
 * "Chan".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Metering;
using System.Linq;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
	public sealed class MeterSourcesViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		public enum PathCategory
		{
			Input,
			Aux,
			Stem,
			Master,
			TrackBus,
			MixMinus
		}

		private static readonly Dictionary<PathCategory, string> pathLabels = new Dictionary<PathCategory, string> {
			{ PathCategory.Input, "Input" },
			{ PathCategory.Aux, "Aux" },
			{ PathCategory.Stem, "Stem" },
			{ PathCategory.Master, "Master" },
			{ PathCategory.TrackBus, "TrackBus" },
			{ PathCategory.MixMinus, "MixMinus" },
		};
		/// <summary>
		/// Needs a key for every category in pathLabels, because LoadInScope looks up each built
		/// selection here.
		/// </summary>
		private static readonly Dictionary<PathCategory, string> pathScopeNames = new Dictionary<PathCategory, string> {
			{ PathCategory.Input, "Chan" },
			{ PathCategory.Aux, "Aux" },
			{ PathCategory.Stem, "Stem" },
			{ PathCategory.Master, "Master" },
			{ PathCategory.TrackBus, "TrackBus" },
			{ PathCategory.MixMinus, "MixMinus" },
		};

		/// <summary>
		/// Passed unchanged to every selection as the set of sources it may offer.
		/// </summary>
		public const MeterSources ValidMeterSources = (MeterSources)15;

		private readonly Dictionary<PathCategory, MeterSourceSelectionViewModel> selectionsByCategory;
		private ReadOnlyObservableCollection<MeterSourceSelectionViewModel> selections;


		public MeterSourcesViewModel()
		{
			// Selections are keyed by category and labelled from pathLabels, so adding a category
			// needs entries in both tables.
			selectionsByCategory = pathLabels.ToDictionary(pair => pair.Key, pair => new MeterSourceSelectionViewModel(pair.Value, ValidMeterSources));
			// Selections lists the values in the order selectionsByCategory enumerates them, and
			// all of them are registered as children.
			AddChildren(Selections = new ReadOnlyObservableCollection<MeterSourceSelectionViewModel>(new ObservableCollection<MeterSourceSelectionViewModel>(selectionsByCategory.Values)));
		}

		public ReadOnlyObservableCollection<MeterSourceSelectionViewModel> Selections
		{
			get => selections;
			private set => selections = value;
		}

		public void LoadInScope(AssignerScope assignerScope)
		{
			foreach (var pair in selectionsByCategory)
			{
				var scopeName = pathScopeNames[pair.Key];
				// Each selection loads under a child scope; for example, the Input selection uses
				// the current scope extended with "Chan".
				pair.Value.LoadInScope(assignerScope.Extend(scopeName));
			}
		}
	}
}
