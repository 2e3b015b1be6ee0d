/*
 * Maps an automation state to a brush from the application's resources, in one of three flavours
 * chosen per instance: a gradient background fill, a solid colour derived from that fill, or a
 * text foreground brush. The static constructor creates the three shared instances and resolves
 * every resource key once into per-flavour lookup tables. Convert then only remaps the state
 * according to the parameter and looks it up. Missing resources are traced and leave that state
 * out, so converting it later gives UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using PRIRORA.DisplayUtils.DynamicAutomation;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils {
    public class UiAutomationStateToBrushConverter : UiAutomationStateConverter, IValueConverter {
        /// <summary>
        /// Selects which lookup table an instance reads from.
        /// </summary>
        private enum BrushType {
            BgndFill,
            TextFgnd,
            SolidColour
        }

        private static SeverityTraceSource s_trace = new SeverityTraceSource("UiAutomationStateToBrushConverter");

        /// <summary>
        /// One table per BrushType, filled only in the static constructor and read by Convert.
        /// </summary>
        private static readonly Dictionary<BrushType, Dictionary<UiAutomationState, Brush>>
            s_autoStateToBrushDictionary = new Dictionary<BrushType, Dictionary<UiAutomationState, Brush>>();

        /// <summary>
        /// Resource keys for the background fills; each brush found also yields the SolidColour
        /// entry for the same state.
        /// </summary>
        private static readonly Dictionary<UiAutomationState, string>
            s_bgndFillResourceKeysByUiAutomationState = new Dictionary<UiAutomationState, string> {
                {UiAutomationState.Off, BroadcastFills.TransparentKey},
                {UiAutomationState.ReadyToWrite, BroadcastFills.GrassGreenKey},
                {UiAutomationState.InWrite, BroadcastFills.RedKey},
                {UiAutomationState.Protect, BroadcastFills.PurpleKey},
                {UiAutomationState.ProtectWithBlockedWrites, BroadcastFills.OrangeKey},
                {UiAutomationState.Safe, BroadcastFills.BlueKey}
            };

        /// <summary>
        /// Resource keys for text foreground brushes; every state except Off shares one key.
        /// </summary>
        private static readonly Dictionary<UiAutomationState, string>
            s_fgndBrushResourceKeysByUiAutomationState = new Dictionary<UiAutomationState, string> {
                {UiAutomationState.Off, "StandardForegroundTextBrush"},
                {UiAutomationState.ReadyToWrite, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.InWrite, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.Protect, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.ProtectWithBlockedWrites, "SolidBrush.MediumDarkGrey"},
                {UiAutomationState.Safe, "SolidBrush.MediumDarkGrey"}
            };

        /// <summary>
        /// Fixed at construction; the three public instances differ only in this value.
        /// </summary>
        private readonly BrushType m_brushType;

        /// <summary>
        /// Field initializers run before this body, so the tables and key maps already exist here.
        /// Resources are looked up once, on first use of the type, through Application.Current, so
        /// brushes added to resources afterwards are not seen.
        /// </summary>
        static UiAutomationStateToBrushConverter() {
            FgndLabelInstance = new UiAutomationStateToBrushConverter(BrushType.TextFgnd);
            BgndFillInstance = new UiAutomationStateToBrushConverter(BrushType.BgndFill);
            SolidColourInstance = new UiAutomationStateToBrushConverter(BrushType.SolidColour);

            // Creates one empty table per BrushType before the loops below add to them.
            foreach (BrushType brushType in Enum.GetValues(typeof(BrushType))) {
                s_autoStateToBrushDictionary.Add(brushType, new Dictionary<UiAutomationState, Brush>());
            }

            foreach (KeyValuePair<UiAutomationState, string> kvp in s_bgndFillResourceKeysByUiAutomationState) {
                LinearGradientBrush fillBrush;
                // Only a LinearGradientBrush is accepted for fills; a resource of another brush
                // type counts as missing for both BgndFill and SolidColour.
                if ((fillBrush = Application.Current.TryFindResource(kvp.Value) as LinearGradientBrush) != null) {
                    s_autoStateToBrushDictionary[BrushType.BgndFill]
                        .Add(kvp.Key, fillBrush);
                    s_autoStateToBrushDictionary[BrushType.SolidColour]
                        .Add(kvp.Key, BroadcastFills.ToSolidColourBrush(fillBrush));
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                                       0,
                                       "Cannot find Fill Brush resource " + kvp.Value);
                }
            }

            foreach (KeyValuePair<UiAutomationState, string> kvp in s_fgndBrushResourceKeysByUiAutomationState) {
                Brush fgndBrush;
                // Any Brush type is accepted for the text foreground.
                if ((fgndBrush = Application.Current.TryFindResource(kvp.Value) as Brush) != null) {
                    s_autoStateToBrushDictionary[BrushType.TextFgnd].Add(kvp.Key, fgndBrush);
                }
                else{
                    s_trace.TraceEvent(TraceEventType.Error,
                                       0,
                                       "Cannot find Brush resource " + kvp.Value);
                }
            }
        }

        /// <summary>
        /// Private, so the three static instances are the only ones.
        /// </summary>
        private UiAutomationStateToBrushConverter(BrushType brushType) {
            m_brushType = brushType;
        }

        public static UiAutomationStateToBrushConverter FgndLabelInstance { get; }

        public static UiAutomationStateToBrushConverter BgndFillInstance { get; }

        public static UiAutomationStateToBrushConverter SolidColourInstance { get; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is UiAutomationState) {
                UiAutomationState state = (UiAutomationState) value;
                // The protect check runs first, and since one string can match only one name, at
                // most one remapping applies. Example: Protect with parameter ShowProtectAsOff
                // becomes Off, so BgndFillInstance returns the fill stored under the transparent
                // key.
                if (ShowProtectAsOffAndInProtect(parameter, state)) {
                    state = UiAutomationState.Off;
                }

                if (ShowReadyAndSafeAsOffAndInReadyOrSafe(parameter, state)) {
                    state = UiAutomationState.Off;
                }

                // Fails when the state's resource was missing at type initialization or the state
                // has no key in the maps.
                if (s_autoStateToBrushDictionary[m_brushType].TryGetValue(state, out Brush brush)) {
                    return brush;
                }

                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                   0,
                                   string.Format(
                                       "UiAutomationStateToBrushConverter: cannot find brush for value {0} in {1} converter.",
                                       state,
                                       m_brushType));
                return DependencyProperty.UnsetValue;
            }

            // Null and values of other types take this path.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                               0,
                               "UiAutomationStateToBrushConverter: Cannot convert this input value to a brush.");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                               0,
                               "UiAutomationStateToBrushConverter: Cannot convert back.");
            // Returns null rather than UnsetValue.
            return null;
        }
        #endregion

        /// <summary>
        /// Converts through SolidColourInstance with the given parameter, and returns null when the
        /// result is UnsetValue rather than a Brush.
        /// </summary>
        public static Brush ConvertToSolidColour(UiAutomationState state,
                                                 string param = null) {
           return SolidColourInstance.Convert(state, typeof(object), param, CultureInfo.CurrentCulture) as Brush;
        }
    }
}
