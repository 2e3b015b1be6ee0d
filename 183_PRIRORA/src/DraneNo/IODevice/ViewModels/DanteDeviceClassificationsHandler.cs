/*
 * Base handler that turns a device classification into a Dante device view model, registers it
 * with the shared registry under a device index, and removes it again by index. Subclasses supply
 * the concrete model through BuildDanteDeviceViewModel, and LoadDevice is handed to the registry
 * as the load callback.
 */
using System;
using System.Diagnostics;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assignment;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.ViewModels;
using Loader = PRIRORA.UIFramework.Assignment.Loader;
using IODeviceClassification = PRIRORA.NetworkTypes.IODevice.Classification;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public abstract class DanteDeviceClassificationsHandler : ClassificationsHandler
    {
        #region Members

        #region Fields

        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("DanteDeviceClassificationsHandler");

        #endregion Fields

        #region Properties

        public static SeverityTraceSource Trace { get { return _trace; } }

        #endregion Properties

        #region Methods

        #region Static Methods

        /// <summary>
        /// Runs component assignment over the device with a loader and an assigner, disposing both,
        /// and only then calls device.Load(). Any exception is traced as an error and reported as
        /// false rather than thrown.
        /// </summary>
        protected static bool LoadDevice(DanteDeviceViewModel device)
        {
            try
            {
                using (var loader = new Loader(device, AssignerFunctionsHelper.FunctionsLocation))
                {
                    using (var assigner = new ComponentAssigner(loader, true))
                    {
                        assigner.AssignComponents();
                    }
                }

                device.Load();
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "Failed to load Dante device: {0}", e);
                return false;
            }

            return true;
        }

        #endregion Static Methods

        #region Instance Methods

        public sealed override bool HandleClassificationAtIndex(IODeviceClassification classification, int deviceIndex)
        {
            var model = BuildDanteDeviceViewModel();

            // A null model registers nothing and reports the classification as not handled.
            if (model == null)
            {
                return false;
            }

            // Index is set before the model reaches the registry.
            model.Index = deviceIndex;
            DanteDevicesRegistryViewModel.Instance.Add(model, LoadDevice);
            return true;
        }

        public sealed override void ClearDeviceAtIndex(int index)
        {
            _trace.TraceEvent(TraceEventType.Verbose, 0, "ClearDeviceAtIndex: {0}", index);
            // The callback unloads the removed model's assigner children.
            DanteDevicesRegistryViewModel.Instance.RemoveIndexedDevice(index, model => model.UnloadAllAssignerChildren());
        }

        protected abstract DanteDeviceViewModel BuildDanteDeviceViewModel();

        #endregion Instance Methods

        #endregion Methods

        #endregion Members
    }
}
