/*
 * Converts a device classification string and a device view model into the capabilities text shown
 * for that device. SDP devices get a channel count. Classifications in the table get a fixed text
 * chosen by sample rate. Any other classification gets an empty string.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.IOSetup.PhysicalDevicesConfiguration
{

    public class DeviceClassificationToCapabilitiesConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shared instance, so bindings can reference the converter without creating one; the
        /// converter keeps no per-instance state.
        /// </summary>
        public static DeviceClassificationToCapabilitiesConverter Instance { get; } = new DeviceClassificationToCapabilitiesConverter();

        /// <summary>
        /// Nested dictionary telling us for each supported device classification the text to display depending on the current sample rate
        /// </summary>
        private static readonly Dictionary<string, Dictionary<SampleRate, string>> s_ioCapabilitiesPerDeviceClassification = new Dictionary<string, Dictionary<SampleRate, string>>()
        {
            { "DanteHC", 
                new Dictionary<SampleRate, string>() 
                { { SampleRate.Default, "512 INS | 512 OUTS" } }
            },
            { "Dante HC SRC",
                new Dictionary<SampleRate, string>() 
                { { SampleRate.Default, "256 INS | 256 OUTS" } }
            },
            { "8 I/O Dante Stage Box",
                new Dictionary<SampleRate, string>()
                { { SampleRate.Default, "8 Mic/Line INS | 8 Line OUTS" } }
            },
            { "16 In Dante Stage Box",
                new Dictionary<SampleRate, string>()
                { { SampleRate.Default, "16 Mic/Line INS" } }
            },
            { "MADI Bridge",
                new Dictionary<SampleRate, string>()
                { { SampleRate.Default, "64 INS | 64 OUTS" } }
            },
            { "A16.D16",
                new Dictionary<SampleRate, string>() 
                { { SampleRate.Default, "16 Line & 16 AES INS | 16 Line & 16 AES OUTS" } }
            },
            { "A32",
              new Dictionary<SampleRate, string>() 
              { { SampleRate.Default, "32 Line INS | 32 Line OUTS" } }
            },
            { "D64",
              new Dictionary<SampleRate, string>() 
              { { SampleRate.Default, "64 AES INS | 64 AES OUTS" }, { SampleRate.DoubleRate, "32 AES INS | 32 AES OUTS" } }
            },
            { "GPIO32",
              new Dictionary<SampleRate, string>() 
              { { SampleRate.Default, "32 GPIO INS | 32 GPIO OUTS" } }
            },
            { "SB 32.24",
              new Dictionary<SampleRate, string>()
              { { SampleRate.Default, "32 M/L & 8 AES INS | 16 Line 8 AES OUTS" } }
            },
            { "SB 16.12",
              new Dictionary<SampleRate, string>()
              { { SampleRate.Default, "16 M/L & 4 AES INS | 8 Line 4 AES OUTS" } }
            }
        };

        #region IMultiValueConverter and co.

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //DependencyProperty.UnsetValue means invalid for the active binding

            if (values.Length != 2)
            {
                // The binding must supply exactly two values, the classification at index 0 and
                // the device view model at index 1.
                return DependencyProperty.UnsetValue;
            }

            // A missing or non-string classification also yields UnsetValue.
            var deviceClassification = values[0] as string;

            if (deviceClassification == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // An SDP device is checked before the table, so it shows its session channel count
            // whatever its classification; for example, 8 channels gives "8 CHANNELS".
            var sdpDeviceViewModel = values[1] as SdpDeviceViewModel;

            if (sdpDeviceViewModel != null)
            {
                return sdpDeviceViewModel.SessionNumChannels + " CHANNELS";
            }

            if (s_ioCapabilitiesPerDeviceClassification.ContainsKey(deviceClassification))
            {
                // Default is the fallback rate, and every inner table has a Default entry, so the
                // lookup below cannot miss.
                var sampleRate = SampleRate.Default;

                var danteDeviceViewModel = values[1] as DanteDeviceViewModel;

                if (danteDeviceViewModel != null)
                {
                    var danteDeviceSampleRate = danteDeviceViewModel.SampleRate.Value;

                    // Only a rate listed for this classification replaces Default: a D64 at
                    // DoubleRate shows "32 AES INS | 32 AES OUTS", while an A32 at DoubleRate
                    // keeps its Default text.
                    if (s_ioCapabilitiesPerDeviceClassification[deviceClassification].ContainsKey(danteDeviceSampleRate))
                    {
                        sampleRate = danteDeviceSampleRate;
                    }
                }

                return s_ioCapabilitiesPerDeviceClassification[deviceClassification][sampleRate];
            }

            // Unknown classifications yield an empty string rather than UnsetValue, so the binding
            // shows blank text instead of using its fallback value.
            return string.Empty;
        }

        /// <summary>
        /// Bindings that try to write back through this converter receive null instead of source
        /// values.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            //No backward conversion needed
            return null;
        }

        #endregion
    }
}
