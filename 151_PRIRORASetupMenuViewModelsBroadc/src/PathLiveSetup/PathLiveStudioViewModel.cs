 /*
  * Builds the studio monitor view model as three pages, and each page holds one TB-inhibit LED
  * switch and 24 monitor-source LED switches grouped into a MultiSwitchViewModel. When a source
  * switch's LED turns on, that page's entry in SourceMenuLabels takes the switch's
  * LongFunctionLegend. LoadInScope extends the scope with "Studio.", loads the base controls, and
  * then binds each page's controls under its own Index. The per-page source lists, DefaultSource,
  * MonitorTbInhibit and SourceMenuLabels share the same page index, which the constructor sets up
  * before any loading.
  */
 using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
	public class PathLiveStudioViewModel : PathLiveMonitorViewModel, IHasMonitorTbInhibitOption, IHasMicLiveActions,
		IHasStudioMonitorSource, IHasMonitorSource
	{
		/// <summary>
		/// Count of source switches on each page; LoadInScope names them DefaultSource.1 through
		/// DefaultSource.24.
		/// </summary>
		private const int NumberOfMonistorSourceButtons = 24;

		/// <summary>
		/// Sizes every per-page collection in this class, and all of them are indexed by the same
		/// page number 0 to 2.
		/// </summary>
		private const int NumberOfPages = 3;

		private ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> monitorTbInhibit;
		/// <summary>
		/// One list of source switches per page; OnMonitorSourceLedStateChanged searches these
		/// lists to find which page a switch belongs to.
		/// </summary>
		private readonly List<LedSwitchAssignerControlViewModel>[] monitorSourceButtonsPages;
		private ObservableCollection<MultiSwitchViewModel> defaultSource;
		private ObservableCollection<string> sourceMenuLabels;

		public PathLiveStudioViewModel(int regular, PathLiveGlobalViewModel global,
			TaggingContextViewModel taggingContextViewModel)
			: base(AssignerRegularity.PathLiveStudio, global, taggingContextViewModel)
		{
			monitorSourceButtonsPages = new List<LedSwitchAssignerControlViewModel>[NumberOfPages];

			m_regular = regular;

			// Range(1, NumberOfPages) only fixes the count, so three inhibit switches are made;
			// the range values themselves are ignored.
			AddChildren(MonitorTbInhibit =
				Enumerable.Range(1, NumberOfPages)
					.Select(i => new LedSwitchAssignerControlViewModel())
					.BuildReadOnlyObservableCollection());

			DefaultSource = new ObservableCollection<MultiSwitchViewModel>();
			SourceMenuLabels = new ObservableCollection<string>();

			for (var i = 0; i < NumberOfPages; ++i)
			{
				monitorSourceButtonsPages[i] = Enumerable.Range(1, NumberOfMonistorSourceButtons)
					.Select(x => new LedSwitchAssignerControlViewModel())
					.ToList();

				// Every source switch gets the LED-state handler, so lighting any of them can
				// update its page label.
				monitorSourceButtonsPages[i].ForEach(AttachSourceMenuLabelUpdater);

				DefaultSource.Add(new MultiSwitchViewModel(monitorSourceButtonsPages[i]));
				// An empty placeholder per page lets the handler assign SourceMenuLabels[page] by
				// index without adding items.
				SourceMenuLabels.Add("");

				AddChildren(DefaultSource[i]);
			}
		}

		public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> MonitorTbInhibit
		{
			get { return monitorTbInhibit; }
			set { monitorTbInhibit = value; }
		}

		public ObservableCollection<MultiSwitchViewModel> DefaultSource
		{
			get { return defaultSource; }
			set { defaultSource = value; }
		}

		public ObservableCollection<string> SourceMenuLabels
		{
			get { return sourceMenuLabels; }
			private set { sourceMenuLabels = value; }
		}


		/// <summary>
		/// When a monitor source changed, this member will update the corresponding labels in SourceMenuLabels
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnMonitorSourceLedStateChanged(object sender, EventArgs args)
		{
			var element = sender as LedSwitchAssignerControlViewModel;

			if (element == null)
			{
				return;
			}

			// Only a switch turning on updates the label; turning off leaves the last legend in
			// place.
			if (!element.BoolLedState)
			{
				return;
			}

			// A linear search over the pages, where the first page whose list contains the switch
			// wins; a switch found in no page changes nothing.
			for (var page = 0; page < NumberOfPages; ++page)
			{
				if (monitorSourceButtonsPages[page].Contains(element))
				{
					SourceMenuLabels[page] = element.LongFunctionLegend;
					return;
				}
			}
		}

		public override void LoadInScope(AssignerScope assignerScope)
		{
			var scopeDescriptor = assignerScope.Extend("Studio.");
			scopeDescriptor.Regularity = AssignerRegularity.PathLiveStudio;
			scopeDescriptor.Regular = m_regular;
			base.LoadInScope(scopeDescriptor);
			// Page indices are advanced on this clone and not on scopeDescriptor, which
			// base.LoadInScope received.
			var slotScopeDescriptor = (AssignerScope) scopeDescriptor.Clone();

			for (var page = 0; page < NumberOfPages; ++page)
			{
				// Index is incremented before use, so starting from Index 0 the pages bind at 1, 2
				// and 3.
				slotScopeDescriptor.Index++;

				slotScopeDescriptor.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{MonitorTbInhibit[page], "MonitorTbInhibit"}
				});
				for (var pair = 0; pair < NumberOfMonistorSourceButtons; ++pair)
				{
					// pair + 1 gives 1-based names, so pair 0 becomes "DefaultSource.1" and pair
					// 23 becomes "DefaultSource.24".
					slotScopeDescriptor.BuildAssignerControl(monitorSourceButtonsPages[page][pair],
						"DefaultSource." + (pair + 1));
				}
			}
		}

		/// <summary>
		/// Attributes the source button to the source menu labels changed event listener.
		/// </summary>
		/// <param name="button">The button.</param>
		private void AttachSourceMenuLabelUpdater(LedSwitchAssignerControlViewModel button)
		{
			button.BoolLedStateChanged += OnMonitorSourceLedStateChanged;
		}
	}
}
