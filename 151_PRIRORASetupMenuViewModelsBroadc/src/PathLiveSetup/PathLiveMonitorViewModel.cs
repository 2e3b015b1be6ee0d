/*
 * Base view model for a path-live monitor section, made of per-slot LED controls in three slots,
 * global-override switches, and local source-tag, source-path and destination-bus children. Each
 * Current property starts as the local child. An override switch's change handler flips it between
 * the local child and the matching one on Global, then raises a property change. LoadInScope
 * builds the section switches under the given scope, the three per-slot groups under a cloned
 * scope with a stepped Index, and finally the base class's controls.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    public abstract class PathLiveMonitorViewModel : PathLiveViewModel,
											 IHasMonitorSource,
											 IHasMonitorDimOption,
											 IHasMicLiveActions,
											 IHasMonitorCutOption,
											 IHasGlobalOverride
	{
		/// <summary>
		/// Regular number kept for derived classes; PathLiveControlRoomViewModel writes it into its
		/// scope before loading.
		/// </summary>
		protected int m_regular;
		#region Constructors

		protected PathLiveMonitorViewModel(
			AssignerRegularity regularity,
			PathLiveGlobalViewModel global,
            TaggingContextViewModel taggingContextViewModel)
			: base(regularity, taggingContextViewModel)
		{
			// Global is only read in the override handlers, so it must be non-null before any
			// UseGlobal switch reports a true LED state.
			Global = global;
            // Each of the four per-slot collections holds three controls, matching the three-pass
            // loop in LoadInScope that reads items 0 to 2.
            AddChildren(
				InhibitSourceSelectorChanges = Enumerable.Range (1, 3).Select(index => new LedSwitchAssignerControlViewModel()).BuildReadOnlyObservableCollection());

			AddChildren(
				MonitorDim = Enumerable.Range(1, 3).Select(index => new LedSwitchAssignerControlViewModel()).BuildReadOnlyObservableCollection());

			AddChildren(
						MonitorCut = Enumerable.Range(1, 3).Select(index => new LedSwitchAssignerControlViewModel()).BuildReadOnlyObservableCollection());

            AddChildren(DefaultSourceIsActive = Enumerable.Range(1, 3).Select(index => new LedSwitchAssignerControlViewModel()).BuildReadOnlyObservableCollection());

			// SourcePaths and DestPaths take the AssignerRegularity property value as it stands
			// once the base constructor has run.
			AddChildren(
				SourceTags = new PathLiveTriggerTagsViewModel(TaggingContextViewModel),
				SourcePaths = new PathLiveTriggersViewModel(AssignerRegularity),
				DestPaths = new PathLiveBussesViewModel(AssignerRegularity),
				UseGlobalSourceTags = new LedSwitchAssignerControlViewModel(),
				UseGlobalSourcePaths = new LedSwitchAssignerControlViewModel(),
				UseGlobalDestPaths = new LedSwitchAssignerControlViewModel());

			// Seeding each Current property with the local child means the UI shows the local
			// settings until an override switch turns on.
			UseGlobalSourceTags.BoolLedStateChanged += OnUseGlobalSourceTagsChanged;
			CurrentSourceTags = SourceTags;
			UseGlobalSourcePaths.BoolLedStateChanged += OnUseGlobalSourcePathsChanged;
			CurrentSourcePaths = SourcePaths;
			UseGlobalDestPaths.BoolLedStateChanged += OnUseGlobalDestPathsChanged;
			CurrentDestPaths = DestPaths;
		}

        #endregion

        #region Properties

		public PathLiveGlobalViewModel Global { get; set; }

		public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel>
			InhibitSourceSelectorChanges { get; set; }


		public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel>
            DefaultSourceIsActive { get; set; }


		public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel>
			MonitorDim { get; set; }

		public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> MonitorCut { get; set; }

		/// <summary>
		/// Current trigger tags, bound to the UI.
		/// </summary>
		public PathLiveTriggerTagsViewModel CurrentSourceTags { get; set; }
		/// <summary>
		/// Current Source busses being monitored, bound to the UI.
		/// </summary>
		public PathLiveTriggersViewModel CurrentSourcePaths { get; set; }

		/// <summary>
		/// Output busses being monitored.
		/// </summary>
		public PathLiveBussesViewModel CurrentDestPaths { get; set; }

		public override sealed PathLiveTriggerTagsViewModel SourceTags { get; protected set; }

		public override sealed PathLiveTriggersViewModel SourcePaths { get; protected set; }

		public override sealed PathLiveBussesViewModel DestPaths { get; protected set; }

		public LedSwitchAssignerControlViewModel UseGlobalSourceTags { get; set; }

		public LedSwitchAssignerControlViewModel UseGlobalSourcePaths { get; set; }

		public LedSwitchAssignerControlViewModel UseGlobalDestPaths { get; set; }

		#endregion

		#region Methods

		private void OnUseGlobalSourceTagsChanged(object sender, EventArgs e)
		{
			// For example, LED on selects Global.SourceTags and LED off selects this section's own
			// SourceTags; the local child is kept either way, so switching back restores it.
			CurrentSourceTags = UseGlobalSourceTags.BoolLedState ? Global.SourceTags : SourceTags;
			// The auto-property setter raises no notification of its own, so this call is what
			// makes bound views refresh.
			OnPropertyChanged(nameof(CurrentSourceTags));
		}

		private void OnUseGlobalSourcePathsChanged(object sender, EventArgs e)
		{
			CurrentSourcePaths = UseGlobalSourcePaths.BoolLedState ? Global.SourcePaths : SourcePaths;
			OnPropertyChanged(nameof(CurrentSourcePaths));
		}

		private void OnUseGlobalDestPathsChanged(object sender, EventArgs e)
		{
			CurrentDestPaths = UseGlobalDestPaths.BoolLedState ? Global.DestPaths : DestPaths;
			OnPropertyChanged(nameof(CurrentDestPaths));
		}

		public override void LoadInScope(AssignerScope assignerScope)
		{
            //monitor section
		    assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
		                                              {
		                                                  { UseGlobalSourceTags, "UseGlobalSourceTags" },
		                                                  { UseGlobalSourcePaths, "UseGlobalSourcePaths" },
		                                                  { UseGlobalDestPaths, "UseGlobalDestPaths" }
		                                              });

			// Per-slot controls go through a clone so Index can be stepped without assigning to
			// assignerScope.Index; assignerScope goes to base.LoadInScope below.
			var subSectionScope = (AssignerScope)assignerScope.Clone();
            //monitor sub-section
			for (var i = 0; i < 3; i++)
			{
				// Index rises by one before each build, so the three slots take consecutive
				// indexes; starting at 0, they get 1, 2 and 3.
				subSectionScope.Index = subSectionScope.Index + 1;
			    subSectionScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			                                                {
			                                                    {InhibitSourceSelectorChanges[i], "InhibitSourceSelectorChanges"},
			                                                    {DefaultSourceIsActive[i], "DefaultSourceIsActive"},
			                                                    {MonitorDim[i], "MonitorDim"},
			                                                    {MonitorCut[i], "MonitorCut"}
			                                                });
			}
			base.LoadInScope(assignerScope);
		}
		#endregion
	}
}
