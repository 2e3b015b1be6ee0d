/*
 * Shows a label for the path picked by its own regularity/regular assigner control. The
 * constructor creates that control as a child and subscribes to its value-changed event and to the
 * shared PathLabelsMonitor's label-changed event. It then computes the first label, so
 * DisplayLabel holds a value before any event arrives. Both handlers end in UpdateDisplayLabel.
 * That method uses the fallback text while the regularity is Unknown, and otherwise asks
 * PathLabelsMonitor for the label of the selected regularity and regular pair.
 */
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    /// <summary>Displays the label of the path selected by a regularity/regular assigner control.</summary>
    public class RegularityRegularLabellingViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private string displayLabel;
        /// <summary>
        /// Never null after construction, so the name built in LoadInScope is at least
        /// "RegularityRegular".
        /// </summary>
        private readonly string controlNamePrefix;
        /// <summary>
        /// Null means there is no fallback, and the label is always looked up from
        /// PathLabelsMonitor, even for Unknown.
        /// </summary>
        private readonly string labelWhenNotSet;
        private readonly RegularityRegularAssignerControlViewModel regularityRegular;

        /// <summary>
        ///  Creates the view model and fills in the initial label.
        /// </summary>
        public RegularityRegularLabellingViewModel(
            string controlNamePrefix = null,
            string labelWhenNotSet = null)
        {
            this.controlNamePrefix = controlNamePrefix ?? string.Empty;
            this.labelWhenNotSet = labelWhenNotSet;
            this.AddChildren(new ViewModel[]
            {
                this.regularityRegular = new RegularityRegularAssignerControlViewModel()
            });

            // Both subscriptions must be in place before the first UpdateDisplayLabel call so that
            // no later change is missed.
            RegularityRegular.RegularityRegularValueChanged += OnRegularityRegularValueChanged;
            PathLabelsMonitor.PathLabelChanged += OnPathLabelChanged;

            UpdateDisplayLabel();
        }

        /// <summary>
        ///  Gets the label shown for the selected path.
        /// </summary>
        public string DisplayLabel
        {
            get
            {
                return displayLabel;
            }

            private set
            {
                // Assigning the same text raises no PropertyChanged, so repeated updates for an
                // unchanged path stay quiet.
                if (value == displayLabel)
                {
                    return;
                }

                displayLabel = value;
                OnPropertyChanged(nameof(DisplayLabel));
            }
        }

        /// <summary>
        /// Gets the assigner control that selects the path.
        /// </summary>
        public RegularityRegularAssignerControlViewModel RegularityRegular
        {
            get
            {
                return this.regularityRegular;
            }
        }

        /// <summary>
        ///  Builds the path selector control within the given scope.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // For example, a prefix of "Main" registers the control as "MainRegularityRegular",
            // and a null prefix registers it as "RegularityRegular".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { RegularityRegular, this.controlNamePrefix + nameof(RegularityRegular) },
            });
        }

        private void UpdateDisplayLabel()
        {
            string label;
            // The fallback applies only when one was given and the regularity is Unknown. A known
            // regularity, or a null fallback, goes to GetPathLabel.
            if (this.labelWhenNotSet != null && RegularityRegular.RegularityValue == AssignerRegularity.Unknown)
            {
                label = this.labelWhenNotSet;
            }
            else
            {
                label = PathLabelsMonitor.GetPathLabel(RegularityRegular.RegularityValue, RegularityRegular.RegularValue);
            }

            DisplayLabel = label;
        }

        private void OnRegularityRegularValueChanged(object sender, System.EventArgs e)
        {
            UpdateDisplayLabel();
        }

        private void OnPathLabelChanged(
            object sender,
            PathSpecifierEventArgs e)
        {
            // The monitor reports changes for every path, so only a change to the currently
            // selected regularity and regular pair refreshes the label.
            if (e.Regularity == RegularityRegular.RegularityValue &&
                e.Regular == RegularityRegular.RegularValue)
            {
                UpdateDisplayLabel();
            }
        }
    }
}
