using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Globalization;
using System.Linq;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    /// <summary>
    /// For multi-channel sections, such as the compressor/gates, VCA sidechain
    /// etc., this class provides the logic for the "Link Bus" function.  This
    /// is a set of "switches", one or more of which may be selected.  The result
    /// of this control is to link the gain/metering of the current channel with
    /// other designated channels, for each selected Link Bus.
    /// </summary>
    public class DynamicsSectionLinkBusViewModel : ContainerViewModel,
        ILoadsInAssignerScope
    {
        #region Fields
        // Number of link bus options, more than this and it won't fit
        // in the space available...
        public const int MaxLinkBusNumber = 32;
        // Prefix for the assigncontrol (for uniqeness)
        private readonly string addedControlNamePrefix;
        // Control interface to work with multi-switches
        private MultiSwitchViewModel multiSwitch;
        // Array of individual link bus values
        private LedSwitchAssignerControlViewModel[] linkBusNumbers;
        // Legend of the most recently switched-on link bus.
        private string selectedLinkBusName;
        #endregion Fields

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="addedControlNamePrefix">
        /// Allows a customised prefix to be provided, to help generate unique
        /// control identifiers.
        /// </param>
        public DynamicsSectionLinkBusViewModel(string addedControlNamePrefix)
        {
            // The prefix keeps link bus control names distinct when more than one section on the
            // same window builds "LinkBus." controls.
            this.addedControlNamePrefix = addedControlNamePrefix;

            // Build an array of Link Bus switches.
            LinkBusNumbers =
                new LedSwitchAssignerControlViewModel[MaxLinkBusNumber + 1];
            // The bound is inclusive, so MaxLinkBusNumber + 1 switches are created, indices 0 to
            // 32, 33 in all.
            for (int linkBusNumber = 0;
                linkBusNumber <= MaxLinkBusNumber;
                linkBusNumber++)
            {
                LinkBusNumbers[linkBusNumber] =
                    new LedSwitchAssignerControlViewModel();
                // Every switch shares one handler, so any switch that turns on updates
                // SelectedLinkBusName.
                LinkBusNumbers[linkBusNumber].BoolLedStateChanged += OnLinkBusStateChanged;
            }

            // Only the multi-switch is added as a child; the individual switches are reached
            // through it and through LinkBusNumbers.
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
            {
                 MultiSwitch =
                   new MultiSwitchViewModel(LinkBusNumbers)
            });
        }
        #endregion Construction

        #region Properties
        public MultiSwitchViewModel MultiSwitch
        {
            get { return multiSwitch; }
            private set
            {
                multiSwitch = value;
            }
        }
        public LedSwitchAssignerControlViewModel[] LinkBusNumbers
        {
            get { return linkBusNumbers; }
            private set
            {
                linkBusNumbers = value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the legend is unchanged.
        /// </summary>
        public string SelectedLinkBusName
        {
            get { return selectedLinkBusName; }
            private set
            {
                selectedLinkBusName = value;
                OnPropertyChanged("SelectedLinkBusName");
            }
        }
        #endregion Properties

        #region Event Handling
        /// <summary>
        /// Updates the selected link bus name when a link bus is switched on.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// EventArgs.
        /// </param>
        private void OnLinkBusStateChanged(object sender, EventArgs e)
        {
            // When a link bus is switched on, its legend becomes
            // the selected link bus name.
            LedSwitchAssignerControlViewModel ledSwitchControl =
                sender as LedSwitchAssignerControlViewModel;
            // Switching off never clears the name, so it keeps the legend of the last bus turned
            // on, even after that bus goes off.
            if (
                (ledSwitchControl != null) && (ledSwitchControl.BoolLedState)
                )
            {
                SelectedLinkBusName = ledSwitchControl.FunctionLegend;
            }
        }
        #endregion Event Handling

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Controls are named in the following form:
            //
            //   <Prefix>LinkBus.<index 0...MaxLinkBusNumber>
            //
            using (AssignerScope scope = assignerScope.Extend(
                addedControlNamePrefix + "LinkBus."))
            {
                LoadAllScopedChildren(scope);

                // The suffix is the array index, so names run from "<Prefix>LinkBus.0" to
                // "<Prefix>LinkBus.32".
                scope.BuildAssignerControls(LinkBusNumbers.ToDictionary(
                    linkBus => (IBuildsAssignerControl)linkBus,
                    linkBus => GetLinkBusSuffix(linkBus)));
            }
        }

        /// <summary>
        /// Array.IndexOf is a linear search, so building all names costs about 33 × 33 comparisons.
        /// It relies on each switch being a distinct instance, which the constructor guarantees.
        /// </summary>
        private string GetLinkBusSuffix(LedSwitchAssignerControlViewModel linkBus)
        {
            // Invariant culture keeps the digits independent of the user's locale settings.
            return Array.IndexOf(this.LinkBusNumbers, linkBus).ToString(
                                      CultureInfo.InvariantCulture);
        }
        #endregion ILoadsInAssignerScope Members
    }
}
