/*
 * Base for handlers that register themselves with the singleton container when constructed and
 * declare their handled classifications through DeviceClassificationAttribute on their type.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.ClientControl
{
    public abstract class ClassificationsHandler
    {
        public virtual IEnumerable< Classification > HandledClassifications
        {
            get
            {
                // GetType yields the concrete subclass even while the base constructor runs, so
                // that subclass's attributes supply the set.
                return GetType().GetAttributes<DeviceClassificationAttribute>(false).ToArray().Select(T => T.Classification);
            }
        }

        public abstract bool HandleClassificationAtIndex(Classification classification, int index);

        public abstract void ClearDeviceAtIndex(int index);

        protected ClassificationsHandler()
        {
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(this);
        }

    }
}
