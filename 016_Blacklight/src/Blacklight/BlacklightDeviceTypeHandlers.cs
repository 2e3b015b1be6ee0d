/*
 * Collects every imported IHandlesBlacklightDeviceType into one shared lookup, keyed by the device
 * type each handler declares. It returns the handler for a requested type, or null when no
 * imported handler declares that type.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class BlacklightDeviceTypeHandlers
    {
        private readonly Dictionary<BlacklightDeviceType, IHandlesBlacklightDeviceType> _handledTypes;

        [ImportingConstructor]
        private BlacklightDeviceTypeHandlers([ImportMany] IEnumerable<IHandlesBlacklightDeviceType> handledTypes)
        {
            // ToDictionary throws ArgumentException if two handlers report the same
            // HandledDeviceType, so composing this part fails.
            _handledTypes = handledTypes.ToDictionary(ht => ht.HandledDeviceType, ht => ht);
        }

        public IHandlesBlacklightDeviceType GetDeviceTypeHandler(BlacklightDeviceType deviceType)
        {
            IHandlesBlacklightDeviceType deviceTypeHandler;

            if (_handledTypes.TryGetValue(deviceType, out deviceTypeHandler) == false)
            {
                return null;
            }

            return deviceTypeHandler;
        }
    }
}
