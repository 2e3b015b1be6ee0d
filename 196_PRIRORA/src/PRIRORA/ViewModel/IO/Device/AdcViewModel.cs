/*
 * Presents each analogue input channel's settings as a set of editable child view models, and
 * converts between those children and partial AdcSettings messages. Build makes one view model per
 * initial settings entry, using the entry's list position as the channel index and attaching the
 * gain control and route names found at that same index. Each name or toggle edit sends a settings
 * object with only its own property assigned. Incoming settings update only the children whose
 * field flags are set. Disposal clears the child references before the base class disposes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    /// <summary>
    /// One view model per analogue input channel; the device's reported settings flow in through
    /// ProcessSettingsFromServer and operator edits flow out as partial AdcSettings requests.
    /// </summary>
    public sealed class AdcViewModel : DeviceIOViewModel<AdcSettings>, IIo, INotifyPropertyChanged
    {
        #region Sub-Types

        /// <summary>
        /// Adds a gain control array to the base range specification, which is built from the Adcs
        /// collection of the settings source. Build reads this array by channel index, so it needs
        /// at least one entry per initial settings entry.
        /// </summary>
        public class AdcRangeSpecification : RangeSpecification
        {
            /// <summary>
            /// Holds the array reference passed to the constructor; the array itself is not copied,
            /// so later changes to it are seen here.
            /// </summary>
            readonly SelectableRealAssignerControlData[] gains;

            public AdcRangeSpecification(IHasAdcSettings initialSettings, SelectableRealAssignerControlData[] gains)
                : base(initialSettings.Adcs)
            {
                this.gains = gains;
            }

            internal SelectableRealAssignerControlData[] Gains
            {
                get { return gains; }
            }
        }

        #endregion

        #region Construction & Initialization

        /// <summary>
        /// Private, so instances come only from Build. Build sets Gain and RouteNames in an object
        /// initializer, which runs after this constructor, so both are still null during the
        /// ProcessSettingsFromServer call below.
        /// </summary>
        AdcViewModel(int deviceIndex, AdcSettings initialSettings) : base(deviceIndex)
        {
            // Each child's RequestSetValue is bound to one handler below, so an operator edit on
            // that child turns into a request carrying a single field. Each property is assigned
            // as its argument is evaluated, so all seven are set before AddChildren registers
            // them.
            AddChildren(Name = new NameViewModel
                                   {
                                       RequestSetValue = DisplayName,
                                       GetDefaultValue = DefaultName,
                                       Legend = "Name"
                                   },
                        HighSensitivity = new BoolViewModel
                                              {
                                                  RequestSetValue = DisplayHighSensitivity,
                                                  Legend = "HiSn",
                                                  LongLegend = "High Gain Sensitivity"
                                              },
                        PhantomPower = new BoolViewModel
                                           {
                                               RequestSetValue = DisplayPhantomPower,
                                               Legend = "+48V",
                                               LongLegend = "Phantom Power"
                                           },
                        Attention = new BoolViewModel
                                        {
                                            RequestSetValue = DisplayAttention,
                                            Legend = "Att!",
                                            LongLegend = "Attention!"
                                        },
                        Pad = new BoolViewModel
                                  {
                                      RequestSetValue = DisplayPad,
                                      Legend = "Pad",
                                      LongLegend = "Pad"
                                  },
                        Filter = new BoolViewModel
                                     {
                                         RequestSetValue = DisplayFilter,
                                         Legend = "HPF",
                                         LongLegend = "High Pass Filter"
                                     },
                        Limiter = new BoolViewModel
                                      {
                                          RequestSetValue = DisplayLimiter,
                                          Legend = "Lim",
                                          LongLegend = "Limiter"
                                      });
            // Runs after the children exist, because ProcessSettingsFromServer writes straight into them; moving it
            // above AddChildren would dereference null properties.
            ProcessSettingsFromServer(initialSettings);
        }

        #endregion

        #region Instance Methods & Fields

        #region Public Instance Interface

        public NameViewModel Name { get; private set; }

        /// <summary>
        /// Not created by the constructor and not touched by ProcessSettingsFromServer; it is only
        /// assigned by Build from the range specification's Gains array.
        /// </summary>
        public SelectableRealAssignerControlData Gain { get; private set; }

        public BoolViewModel HighSensitivity { get; private set; }

        public BoolViewModel PhantomPower { get; private set; }

        public BoolViewModel Attention { get; private set; }

        public BoolViewModel Pad { get; private set; }

        public BoolViewModel Filter { get; private set; }

        public BoolViewModel Limiter { get; private set; }

        /// <summary>
        /// Assigned only by Build, from the range specification's RouteNames at this channel's
        /// index.
        /// </summary>
        public RouteNamesAssignerControlViewModel RouteNames { get; private set; }

        /// <summary>
        /// Sets the default text of the name field, based on the current channel number.
        /// </summary>
        /// <param name="namePrefix">
        /// The prefix -- quite likely 'Input' if this description is being used for an analogue input.
        /// </param>
        public void ApplyDefaultNamePrefix(string namePrefix) { Name.GetDefaultValue = () => namePrefix + (Index + 1); }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Assigns only Name on a fresh AdcSettings, so the request leaves every other channel
        /// setting unassigned.
        /// </summary>
        void DisplayName(string value) { RequestChangeSettings(new AdcSettings {Name = value}); }

        /// <summary>
        /// The fallback name is the one-based channel number, so index 0 gives "1".
        /// ApplyDefaultNamePrefix replaces this delegate; for example, prefix "Input" with index 3
        /// gives "Input4".
        /// </summary>
        string DefaultName() { return (Index + 1).ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// Like the other toggle handlers below, this assigns a single property of a new
        /// AdcSettings and passes it to RequestChangeSettings.
        /// </summary>
        void DisplayHighSensitivity(bool value) { RequestChangeSettings(new AdcSettings {HighSensitivity = value}); }

        void DisplayPhantomPower(bool value) { RequestChangeSettings(new AdcSettings {PhantomPower = value}); }

        void DisplayAttention(bool value) { RequestChangeSettings(new AdcSettings {Attention = value}); }

        void DisplayPad(bool value) { RequestChangeSettings(new AdcSettings {Pad = value}); }

        void DisplayFilter(bool value) { RequestChangeSettings(new AdcSettings {Filter = value}); }

        void DisplayLimiter(bool value) { RequestChangeSettings(new AdcSettings {Limiter = value}); }

        #endregion

        #region Internal Instance Interface

        /// <summary>
        /// When disposing explicitly, drops the references to every child control. The finally
        /// block makes sure base disposal still runs if anything in the try block throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Name = null;
                    Gain = null;
                    HighSensitivity = null;
                    PhantomPower = null;
                    Attention = null;
                    Pad = null;
                    Filter = null;
                    Limiter = null;
                    RouteNames = null;
                }
            }
            finally { base.Dispose(disposing); }
        }

        /// <returns>
        /// True unless the supplied settings are from the wrong channel. 
        /// </returns>
        internal override bool ProcessSettingsFromServer(AdcSettings value)
        {
            // The base check rejects settings meant for another channel; returning false here
            // leaves every child unchanged.
            if (!base.ProcessSettingsFromServer(value)) { return false; }
            // Each field is applied only when its flag is set, so a partial update changes just
            // the fields it carries and the other children keep their current display. Gain and
            // RouteNames are never updated here.
            if (value.FieldIsSet(AdcSettings.Fields.Name)) { Name.Display(value.Name); }
            if (value.FieldIsSet(AdcSettings.Fields.HighSensitivity))
            {
                HighSensitivity.Display(value.HighSensitivity);
            }
            if (value.FieldIsSet(AdcSettings.Fields.PhantomPower))
            {
                PhantomPower.Display(value.PhantomPower);
            }
            if (value.FieldIsSet(AdcSettings.Fields.Attention))
            {
                Attention.Display(value.Attention);
            }
            if (value.FieldIsSet(AdcSettings.Fields.Pad)) { Pad.Display(value.Pad); }
            if (value.FieldIsSet(AdcSettings.Fields.Filter)) { Filter.Display(value.Filter); }
            if (value.FieldIsSet(AdcSettings.Fields.Limiter)) { Limiter.Display(value.Limiter); }
            return true;
        }

        #endregion

        #region Class Interface

        /// <summary>
        /// Builds one view model per initial settings entry, using the entry's position as the
        /// channel index. Gains and RouteNames are read at that same index, so both must have at
        /// least as many entries as InitialSettings, or the lookup fails part-way through the
        /// array.
        /// </summary>
        public static AdcViewModel[] Build(AdcRangeSpecification adcRangeSpecification)
        {
            return adcRangeSpecification
                .InitialSettings
                .Select(
                    (initialSettings, index) =>
                    new AdcViewModel(index, initialSettings)
                        {
                            Gain = adcRangeSpecification.Gains[index],
                            RouteNames = adcRangeSpecification.RouteNames[index]
                        })
                .ToArray();
        }

        #endregion

        #endregion
    }
}
