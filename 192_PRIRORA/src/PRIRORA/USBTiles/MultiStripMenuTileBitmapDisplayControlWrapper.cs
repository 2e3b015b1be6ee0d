/*
 * Lets several strips share one menu tile display, with the strip that currently has the most to
 * show taking the screen. Each strip gets a StripWrapperControl that records its last button
 * labels, fp label and prepare data, and only the active strip passes these on to the wrapped
 * control. When an inactive strip gains content, or the active strip loses it, ChooseActiveStrip
 * picks a strip again, and switching replays the new strip's stored values over whatever the
 * previous strip left on screen. A value reported as moved activates its strip at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.DeviceManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles {
    public class MultiStripMenuTileBitmapDisplayControlWrapper {
        private static readonly Severity.SeverityTraceSource traceSource =
            new Severity.SeverityTraceSource(nameof(MultiStripMenuTileBitmapDisplayControlWrapper), SourceLevels.Warning);
        // wraps one menu bitmap display control so that several strips can share it.
        // the strip which most recently has something to show wins the display.

        // act as an IMenuTileBitmapDisplayControl for each of the separate strips.
        private readonly StripWrapperControl[] stripWrapperControls;

        // the control which does the drawing
        private readonly IMenuTileBitmapDisplayControl wrappedMenuTileBitmapControl;
        // the strip being displayed
        private StripWrapperControl activeStripControl;

        /// <summary>
        /// Empty placeholders replayed for anything a strip has never received, so the previous
        /// strip's text is overwritten; they count as empty under IsValueEmpty and
        /// IsPrepareDataEmpty.
        /// </summary>
        private static readonly TextValueEventArgs prevTextVal = new TextValueEventArgs(string.Empty);
        private static readonly PrepareEventArgs prevPrepData = new PrepareEventArgs { InputValid = InputValidity.Ok, OutputValid = OutputValidity.Ok, Legends = new[] { string.Empty } };

        /// <summary>
        /// numStrips must be at least one: with zero the array is empty and reading element 0
        /// throws IndexOutOfRangeException.
        /// </summary>
        public MultiStripMenuTileBitmapDisplayControlWrapper(int numStrips, IMenuTileBitmapDisplayControl wrappedMenuTileBitmapControl) {
            this.wrappedMenuTileBitmapControl = wrappedMenuTileBitmapControl;
            stripWrapperControls = new StripWrapperControl[numStrips];

            for (int i = 0; i < numStrips; i++) {
                stripWrapperControls[i] = new StripWrapperControl(this);
            }
            // Assigned directly, so nothing is replayed to the wrapped control at construction.
            ActiveStripControl = stripWrapperControls[0];
        }

        private IMenuTileBitmapDisplayControl WrappedMenuTileBitmapControl => wrappedMenuTileBitmapControl;

        private StripWrapperControl ActiveStripControl { get => activeStripControl; set => activeStripControl = value; }

        /// <summary>
        /// An out-of-range strip is logged and given the wrapped control itself, which then
        /// bypasses strip switching.
        /// </summary>
        public IMenuTileBitmapDisplayControl GetStripWrapperControl(int strip) {
            if (strip < 0 || strip >= stripWrapperControls.Length) {
                traceSource.TraceEvent(TraceEventType.Error, 0, "GetStripWrapperControl passed invalid strip {0}", strip);
                return WrappedMenuTileBitmapControl;
            }

            return stripWrapperControls[strip];
        }

        /// <summary>
        /// Replays only when the active strip actually changes, pushing all stored labels and
        /// prepare data to the wrapped control.
        /// </summary>
        private void Activate(StripWrapperControl strip) {
            if (ActiveStripControl != strip) {
                ActiveStripControl = strip;
                ActiveStripControl.ReplayTo(WrappedMenuTileBitmapControl);
            }
        }

        // determines which strip to display.
        private void ChooseActiveStrip() {
            StripWrapperControl[] strips = stripWrapperControls;
            // first choice is a strip with a legend or a button label
            StripWrapperControl chosenStrip = null;
            // The loop stops at the first match, so among strips with a legend or button label the
            // lowest index wins.
            for (int i = 0; chosenStrip == null && i < (strips.Length); i++) {
                StripWrapperControl strip = strips[i];
                if (strip.HasPrepareData() || strip.HasButtonLabel()) {
                    chosenStrip = strip;
                }
            }
            
            // then a strip with an fp label
            if (chosenStrip == null) {
                for (int i = 0; chosenStrip == null && i < (strips.Length); i++) {
                    StripWrapperControl strip = strips[i];
                    if (strip.HasFPLabel()) {
                        chosenStrip = strip;
                    }
                }
            }
            
            // With no strip holding any content, display falls back to strip 0.
            if (chosenStrip == null) {
                // we have no menu results to display. 
                chosenStrip = strips[0];
            }

            if (chosenStrip != ActiveStripControl) {
                Activate(chosenStrip);
            }
        }


        // passes its calls on to the wrapped control while it is the active strip
        private class StripWrapperControl : IMenuTileBitmapDisplayControl, IDisplaysLegendOrValue {
            /// <summary>
            /// Per-strip record of the most recent values, used for activation decisions and for
            /// replay.
            /// </summary>
            private readonly MultiStripMenuTileBitmapDisplayControlWrapper owner;
            private ValueEventArgs lastFPLabel;
            private PrepareEventArgs lastPrepareData;
            private readonly Dictionary<FPButtonLabelAssignerControl.Location, ValueEventArgs> lastButtonLabels = new Dictionary<FPButtonLabelAssignerControl.Location, ValueEventArgs>();
            /// <summary>
            /// Guards only the button label dictionary, which is read and written from several
            /// methods.
            /// </summary>
            private readonly object buttonLabelsLock = new object();

            public StripWrapperControl(MultiStripMenuTileBitmapDisplayControlWrapper owner) {
                this.owner = owner;
            }

            /// <summary>
            /// Emptiness of the new value is computed before it is stored; a location with no entry
            /// yet counts as previously empty.
            /// </summary>
            void IMenuTileBitmapDisplayControl.DisplayButtonLabel(FPButtonLabelAssignerControl.Location location, ValueEventArgs args) {
                bool previousEmpty;
                bool newEmpty = IsValueEmpty(args);
                lock (buttonLabelsLock) {
                    previousEmpty = !lastButtonLabels.TryGetValue(location, out ValueEventArgs previous) || IsValueEmpty(previous);
                    lastButtonLabels[location] = args;
                }
                // The active strip forwards and reselects only if it just lost content; an
                // inactive strip reselects only when it goes from empty to non-empty. For example,
                // if strip 0 shows only an fp label and inactive strip 1 gets a non-empty button
                // label, strip 1 is chosen, because button labels outrank fp labels.
                if (IsActive()) {
                    owner.WrappedMenuTileBitmapControl.DisplayButtonLabel(location, args);
                    if (!(previousEmpty) & (newEmpty)) {
                        owner.ChooseActiveStrip();
                    }
                } else {
                    if ((previousEmpty) && !(newEmpty)) {
                        owner.ChooseActiveStrip();
                    }
                }
            }

            /// <summary>
            /// Same forward-and-reselect rule as DisplayButtonLabel, applied to the fp label.
            /// </summary>
            void IMenuTileBitmapDisplayControl.DisplayFPLabel(ValueEventArgs args) {
                bool previousEmpty = IsValueEmpty(lastFPLabel);
                bool newEmpty = IsValueEmpty(args);
                lastFPLabel = args;
                if (IsActive()) {
                    owner.WrappedMenuTileBitmapControl.DisplayFPLabel(args);
                    if (!(previousEmpty) & (newEmpty)) {
                        owner.ChooseActiveStrip();
                    }
                } else {
                    if ((previousEmpty) && !(newEmpty)) {
                        owner.ChooseActiveStrip();
                    }
                }
            }

            /// <summary>
            /// Same rule again, using legend emptiness for the prepare data.
            /// </summary>
            void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs args) {
                bool previousEmpty = IsPrepareDataEmpty(lastPrepareData);
                bool newEmpty = IsPrepareDataEmpty(args);
                lastPrepareData = args;
                if (IsActive()) {
                    owner.WrappedMenuTileBitmapControl.DisplayPrepareData(args);
                    if (!(previousEmpty) & (newEmpty)) {
                        owner.ChooseActiveStrip();
                    }
                } else {
                    if ((previousEmpty) && !(newEmpty)) {
                        owner.ChooseActiveStrip();
                    }
                }
            }

            /// <summary>
            /// The value is forwarded even when this strip is inactive and not moved; only a move
            /// makes this strip the active one first.
            /// </summary>
            void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator generator, ValueEventArgs value, PrepareEventArgs prepareData, bool moved) {
                if (moved) {
                    owner.Activate(this);
                }
                owner.WrappedMenuTileBitmapControl.DisplayValue(generator, value, prepareData, moved);
            }

            // only the currently displayed strip passes its calls on
            private bool IsActive() {
                return owner.ActiveStripControl == this;
            }

            /// <summary>
            /// Null, empty text, a null or empty list, or a list whose first entry is empty all
            /// count as empty; any other argument type counts as having content. A list of "" then
            /// "X" is empty because only the first entry is checked.
            /// </summary>
            private bool IsValueEmpty(ValueEventArgs args) {
                bool valNotDisplayed = false;
                if (args == null) {
                    valNotDisplayed = true;
                } else {
                    if (args is TextValueEventArgs txtValueVal) {
                        if (string.IsNullOrEmpty(txtValueVal.TxtValue)) {
                            valNotDisplayed = true;
                        }
                    } else if (args is StringListValueEventArgs strLstVal) {
                        if ((strLstVal.StringListValue == null) || (strLstVal.StringListValue.Count == 0) || string.IsNullOrEmpty(strLstVal.StringListValue[0])) {
                            valNotDisplayed = true;
                        }
                    }
                }

                return valNotDisplayed;
            }

            private bool IsPrepareDataEmpty(PrepareEventArgs args) {
                // Empty when there are no legends or the first legend is null or empty.
                return (args == null) || (args.Legends == null) || (args.Legends.Length == 0) || string.IsNullOrEmpty(args.Legends[0]);
            }

            //#######################################################################################
            // methods for checking whether this strip has something to display
            //#######################################################################################

            public bool HasButtonLabel() {
                // True if any stored location holds a non-empty label.
                lock (buttonLabelsLock) {
                    foreach (ValueEventArgs val in lastButtonLabels.Values) {
                        if (!IsValueEmpty(val)) {
                            return true;
                        }
                    }
                }
                return false;
            }

            public bool HasFPLabel() {
                return !(IsValueEmpty(lastFPLabel));
            }

            public bool HasPrepareData() {
                return !(IsPrepareDataEmpty(lastPrepareData));
            }

            // called when this strip is being activated, to send its most recent values to the wrapped control
            public void ReplayTo(IMenuTileBitmapDisplayControl control) {
                // Covers every Location value, sending the placeholder for locations never
                // received so the wrapped control clears them; the lock is held only while
                // reading, not during the call out.
                foreach (FPButtonLabelAssignerControl.Location location in (FPButtonLabelAssignerControl.Location[])Enum.GetValues(typeof(FPButtonLabelAssignerControl.Location))) {
                    ValueEventArgs lblVal;
                    lock (buttonLabelsLock) {
                        lblVal = DictionaryHelperFunctions.TryGetValueOrDefault(lastButtonLabels, location, prevTextVal);
                    }
                    control.DisplayButtonLabel(location, lblVal);
                }
                control.DisplayFPLabel(lastFPLabel ?? prevTextVal);
                control.DisplayPrepareData(lastPrepareData ?? prevPrepData);
            }
        }
    }
}
