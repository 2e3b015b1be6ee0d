/*
 * Builds the view models for two groups of controls. The filter group holds an allocated process
 * plus high-pass and low-pass bands. The EQ group holds an allocated process plus four numbered
 * bands. Each container creates its children in its constructor and adds them with AddChildren,
 * and its LoadInScope passes each child to Load under its own extension of the incoming scope.
 * FilterBandViewModel.LoadInScope registers its three controls in whatever scope it is given,
 * without extending it, so one class serves both HPF and LPF, with only the scope telling them
 * apart.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Channel;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    /// <summary>
    /// Provides the view-model-tier builder for the group of switches that
    /// select from the set of Available Filter Parameters (AFPs) on the
    /// Filter panel.
    /// </summary>
    public class FiltersViewModel : ContainerViewModel,
        ILoadsInAssignerScope
    {
        #region Fields
        private AllocatedProcessViewModel process;
        private FilterBandViewModel hPF;
        private FilterBandViewModel lPF;
        #endregion Fields

        #region Construction
        public FiltersViewModel()
        {
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
                  {
                      Process = new AllocatedProcessViewModel(),
                      HighPass = new FilterBandViewModel(),
                      LowPass = new FilterBandViewModel()
                  });
        }
        #endregion Construction

        #region Properties
        public AllocatedProcessViewModel Process
        {
            get { return process; }
            private set
            {
                process = value;
            }
        }
        public FilterBandViewModel HighPass
        {
            get { return hPF; }
            private set
            {
                hPF = value;
            }
        }
        public FilterBandViewModel LowPass
        {
            get { return lPF; }
            private set
            {
                lPF = value;
            }
        }
        #endregion Properties

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each child gets its own extension of the incoming assignerScope rather than a chain
            // of extensions. HighPass is therefore named under "HPF", not under "Filters" followed
            // by "HPF".
            assignerScope.Extend("Filters").Load(Process);
            assignerScope.Extend("HPF").Load(HighPass);
            assignerScope.Extend("LPF").Load(LowPass);
        }
        #endregion ILoadsInAssignerScope Members
    }



    /// <summary>
    /// The collection of controls that groups a particular filter-band.
    /// </summary>
    public class FilterBandViewModel : ContainerViewModel,
        ILoadsInAssignerScope
    {
        #region Fields
        private LedSwitchAssignerControlViewModel select;
        private RealAssignerControlViewModel frequency;
        private LedSwitchAssignerControlViewModel reset;
        #endregion Fields

        #region Construction
        public FilterBandViewModel()
        {
            // The trailing comma after Reset is allowed in a C# array initializer and adds no
            // element, so the array holds exactly three children.
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
            {
                Select = new LedSwitchAssignerControlViewModel(),
                Frequency = new RealAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel(),
            });
        }
        #endregion Construction

        #region Properties
        public LedSwitchAssignerControlViewModel Select
        {
            get { return select; }
            private set
            {
                select = value;
            }
        }
        public RealAssignerControlViewModel Frequency
        {
            get { return frequency; }
            private set
            {
                frequency = value;
            }
        }
        public LedSwitchAssignerControlViewModel Reset
        {
            get { return reset; }
            private set
            {
                reset = value;
            }
        }
        #endregion Properties

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            // There is no Extend here, so the names go straight into the caller's scope. The
            // caller must supply a distinct scope for each band, or the Select, Frequency and
            // Reset names of two bands would coincide.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Select, "Select" },
                { Frequency, "Frequency" },
                { Reset, "Reset" }
            });
        }
        #endregion ILoadsInAssignerScope Members
    }



    /// <summary>
    /// For multi-band sections, such as the group of 4 EQ bands,
    /// this provides the logic for the controls.
    /// </summary>
    public class EQViewModel : ContainerViewModel,
        ILoadsInAssignerScope
    {
        #region Fields
        // Number of equalizer bands
        public const int NumBands = 4;
        private AllocatedProcessViewModel process;
        /// <summary>
        /// The band count is fixed at NumBands when the constructor runs. Callers get a read-only
        /// collection, and the private setter is used only by the constructor.
        /// </summary>
        private ReadOnlyObservableCollection<EQBandVm> bands;
        #endregion Fields

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="EQViewModel"/> class.
        /// </summary>
        public EQViewModel()
        {
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
            {
                Process = new AllocatedProcessViewModel(),
            });

            // Range(1, NumBands) yields 1, 2, 3, 4, so bands are numbered from one, not zero, and
            // each EQBandVm receives its number through its constructor. The collection is stored
            // in Bands and passed to AddChildren in one expression, after the first call has
            // already added Process.
            AddChildren(Bands = Enumerable.Range(1, NumBands).Select(
                                                        x => new EQBandVm(x)).
                                                        BuildReadOnlyObservableCollection());
        }
        #endregion Construction

        #region Properties
        public AllocatedProcessViewModel Process
        {
            get { return process; }
            private set
            {
                process = value;
            }
        }
        /// <summary>
        /// Gets the EQs.
        /// </summary>
        public ReadOnlyObservableCollection<EQBandVm> Bands
        {
            get { return bands; }
            private set
            {
                bands = value;
            }
        }
        #endregion Properties

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Process is loaded under "EQ", apart from the bands, just as FiltersViewModel loads
            // its own process under "Filters".
            assignerScope.Extend("EQ").Load(Process);
            // All bands load under a single "Band" scope, so each EQBandVm must tell itself
            // apart from the others using its own number.
            assignerScope.Extend("Band").Load(Bands);
        }
        #endregion ILoadsInAssignerScope Members
    }

}
