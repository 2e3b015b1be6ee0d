namespace PRIRORA.DualDomainRouting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.IODevice;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Helps to detect configured dual domain devices
    /// </summary>
    public abstract class ConfiguredDeviceDetector
    {
        /// <summary>
        /// The device checkers
        /// </summary>
        private readonly IChecksDetectedDevices[] _devChecker;

        /// <summary>
        /// The validators
        /// </summary>
        private readonly HashSet<Predicate<DanteDeviceDriver>> _validators;

        /// <summary>
        /// The synchronized configured devices collection
        /// </summary>
        private readonly HashSet<DanteDeviceDriver> _syncConfiguredDevices = new HashSet<DanteDeviceDriver>();

        /// <summary>
        /// The provider
        /// </summary>
        private readonly IProvidesDualDomainDevices _provider;

        /// <summary>
        /// The handlers of the <see cref="DetectedConfiguredDevice"/> event
        /// </summary>
        private EventHandler<ConfiguredDualDomainDeviceEventArgs> _detectedConfiguredDevice;

        /// <summary>
        /// The handlers of the <see cref="DeviceConfigurationChanged"/> event
        /// </summary>
        private EventHandler<ConfiguredDualDomainDeviceEventArgs> _deviceConfigurationChanged;

        /// <summary>
        /// The handlers of the <see cref="PreConfiguredDeviceRemoved"/> event
        /// </summary>
        private EventHandler<DanteDeviceEventArgs> _preConfiguredDeviceRemoved;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguredDeviceDetector" /> class.
        /// </summary>
        /// <param name="dualDomainDevicesProvider">The dual domain devices configuration provider.</param>
        /// <param name="danteDevicesHost">The dante devices host.</param>
        /// <param name="deviceCheckers">The device checkers.</param>
        protected ConfiguredDeviceDetector(IProvidesDualDomainDevices dualDomainDevicesProvider, DanteDevicesHost danteDevicesHost, params IChecksDetectedDevices[] deviceCheckers)
        {
            // The asserts only report; if they do not throw, a null host fails at the cast below
            // and a null checker array fails on the first device check.
            PriroraAssert.Assert(dualDomainDevicesProvider != null, "dualDomainDevicesProvider != null");
            PriroraAssert.Assert(danteDevicesHost != null, "danteDevicesHost != null");
            PriroraAssert.Assert(deviceCheckers != null, "deviceCheckers != null");

            // The checker array is kept as passed, not copied, so later changes by the caller to
            // its elements are seen here.
            this._devChecker = deviceCheckers;
            this._provider = dualDomainDevicesProvider;
            this._validators = new HashSet<Predicate<DanteDeviceDriver>>();
            // Registered first so every device, in any subclass, must have a provider
            // configuration to stay valid; subclasses can only add stricter validators.
            this.AddDeviceDriverValidator(this.IsConfiguredDevice);
            // The cast assumes the Dante host is a DevicesHost; it throws InvalidCastException
            // otherwise.
            var hostedDevices = ((DevicesHost)danteDevicesHost).HostedDevices;
            // Subscribing in the base constructor means events can arrive before a subclass
            // constructor has finished.
            hostedDevices.HostedDeviceIntegrated += this.OnHostedDeviceIntegrated;
            hostedDevices.RemovedDevice += this.OnDeviceRemoved;
        }

        /// <summary>
        /// Gets the dual domain devices provider.
        /// </summary>
        /// <value>
        /// The dual domain devices provider.
        /// </value>
        protected IProvidesDualDomainDevices DualDomainDevicesProvider
        {
            get { return this._provider; }
        }

        /// <summary>
        /// Adds a device driver validator to be check in the valid device detection.  A <see cref="DanteDeviceDriver"/> that satisfies all validators will be considered valid by the detector.
        /// </summary>
        /// <param name="validator">The validator.</param>
        protected void AddDeviceDriverValidator(Predicate<DanteDeviceDriver> validator)
        {
            // A HashSet ignores adding the same delegate instance twice, and validators are never
            // removed for the life of the detector.
            this._validators.Add(validator);
        }

        /// <summary>
        /// Gets the configured devices.
        /// </summary>
        /// <value>
        /// The configured devices.
        /// </value>
        public HashSet<DanteDeviceDriver> ConfiguredDevices
        {
            get
            {
                PriroraAssert.Assert(this._syncConfiguredDevices != null);
                lock (this._syncConfiguredDevices)
                {
                    // A copy is returned so callers can enumerate without holding the lock or
                    // racing with add and remove.
                    return new HashSet<DanteDeviceDriver>(this._syncConfiguredDevices);
                }
            }
        }

        /// <summary>
        /// Notifies the configured devices that the specified dual domain configuration has changed.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public void HandleDualDomainConfigChanged(ISpecifiesDualDomainDevice configuration)
        {
            PriroraAssert.Assert(configuration != null);
            // Order matters: the notify step may add the named device to the set, and the
            // validation that follows removes it again if it no longer passes every validator,
            // raising PreConfiguredDeviceRemoved.
            this.NotifyListenersOfConfigChange(configuration);
            this.ValidateConfiguredDevices();
        }

        /// <summary>
        /// Determines whether the specified dante device driver is a configured dual domain device
        /// </summary>
        /// <param name="danteDeviceDriver">The dante device driver.</param>
        /// <returns></returns>
        public bool DeviceIsConfigured(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            lock (this._syncConfiguredDevices)
            {
                return this._syncConfiguredDevices.Contains(danteDeviceDriver);
            }
        }

        /// <summary>
        /// Gets the <see cref="ISpecifiesDualDomainDevice"/> for the specified device.
        /// </summary>
        /// <param name="danteDevice">The dante device.</param>
        /// <returns></returns>
        protected ISpecifiesDualDomainDevice GetDeviceConfiguration(DanteDeviceDriver danteDevice)
        {
            PriroraAssert.Assert(danteDevice != null);
            // A device no checker recognises returns null even if the provider has a configuration
            // for its name.
            if (!this._devChecker.Any(x => x.CheckDevice(danteDevice))) return null;
            return this.DualDomainDevicesProvider.GetConfigurationOfDevice(danteDevice.Name);
        }


        /// <summary>
        /// Validates the currently configured devices...Call after notifying of a change in configured devices
        /// </summary>
        protected void ValidateConfiguredDevices()
        {
            DanteDeviceDriver[] revokedDevs;
            lock (this._syncConfiguredDevices)
            {
                // Validators run while the lock is held, so a validator must not call back into
                // members that take this lock from another thread.
                revokedDevs = (from device in this._syncConfiguredDevices
                               where this.IsInvalidDevice(device)
                               select device).ToArray();
                foreach (var revokedDev in revokedDevs)
                {
                    this._syncConfiguredDevices.Remove(revokedDev);
                }
            }

            // Events are raised after the lock is released so handlers can read ConfiguredDevices
            // without blocking or deadlocking.
            foreach (var revokedDev in revokedDevs)
            {
                this.OnPreConfiguredDeviceRemoved(new DanteDeviceEventArgs(revokedDev));
            }
        }

        /// <summary>
        /// Adds the dante device driver specified.
        /// </summary>
        /// <param name="danteDeviceDriver">The dante device driver.</param>
        private void AddDevice(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            // The configuration is read outside the lock, so it can change before the device is
            // added.
            ISpecifiesDualDomainDevice configuration = this.GetDeviceConfiguration(danteDeviceDriver);
            //if configuration is null then the device is not configured for dual domain routing... clear the dual domain device properties if the device is a supported device type
            if (configuration == null)
            {
                //check to see if one of the detectors recognizes the device as a valid dante device
                if (this._devChecker.Any(x => x.CheckDevice(danteDeviceDriver)))
                {
                    //clear the device properties since the device was detected.
                    danteDeviceDriver.ClearConfguration();
                }

                return;
            }

            lock (this._syncConfiguredDevices)
            {
                // A device already tracked raises no second detection event.
                if (this._syncConfiguredDevices.Contains(danteDeviceDriver))
                    return;

                this._syncConfiguredDevices.Add(danteDeviceDriver);
            }

            this.OnDetectedConfiguredDevice(new ConfiguredDualDomainDeviceEventArgs(danteDeviceDriver, configuration));
        }

        /// <summary>
        /// Removes the specified device driver.
        /// </summary>
        /// <param name="danteDeviceDriver">The dante device driver.</param>
        private void RemoveDevice(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            lock (this._syncConfiguredDevices)
            {
                // Only devices that were tracked raise the removal event; others are ignored.
                if (!this._syncConfiguredDevices.Remove(danteDeviceDriver))
                    return;
            }

            this.OnPreConfiguredDeviceRemoved(new DanteDeviceEventArgs(danteDeviceDriver));
        }

        /// <summary>
        /// Processes the newly integrated device
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceEventArgs"/> instance containing the event data.</param>
        private void OnHostedDeviceIntegrated(object sender, DeviceEventArgs e)
        {
            // A driver that is not a DanteDeviceDriver becomes null here, which fails the assert
            // in AddDevice.
            this.AddDevice(e.DeviceDriver as DanteDeviceDriver);
        }

        /// <summary>
        /// Processes the removal of a tracked device
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceEventArgs" /> instance containing the event data.</param>
        private void OnDeviceRemoved(object sender, DeviceEventArgs e)
        {
            // A driver that is not a DanteDeviceDriver becomes null here, which fails the assert
            // in RemoveDevice.
            this.RemoveDevice(e.DeviceDriver as DanteDeviceDriver);
        }

        /// <summary>
        /// Notifies the configured devices that the dual domain configuration has changed and should be re-evaluated.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        protected void NotifyListenersOfConfigChange(ISpecifiesDualDomainDevice configuration)
        {
            PriroraAssert.Assert(configuration != null);
            var devName = configuration.DeviceName;
            if (devName == null)
                return;
            // Only the first driver found under the name is used; with no driver the change is
            // dropped without an event.
            var dan = DeviceDriverLookup.Instance.GetDeviceDrivers(devName, false)
                .FirstOrDefault();
            if (dan == null)
                return;

            lock (this._syncConfiguredDevices)
            {
                // The device is added without consulting the checkers or validators; the caller is
                // expected to run ValidateConfiguredDevices afterwards.
                if (!this._syncConfiguredDevices.Contains(dan))
                    this._syncConfiguredDevices.Add(dan);
            }
            // Raised even when the device was already tracked, unlike DetectedConfiguredDevice.
            this.OnDeviceConfigurationChanged(new ConfiguredDualDomainDeviceEventArgs(dan, configuration));
        }


        /// <summary>
        /// Occurs when a configured device is detected.
        /// </summary>
        public event EventHandler<ConfiguredDualDomainDeviceEventArgs> DetectedConfiguredDevice
        {
            add
            {
                // Lock-free subscribe: retries the combine until no other thread has swapped the
                // handler list in between.
                var wrapper = this._detectedConfiguredDevice;
                EventHandler<ConfiguredDualDomainDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var combined = (EventHandler<ConfiguredDualDomainDeviceEventArgs>)Delegate.Combine(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._detectedConfiguredDevice, combined, callBack);
                }
                while (wrapper != callBack);
            }
            remove
            {
                var wrapper = this._detectedConfiguredDevice;
                EventHandler<ConfiguredDualDomainDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var reduced = (EventHandler<ConfiguredDualDomainDeviceEventArgs>)Delegate.Remove(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._detectedConfiguredDevice, reduced, callBack);
                }
                while (wrapper != callBack);
            }
        }

        /// <summary>
        /// Raises the <see cref="DetectedConfiguredDevice"/> event.
        /// </summary>
        /// <param name="configuredDualDomainDeviceEventArgs">The <see cref="ConfiguredDualDomainDeviceEventArgs"/> instance containing the event data.</param>
        private void OnDetectedConfiguredDevice(ConfiguredDualDomainDeviceEventArgs configuredDualDomainDeviceEventArgs)
        {
            // The handler list is read once into a local so a concurrent unsubscribe cannot null
            // it between the check and the call.
            var callBack = this._detectedConfiguredDevice;
            if (callBack != null)
            {
                callBack(this, configuredDualDomainDeviceEventArgs);
            }
        }

        /// <summary>
        /// Occurs when a pre-configured device's dual domain routing configuration changes.
        /// </summary>
        public event EventHandler<ConfiguredDualDomainDeviceEventArgs> DeviceConfigurationChanged
        {
            add
            {
                var wrapper = this._deviceConfigurationChanged;
                EventHandler<ConfiguredDualDomainDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var combined = (EventHandler<ConfiguredDualDomainDeviceEventArgs>)Delegate.Combine(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._deviceConfigurationChanged, combined, callBack);
                }
                while (wrapper != callBack);
            }
            remove
            {
                var wrapper = this._deviceConfigurationChanged;
                EventHandler<ConfiguredDualDomainDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var reduced = (EventHandler<ConfiguredDualDomainDeviceEventArgs>)Delegate.Remove(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._deviceConfigurationChanged, reduced, callBack);
                }
                while (wrapper != callBack);
            }
        }

        /// <summary>
        /// Raises the <see cref="DeviceConfigurationChanged" /> event.
        /// </summary>
        /// <param name="configuredDualDomainDeviceEventArgs">The <see cref="ConfiguredDualDomainDeviceEventArgs"/> instance containing the event data.</param>
        private void OnDeviceConfigurationChanged(ConfiguredDualDomainDeviceEventArgs configuredDualDomainDeviceEventArgs)
        {
            var callBack = this._deviceConfigurationChanged;
            if (callBack != null)
            {
                callBack(this, configuredDualDomainDeviceEventArgs);
            }
        }

        /// <summary>
        /// Occurs when a pre-configured device is removed.  These devices have already had their <see cref="ConfiguredDualDomainDeviceEventArgs" /> raised.
        /// </summary>
        public event EventHandler<DanteDeviceEventArgs> PreConfiguredDeviceRemoved
        {
            add
            {
                var wrapper = this._preConfiguredDeviceRemoved;
                EventHandler<DanteDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var combined = (EventHandler<DanteDeviceEventArgs>)Delegate.Combine(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._preConfiguredDeviceRemoved, combined, callBack);
                }
                while (wrapper != callBack);
            }
            remove
            {
                var wrapper = this._preConfiguredDeviceRemoved;
                EventHandler<DanteDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var reduced = (EventHandler<DanteDeviceEventArgs>)Delegate.Remove(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._preConfiguredDeviceRemoved, reduced, callBack);
                }
                while (wrapper != callBack);
            }
        }

        /// <summary>
        /// Raises the <see cref="PreConfiguredDeviceRemoved" /> event.
        /// </summary>
        /// <param name="danteDeviceEventArgs">The <see cref="DanteDeviceEventArgs"/> instance containing the event data.</param>
        private void OnPreConfiguredDeviceRemoved(DanteDeviceEventArgs danteDeviceEventArgs)
        {
            var callBack = this._preConfiguredDeviceRemoved;
            if (callBack != null)
            {
                callBack(this, danteDeviceEventArgs);
            }
        }

        /// <summary>
        /// Validates the device is configured using the dual domain routing provider.  The in-built validator used to detect a valid device.
        /// </summary>
        /// <param name="danteDeviceDriver">The dante device driver.</param>
        /// <returns><c>true</c> if the device is configured</returns>
        private bool IsConfiguredDevice(DanteDeviceDriver danteDeviceDriver)
        {
            // Assumes the provider returns null for a name it does not know.
            return this.DualDomainDevicesProvider.GetConfigurationOfDevice(danteDeviceDriver.Name) != null;
        }

        /// <summary>
        /// Detects invalid devices using the Dante Device Drivers validators together
        /// </summary>
        /// <param name="danteDeviceDriver">The dante device driver.</param>
        /// <returns><c>true</c> if the device is considered invalid by any of the validators; otherwise <c>false</c>.</returns>
        private bool IsInvalidDevice(DanteDeviceDriver danteDeviceDriver)
        {
            // True as soon as any validator fails; with only the built-in validator this means the
            // provider has no configuration for the name.
            return this._validators.Any(x => !x(danteDeviceDriver));
        }
    }
}
