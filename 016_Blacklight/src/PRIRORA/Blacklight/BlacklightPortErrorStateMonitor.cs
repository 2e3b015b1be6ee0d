using System;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Monitors error state of a Blacklight port unit.
    /// </summary>
    public class BlacklightPortErrorStateMonitor
    {
        /// <summary>
        /// LockErrorState is the OR of the two component flags and is recomputed whenever either of
        /// them changes.
        /// </summary>
        private bool _lockErrorState;
        private bool _lockStatusRedundancyPairErrorState;
        private bool _lockConfiguredErrorState;
        private readonly BlacklightPortDriver _blacklightPortDriver;
        private EventHandler _lockErrorStateChanged;

        public BlacklightPortErrorStateMonitor(BlacklightPortDriver blacklightPortDriver)
        {
            _blacklightPortDriver = blacklightPortDriver;
        }

        protected BlacklightPortDriver BlacklightPortDriver => _blacklightPortDriver;

        /// <summary>
        /// Indicates whether port locked error state is active.
        /// </summary>
        public bool LockErrorState
        {
            get => _lockErrorState;

            private set
            {
                // Assigning an unchanged value raises no event, so listeners see only real
                // transitions.
                if (_lockErrorState == value)
                {
                    return;
                }

                _lockErrorState = value;

                OnLockErrorStateChanged();
            }
        }

        /// <summary>
        /// Indicates whether locked state mismatch with redundancy pair opposite info is active.
        /// </summary>
        public bool LockStatusRedundancyPairErrorState
        {
            get => _lockStatusRedundancyPairErrorState;
            set
            {
                if (_lockStatusRedundancyPairErrorState == value)
                {
                    return;
                }

                _lockStatusRedundancyPairErrorState = value;

                UpdateLockErrorState();
            }
        }

        /// <summary>
        /// Indicates whether locked state mismatch with configured info is active.
        /// </summary>
        public bool LockConfiguredErrorState
        {
            get => _lockConfiguredErrorState;
            set
            {
                if (_lockConfiguredErrorState == value)
                {
                    return;
                }

                _lockConfiguredErrorState = value;
                UpdateLockErrorState();
            }
        }

        private void UpdateLockErrorState()
        {
            LockErrorState = LockConfiguredErrorState || LockStatusRedundancyPairErrorState;
        }


        /// <summary>
        /// Updates locked error state flag based on device type.
        /// </summary>
        /// <param name="configuredDeviceType">The MCU device type.</param>
        public void UpdateLockConfiguredErrorState(BlacklightDeviceType configuredDeviceType)
        {
            // An error occurs when the lock state contradicts the configuration: an unconfigured
            // port that is locked, or a configured port that is not locked.
            LockConfiguredErrorState = configuredDeviceType == BlacklightDeviceType.NoDevice
                ? BlacklightPortDriver.LockStatus == PortLock.Locked
                : BlacklightPortDriver.LockStatus != PortLock.Locked;
        }

        /// <summary>
        /// Triggered, when <see cref="LockErrorState"/> was changed.
        /// </summary>
        public event EventHandler LockErrorStateChanged
        {
            add { _lockErrorStateChanged += value; }
            remove { _lockErrorStateChanged -= value; }
        }

        protected virtual void OnLockErrorStateChanged()
        {
            _lockErrorStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
