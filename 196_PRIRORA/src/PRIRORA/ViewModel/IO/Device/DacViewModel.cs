/*
 * Wraps one DAC's name and gain settings as two editable child view models. Server settings pass
 * through ProcessSettingsFromServer, which shows only the fields that are marked as set. User
 * edits go back out as settings objects with a single field assigned, through
 * RequestChangeSettings. Build creates one view model per DAC entry in a range specification and
 * gives each one the route names entry at the same index.
 */
using System.Globalization;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    public sealed class DacViewModel : DeviceIOViewModel<DacSettings>, IIo
    {
        public NameViewModel Name { get; private set; }

        public GainViewModel Gain { get; private set; }

        public RouteNamesAssignerControlViewModel RouteNames { get; private set; }

        public void ApplyDefaultNamePrefix(string namePrefix)
        {
            // This replaces the default-name delegate that was set at creation. For example,
            // prefix "Ch" with Index 2 gives "Ch3" instead of "3".
            Name.GetDefaultValue = () => namePrefix + (Index + 1);
        }
        
        internal DacViewModel(int index, DacSettings initialSettings) : base(index)
        {
            // The children are created first because ProcessSettingsFromServer calls Display on
            // Name and Gain.
            CreateSettingViewModels();
            ProcessSettingsFromServer(initialSettings);
        }

        private void CreateSettingViewModels()
        {
            PRIRORA.UIFramework.ViewModel[] children =
            {
                Name = new NameViewModel
                {
                    RequestSetValue = OnRequestedName,
                    GetDefaultValue = DefaultName,
                    Legend = "Name",
                    LongLegend = "Name"
                },
                Gain = new GainViewModel
                {
                    RequestSetValue = OnRequestedGain,
                    Legend = "Gain",
                    LongLegend = "Gain"
                }
            };
            AddChildren(children);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Name = null;
                    Gain = null;
                    RouteNames = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        internal override bool ProcessSettingsFromServer(DacSettings settings)
        {
            // Name and Gain are updated independently, each only when its field is flagged as set,
            // so a gain-only report leaves the displayed name alone.
            if (!base.ProcessSettingsFromServer(settings)) return false;
            //Name

            if (settings.FieldIsSet(DacSettings.Fields.Name))
            {
                Name.Display(settings.Name);
            }

            if (settings.FieldIsSet(DacSettings.Fields.Gain))
            {
                Gain.Display(settings.Gain);
            }
            return true;
        }

        private void OnRequestedName(string newName)
        {
            RequestChangeSettings(new DacSettings
            {
                Name = newName
            });
        }

        private string DefaultName()
        {
            // The default is the 1-based index in invariant culture, so Index 0 gives "1".
            return (Index + 1).ToString(CultureInfo.InvariantCulture);
        }

        private void OnRequestedGain(double gain)
        {
            RequestChangeSettings(new DacSettings
            {
                Gain = gain
            });
        }

        /// <summary>
        /// Range specification for building a <see cref="DacViewModel"/>.
        /// </summary>
        public class DacRangeSpecification : RangeSpecification
        {
            /// <summary>
            /// The base gets the Dacs collection from the settings source as the per-DAC initial
            /// settings.
            /// </summary>
            public DacRangeSpecification(IHasDacSettings initialSettings) : base(initialSettings.Dacs)
            {
            }
        }

        public static DacViewModel[] Build(DacRangeSpecification rangeSpecification)
        {
            // RouteNames is set by the object initializer after the constructor has run, so it is
            // still null while the constructor processes the initial settings. RouteNames needs
            // one entry per DAC.
            return rangeSpecification.InitialSettings
                .Select((initialSettings, index) => new DacViewModel(index, initialSettings)
                {
                    RouteNames = rangeSpecification.RouteNames[index]
                })
                .ToArray();
        }
    }
}
