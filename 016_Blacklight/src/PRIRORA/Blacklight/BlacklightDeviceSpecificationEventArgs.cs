/*
 * Event arguments that carry one BlacklightDeviceSpecification. It is fixed at construction
 * because the setter is private. No null check is made, so a null specification is stored as
 * given.
 */
using System;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Specifies device that has been inferred or calculated.
    /// </summary>
    public class BlacklightDeviceSpecificationEventArgs : EventArgs
    {
        private BlacklightDeviceSpecification blacklightDeviceSpecification;

        public BlacklightDeviceSpecificationEventArgs(BlacklightDeviceSpecification blacklightDeviceSpecification)
        {
            BlacklightDeviceSpecification = blacklightDeviceSpecification;
        }

        public BlacklightDeviceSpecification BlacklightDeviceSpecification
        {
            get => blacklightDeviceSpecification;
            private set => blacklightDeviceSpecification = value;
        }
    }
}
