namespace PRIRORA.DisplayUtils
{
    using System;
    using System.Collections.Generic;

    using AssignerLib;

    using DisplayStrings;

    using NetworkTypes;
    using NetworkTypes.TimecodeLib;

    /// <summary>
    /// Class to conslidate handling of display strings for ValueEventArgs.
    /// </summary>
    public class ValueDisplayStringGenerator : IDisposable
    {
        /// <summary>
        /// These sets are static and shared by every generator. A set holds a control once, however
        /// many generators register it.
        /// </summary>
        private static readonly HashSet<AssignerControl> RegisteredControls = new HashSet<AssignerControl>();
        private static readonly object RegisteredControlsLock = new object();
        private static readonly HashSet<AssignerControl> ChannelNameControls = new HashSet<AssignerControl>();
        private static readonly object ChannelNameControlsLock = new object();
        private readonly bool usingChannelNameOption;
        private readonly AssignerControl control;
        private bool disposed;

        /// <summary>
        /// Runs once, before first use of the class. Every later display string change then
        /// refreshes all registered controls.
        /// </summary>
        static ValueDisplayStringGenerator()
        {
            RealValueEventArgsDisplayStringExtension.RegisterDisplayStringChangedCallback(RefreshAllDisplays);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueDisplayStringGenerator"/> class.
        /// </summary>
        /// <param name="control">The control whose display is refreshed when display strings change.</param>
        /// <param name="usingChannelNameOption">the ChannelNameOption string regeneration boolean.</param>
        public ValueDisplayStringGenerator(AssignerControl control, bool usingChannelNameOption = false)
        {
            // With no control there is nothing to refresh, so nothing is registered and the fields
            // keep their defaults.
            if (control == null)
            {
                return;
            }

            this.control = control;
            lock (ValueDisplayStringGenerator.RegisteredControlsLock)
            {
                ValueDisplayStringGenerator.RegisteredControls.Add(control);
            }

            this.usingChannelNameOption = usingChannelNameOption;
            // Only controls that ask for channel name regeneration are added to the second set.
            // ChannelNameDisplayStringChanged refreshes just that set.
            if (this.usingChannelNameOption)
            {
                lock (ValueDisplayStringGenerator.ChannelNameControlsLock)
                {
                    ValueDisplayStringGenerator.ChannelNameControls.Add(control);
                }
            }
        }

        /// <summary>
        /// Method to return an appropriate display string for the supplied ValueEventArgs.
        /// </summary>
        /// <param name="valueEventArgs">The Processed valueEventArgs to display.</param>
        /// <param name="prepareEventArgs">The InterimValueEvent with states/timings etc that describe how the valueEventArgs should be displayed.</param>
        /// <param name="desiredMaxChars">The maximum number of characters that will be displayed.</param>
        /// <param name="displaySuitableForInputDesired">Whether the current set of border characters will be used to indicate that the display can be used as overall input.</param>
        /// <returns>App appropriate display string for the supplied ValueEventArgs.</returns>
        public string FullDisplayString(ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, bool displaySuitableForInputDesired = false)
        {
            return this.BuildValueDisplayString(valueEventArgs, prepareEventArgs, desiredMaxChars, displaySuitableForInputDesired).ToString();
        }

        /// <summary>
        /// Method to build an appropriate display string for the supplied ValueEventArgs within a container.
        /// </summary>
        /// <param name="valueEventArgs">The Processed valueEventArgs to display.</param>
        /// <param name="prepareEventArgs">The InterimValueEvent with states/timings etc that describe how the valueEventArgs should be displayed.</param>
        /// <param name="desiredMaxChars">The maximum number of characters that will be displayed.</param>
        /// <param name="displaySuitableForInputDesired">Whether the current set of border characters will be used to indicate that the display can be used as overall input.</param>
        /// <returns>App appropriate display string for the supplied ValueEventArgs.</returns>
        public ValueDisplayText BuildValueDisplayString(ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, bool displaySuitableForInputDesired = false)
        {
            // With no prepare args there are no validity or display mode rules, so the value's own
            // display string is used.
            if (prepareEventArgs == null)
            {
                return new ValueDisplayText(valueEventArgs.ToDisplayString());
            }

            // Output that is not valid shows blank text rather than a stale or wrong value. This
            // check must come before the type checks.
            if (prepareEventArgs.OutputValid != OutputValidity.Valid)
            {
                return new ValueDisplayText(string.Empty);
            }

            if (valueEventArgs is RealValueEventArgs && prepareEventArgs is RealPrepareEventArgs)
            {
                // Bulb displays of real values use the plain value string instead of the formatted
                // numeric one.
                if (prepareEventArgs.DisplayAs == DisplayAs.Bulb)
                {
                    return new ValueDisplayText(valueEventArgs.ToDisplayString());
                }

                return (valueEventArgs as RealValueEventArgs).RealDisplayString(prepareEventArgs as RealPrepareEventArgs, desiredMaxChars, displaySuitableForInputDesired);
            }

            // Channel name regeneration is used only when this generator was created with the
            // option. This check comes before the general name case.
            if (this.usingChannelNameOption && valueEventArgs is ChannelNameOptionDisplayValueEventArgs)
            {
                var displayText = ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString((ChannelNameOptionDisplayValueEventArgs)valueEventArgs);
                var shortname = displayText;
                return new NameValueDisplayText(displayText, shortname) { FormatComponent = (valueEventArgs as ChannelNameOptionDisplayValueEventArgs).FormatCompString };
            }

            if (valueEventArgs is NameDisplayValueEventArgs)
            {
                var nameDisplayValue = valueEventArgs as NameDisplayValueEventArgs;
                return new NameValueDisplayText(nameDisplayValue.LongName, nameDisplayValue.ShortName) { FormatComponent = nameDisplayValue.FormatCompString };
            }

            if (valueEventArgs is BusFeedValueEventArgs)
            {
                return new ValueDisplayText(BusFeedPointNames.FullDisplayName((valueEventArgs as BusFeedValueEventArgs).BusFeedValue));
            }

            if (valueEventArgs is TimecodeValueEventArgs)
            {
                return new ValueDisplayText((valueEventArgs as TimecodeValueEventArgs).Timecode.ToString());
            }

            if (valueEventArgs is StringListValueEventArgs)
            {
                var stringListValueEventArgs = valueEventArgs as StringListValueEventArgs;

                // Picks the longest string that fits the character limit. With no limit, it picks
                // the longest string.
                var candidateString = desiredMaxChars.HasValue
                               ? stringListValueEventArgs.StringNotLongerThan(desiredMaxChars.Value)
                               : stringListValueEventArgs.LongestString();

                // If no string fits the limit, the longest one is used, even though it may exceed
                // desiredMaxChars.
                if (candidateString.Length == 0)
                {
                    candidateString = stringListValueEventArgs.LongestString();
                }

                return new ValueDisplayText(candidateString);
            }

            if (valueEventArgs is EnumValueEventArgs<SyncSource>)
            {
                return new ValueDisplayText((valueEventArgs as EnumValueEventArgs<SyncSource>).EnumValue.FullDisplayName());
            }

            if (valueEventArgs is EnumValueEventArgs<NetworkTypes.IODevice.AesOutputPairSettings.ClockSelection>)
            {
                return new ValueDisplayText((valueEventArgs as EnumValueEventArgs<NetworkTypes.IODevice.AesOutputPairSettings.ClockSelection>).EnumValue.FullDisplayName());
            }

            if (valueEventArgs is EnumValueEventArgs<NetworkTypes.IODevice.AesOutputPairSettings.Rate>)
            {
                return new ValueDisplayText((valueEventArgs as EnumValueEventArgs<NetworkTypes.IODevice.AesOutputPairSettings.Rate>).EnumValue.FullDisplayName());
            }

            if (valueEventArgs is EffectsRackDspUsageValueEventArgs)
            {
                return (valueEventArgs as EffectsRackDspUsageValueEventArgs).PercentageDspUsed.PercentDisplayString();
            }

            if (valueEventArgs is DawLedRingValueEventArgs)
            {
                return new ValueDisplayText((valueEventArgs as DawLedRingValueEventArgs).DawLedRingDisplayString(desiredMaxChars));
            }

            // Any other args type falls back to its own display string.
            return new ValueDisplayText(valueEventArgs.ToDisplayString());
        }

        /// <summary>
        /// Method to refresh the displays of all registered controls.
        /// </summary>
        /// <param name="sender">The object calling the callback.</param>
        /// <param name="e">EventArgs tailing the callback.</param>
        private static void RefreshAllDisplays(object sender, EventArgs e)
        {
            // The lock is held while refreshing, so registration and disposal on other threads
            // wait until every control has refreshed. RefreshDisplay must not register or dispose
            // generators, because the set is being enumerated.
            lock (ValueDisplayStringGenerator.RegisteredControlsLock)
            {
                foreach (var registeredControl in ValueDisplayStringGenerator.RegisteredControls)
                {
                    registeredControl.RefreshDisplay();
                }
            }
        }

        /// <summary>
        /// Method to refresh the displays of all controls using the channel name option.
        /// </summary>
        public static void ChannelNameDisplayStringChanged()
        {
            // Uses a separate lock, so refreshing channel name controls does not block the general
            // registration set.
            lock (ValueDisplayStringGenerator.ChannelNameControlsLock)
            {
                foreach (var registeredControl in ValueDisplayStringGenerator.ChannelNameControls)
                {
                    registeredControl.RefreshDisplay();
                }
            }
        }

        /// <summary>
        /// Method to enable the dispose pattern on this class and its derivatives.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method to enable the dispose pattern on this class and its derivatives.
        /// </summary>
        /// <param name="disposing">Bool indicating whether disposal of managed resources should occur.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Removal is by control. Disposing any generator for a control unregisters
                    // that control for every generator that shares it.
                    lock (ValueDisplayStringGenerator.RegisteredControlsLock)
                    {
                        ValueDisplayStringGenerator.RegisteredControls.Remove(this.control);
                    }

                    // The control is removed from the channel name set even if it was never added;
                    // removing a missing item has no effect.
                    lock (ValueDisplayStringGenerator.ChannelNameControlsLock)
                    {
                        ValueDisplayStringGenerator.ChannelNameControls.Remove(this.control);
                    }
                }

                // Set only once disposal work is done, so repeated Dispose calls do nothing.
                this.disposed = true;
            }
        }
    }
}
