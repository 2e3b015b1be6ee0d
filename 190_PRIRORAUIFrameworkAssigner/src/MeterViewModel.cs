/*
 * Turns meter prepare data into lists of bar descriptions for a primary and a secondary meter,
 * along with visibility and overload flags that a view can bind to. HandlePrepare keeps the last
 * valid MeterPrepareEventArgs and passes it, with the current bar limits, to
 * MeterFormatConverter.ProcessPrepareData. The two lists that call returns go into SingleMeterBars
 * and SecondarySingleMeterBars. Changing either bar limit reruns that conversion on the stored
 * args. Each setter raises change notification only when its value differs, and setting the
 * primary list also updates IsVisible and the derived LargestNumMeterBars.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using DisplayUtils;
    using DisplayUtils.Meters;
    using NetworkTypes;

    /// <summary>
    /// The meter view model.
    /// </summary>
    public class MeterViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// The max display bars.
        /// </summary>
        private int maxDisplayBars = 1;

        /// <summary>
        /// Primary bar list; null until the first prepare event, and empty after an invalid one.
        /// </summary>
        private List<MeterFormatConverter.SingleMeterBarInfo> singleMeterBars;

        /// <summary>
        /// Secondary bar list; it changes only through SetSingleAndSecondaryMeterBars, so invalid
        /// prepares do not clear it.
        /// </summary>
        private List<MeterFormatConverter.SingleMeterBarInfo> secondarySingleMeterBars;

        /// <summary>
        /// The max secondary.
        /// </summary>
        private int maxSecondaryDisplayBars;

        /// <summary>
        /// The previous event args.
        /// </summary>
        private MeterPrepareEventArgs previousEventArgs;

        /// <summary>
        /// Starts at Visibility.Visible, the enum's default value, until the first assignment to
        /// SingleMeterBars sets it.
        /// </summary>
        private Visibility isVisible;

        /// <summary>
        /// The show overload.
        /// </summary>
        private bool showOverload;

        /// <summary>
        /// The is DAW meter.
        /// </summary>
        private bool isDawMeter;

        /// <summary>
        /// Changes only through the property or SetInputSourceIsOfflineState, never from prepare
        /// data.
        /// </summary>
        private bool inputSourceIsOffline;

        public MeterViewModel ()
        {
        }

        /// <summary>
        /// Derived in HandlePrepare from the first meter source entry only, and reset to false on
        /// invalid output.
        /// </summary>
        public bool IsDawMeter
        {
            get
            {
                return this.isDawMeter;
            }

            set
            {
                if (this.isDawMeter != value)
                {
                    this.isDawMeter = value;
                    this.OnPropertyChanged(() => this.IsDawMeter);
                }
            }
        }

        public bool InputSourceIsOffline
        {
            get
            {
                return this.inputSourceIsOffline;
            }

            set
            {
                if (this.inputSourceIsOffline == value)
                {
                    return;
                }

                this.inputSourceIsOffline = value;
                this.OnPropertyChanged(() => this.InputSourceIsOffline);
            }
        }

        public Visibility IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                if (value == this.isVisible)
                {
                    return;
                }

                this.isVisible = value;
                this.OnPropertyChanged(() => this.IsVisible);
            }
        }

        public bool ShowOverload
        {
            get
            {
                return this.showOverload;
            }

            set
            {
                if (this.showOverload == value)
                {
                    return;
                }

                this.showOverload = value;
                this.OnPropertyChanged(() => this.ShowOverload);
            }
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get
            {
                return this.singleMeterBars;
            }

            set
            {
                // Lists do not override Equals, so this compares references: a new list with the
                // same content still counts as a change and raises notifications.
                if (Equals(value, this.singleMeterBars))
                {
                    return;
                }

                this.singleMeterBars = value;
                this.OnPropertyChanged(() => this.SingleMeterBars);
                // LargestNumMeterBars is computed from both lists, so it has no setter of its own
                // and needs this extra notification.
                this.OnPropertyChanged(() => this.LargestNumMeterBars);

                // The hook runs before IsVisible is updated, so an override still sees the
                // previous visibility.
                this.OnSingleMeterBarsChanged();

                // Both null and empty hide the meter; for example, the empty list that an invalid
                // prepare assigns sets IsVisible to Hidden, which in WPF keeps the meter's layout
                // space.
                if (this.singleMeterBars != null)
                {
                    if (this.singleMeterBars.Count > 0)
                    {
                        this.IsVisible = Visibility.Visible;
                    }
                    else
                    {
                        this.IsVisible = Visibility.Hidden;
                    }
                }
                else
                {
                    this.IsVisible = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Empty here; subclasses override it to react after the primary list and its notifications
        /// have been set.
        /// </summary>
        protected virtual void OnSingleMeterBarsChanged ()
        {
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SecondarySingleMeterBars
        {
            get
            {
                return this.secondarySingleMeterBars;
            }

            set
            {
                if (Equals(value, this.secondarySingleMeterBars))
                {
                    return;
                }

                this.secondarySingleMeterBars = value;
                this.OnPropertyChanged(() => this.SecondarySingleMeterBars);
                // The flag is derived from the list, so it is renotified whenever the list
                // reference changes.
                this.OnPropertyChanged(() => this.AnySecondarySingleMeterBars);
                this.OnPropertyChanged(() => this.LargestNumMeterBars);
            }
        }

        public bool AnySecondarySingleMeterBars
        {
            get
            {
                return this.secondarySingleMeterBars != null && this.secondarySingleMeterBars.Count > 0;
            }
        }

        public int LargestNumMeterBars
        {
            get
            {
                // For example, 4 primary bars and a null secondary list give 4; both null give 0.
                return Math.Max(this.singleMeterBars?.Count ?? 0, this.secondarySingleMeterBars?.Count ?? 0);
            }
        }

        /// <summary>
        /// Gets the max display bars.
        /// </summary>
        public int MaxDisplayBars
        {
            get
            {
                return this.maxDisplayBars;
            }

            set
            {
                if (value == this.maxDisplayBars)
                {
                    return;
                }

                this.maxDisplayBars = value;
                // The last prepare data is reprocessed with the new limit, so the bars update
                // without waiting for a new prepare; nothing happens while the last prepare was
                // invalid or none has arrived yet.
                this.SetSingleAndSecondaryMeterBars(this.previousEventArgs);
                // Notification for the limit itself is raised only after the bars have been
                // rebuilt with it.
                this.OnPropertyChanged(() => this.MaxDisplayBars);
            }
        }

        public int MaxSecondaryDisplayBars
        {
            get
            {
                return this.maxSecondaryDisplayBars;
            }

            set
            {
                if (value == this.maxSecondaryDisplayBars)
                {
                    return;
                }

                // The secondary limit starts at 0 while the primary limit starts at 1; both are
                // passed to the converter as they are.
                this.maxSecondaryDisplayBars = value;
                this.SetSingleAndSecondaryMeterBars(this.previousEventArgs);
                this.OnPropertyChanged(() => this.MaxSecondaryDisplayBars);
            }
        }

        public void SetInputSourceIsOfflineState (bool newState)
        {
            // Goes through the property, so the notification fires only when the state actually
            // changes.
            this.InputSourceIsOffline = newState;
        }

        /// <summary>
        /// The handle prepare.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void HandlePrepare (PrepareEventArgs e)
        {
            // The args are kept only while the output is valid, so a later MaxDisplayBars change
            // reprocesses only valid data.
            this.previousEventArgs = e as MeterPrepareEventArgs;
            // An args object of another type counts as invalid output: the flags are reset and the
            // primary list is emptied, which hides the meter, while the secondary list keeps its
            // last value.
            if (this.previousEventArgs == null || e.OutputValid != OutputValidity.Valid)
            {
                this.previousEventArgs = null;
                this.IsDawMeter = false;
                this.ShowOverload = false;
                this.SingleMeterBars = new List<MeterFormatConverter.SingleMeterBarInfo>();

                return;
            }

            var meterPath = this.previousEventArgs.SourceInfoList;

            // Only the first source entry decides the flag, and an empty source list gives false.
            this.IsDawMeter = meterPath.Count > 0 && meterPath[0].MeterEntry.IsDawMeter();
            // Overload is shown only in the Meter display mode; any other mode turns it off.
            this.ShowOverload = this.previousEventArgs.MeterOverloadDisplayMode == MeterOverloadDisplayMode.Meter;

            this.SetSingleAndSecondaryMeterBars(this.previousEventArgs);
        }

        private void SetSingleAndSecondaryMeterBars (MeterPrepareEventArgs eventArgs)
        {
            // A null argument means no valid prepare has been stored, so a limit change then
            // leaves both lists unchanged.
            if (eventArgs != null)
            {
                // The returned lists replace the current ones, and each setter raises
                // notifications only if the new reference differs.
                MeterFormatConverter.ProcessPrepareData(eventArgs, this.maxDisplayBars, this.maxSecondaryDisplayBars, out var singleMeterBars, out var secondarySingleMeterBars, false);
                this.SingleMeterBars = singleMeterBars;
                this.SecondarySingleMeterBars = secondarySingleMeterBars;
            }
        }
    }
}
