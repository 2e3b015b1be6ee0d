/*
 * Two base layers for per-device I/O view models. The non-generic class holds the zero-based index
 * and the SettingsChangeRequested event that carries outgoing changes. The generic class adds
 * typed handling for incoming server settings and RequestChangeSettings, which tags outgoing
 * settings with this index. Its nested RangeSpecification bundles the initial settings collection
 * with the route names and a start index that the derived Build methods use.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.IO.Device
{
    public abstract class DeviceIOViewModel : ServerStateViewModel
    {
        protected DeviceIOViewModel(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    SettingsChangeRequested = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The event is internal, so only code in this assembly subscribes. Dispose nulls it, which
        /// drops all subscribers.
        /// </summary>
        internal event EventHandler<DeviceIOSettingsValueEventArgs> SettingsChangeRequested;

        protected void OnSettingsChangeRequested(DeviceIOSettingsValueEventArgs args)
        {
            SettingsChangeRequested?.Invoke(this, args);
        }
    }

    public abstract class DeviceIOViewModel<TSettings> : DeviceIOViewModel
        where TSettings : class, IDeepCloneable, new()
    {
        protected DeviceIOViewModel(int index) : base(index)
        {
        }

        /// <summary>
        /// Sets VM value for the property of this type.
        /// </summary>
        internal virtual bool ProcessSettingsFromServer(TSettings settings)
        {
            // The base accepts every settings object. Derived overrides call this first and stop
            // if it returns false.
            return true;
        }

        protected void RequestChangeSettings(TSettings settings)
        {
            // The outgoing event carries this item's Index as SettingsIndex, so a receiver can
            // tell which device I/O the settings belong to.
            OnSettingsChangeRequested(new DeviceIOSettingsValueEventArgs
            {
                SettingsIndex = Index,
                Settings = settings
            });
        }

        /// <summary>
        /// Range specification set for a set of <typeparamref name="TSettings"/>.
        /// </summary>
        public class RangeSpecification
        {
            /// <summary>
            /// This is kept as an enumerable and read through InitialSettings, so each enumeration,
            /// such as each Build call, walks it again.
            /// </summary>
            private readonly System.Collections.Generic.IEnumerable<TSettings> initialSettings;
            private RouteNamesAssignerControlViewModel[] routeNames;
            private int startIndex;

            public RangeSpecification(System.Collections.Generic.IEnumerable<TSettings> initialSettings)
            {
                this.initialSettings = initialSettings;
            }

            internal System.Collections.Generic.IEnumerable<TSettings> InitialSettings => initialSettings;
            
            /// <summary>
            /// This is the index, not the 1-based index for
            /// Dante channel names and other platform resources.
            /// </summary>
            public int StartIndex
            {
                get => startIndex;
                set => startIndex = value;
            }

            /// <summary>
            /// Each entry corresponds to a position in InitialSettings. DAC builds use one entry
            /// per item and AES pair builds use two entries per item.
            /// </summary>
            internal RouteNamesAssignerControlViewModel[] RouteNames
            {
                get => routeNames;
                set => routeNames = value;
            }
        }
    }
}
