using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Auxes
{
	/// <summary>
	/// A named panel of AuxCount aux buttons, each bound in the assigner under the panel prefix.
	/// </summary>
	public class AuxNumPanelViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
	{
		/// <summary>
		/// How many auxiliaries this panel has.
		/// </summary>
		public const int AuxCount = 8;

		private ObservableCollection<AuxButtonControlViewModel> auxesViewModelList;
		/// <summary>
		/// Name of the panel.
		/// </summary>
		private readonly string namePrefix;
		private LabelDisplayViewModel panelName;

		public AuxNumPanelViewModel(string namePrefix)
		{
			this.namePrefix = namePrefix;
			// The label and buttons are created once here and never replaced, so bindings made in
			// LoadInScope stay valid.
			AddChildren(PanelName = new LabelDisplayViewModel());
			AddChildren(
				AuxesViewModelList =
					new ObservableCollection<AuxButtonControlViewModel>(
						Enumerable.Range(1, AuxCount).Select(index => new AuxButtonControlViewModel())));
		}

		/// <summary>
		/// The collection of aux control view models on this panel.
		/// </summary>
		public ObservableCollection<AuxButtonControlViewModel> AuxesViewModelList
		{
			get { return auxesViewModelList; }
			private set { auxesViewModelList = value; }
		}

		/// <summary>
		/// The label showing the name of this panel.
		/// </summary>
		public LabelDisplayViewModel PanelName
		{
			get { return panelName; }
			private set { panelName = value; }
		}

		/// <summary>
		/// Configures the Assigner controls for this view model.
		/// </summary>
		/// <param name="assignerScope"></param>
		public void LoadInScope(AssignerScope assignerScope)
		{
			// Everything is built in a scope extended with the panel name, so two panels with
			// different prefixes do not clash.
			using (AssignerScope namePanelScope = assignerScope.Extend(namePrefix)) {
				namePanelScope.BuildAssignerControls(
					new Dictionary<IBuildsAssignerControl, string> { { PanelName, "PanelName" } });
				int i = 1;
				foreach (AuxButtonControlViewModel auxViewModel in AuxesViewModelList) {
					// Buttons are numbered from 1 in collection order, and each one loads under
					// its own Index in the shared scope.
					namePanelScope.Index = i;
					auxViewModel.LoadInScope(namePanelScope);
					i++;
				}
			}
		}
	}
}
