/*
 * Wraps one network I/O domain and its component domains as a single device I/O, attaches device
 * parameters to one of those domains, and turns parameter updates into change events. The
 * constructor fixes the I/O and its components. AttachParameters builds each parameter's network
 * parameter and hands the results to ParameterisedNetDomain. Updates from snapshottable parameters
 * raise SnapshottedSettingsChanged, while OnSettingsChanged stamps an index before raising
 * SettingsChanged. Dispose releases the parameters and clears parameters from every network
 * domain.
 */
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IODevice
{
    public class DeviceIO : HardwareObject
    {
        private readonly Io m_netIO;
        private readonly Component[] m_netComponents;
        private DeviceParameter[] m_deviceParameters;
        private Container m_components;
        private readonly object m_syncObject = new object();

        public DeviceIO(Io netIO, params Component[] netComponents)
        {
            PriroraAssert.Assert(netIO != null, "netIO != null");
            PriroraAssert.Assert(netComponents != null, "netComponents != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(netComponents, c => c != null));

            m_netIO = netIO;
            m_netComponents = netComponents;
        }

        /// <summary>
        /// OnSettingsChanged subtracts 1 from this to form a zero-based index.
        /// </summary>
        public virtual ushort Number { get { return NetIO.Index; } }
        public Io NetIO { get { PriroraAssert.Assert(m_netIO != null); return m_netIO; } }
        public IEnumerable<Component> NetComponents { get { PriroraAssert.Assert(m_netComponents != null); return m_netComponents; } }

        public IEnumerable<Domain> NetDomains
        {
            get
            {
                PriroraAssert.Assert(NetIO != null, "NetIO != null");
                PriroraAssert.Assert(PriroraAssert.ForAll(m_netComponents, c => c != null), "PriroraAssert.ForAll(m_netComponents, c => c != null)");

                // The I/O is always yielded first, then each component in constructor order;
                // nothing runs until the sequence is enumerated.
                yield return NetIO;

                foreach (var netComponent in m_netComponents)
                    yield return netComponent;
            }
        }

        public IEnumerable<DeviceParameter> DeviceParameters
        {
            get
            {
                // The field is read once, so the null check and the returned value refer to the
                // same array; before AttachParameters or after Dispose this yields an empty
                // sequence.
                var temp = m_deviceParameters;
                var result = temp ?? Enumerable.Empty<DeviceParameter>();
                PriroraAssert.Assert(PriroraAssert.ForAll(result, p => p != null));
                return result;
            }
        }

        public Domain ParameterisedNetDomain
        {
            get
            {
                // With exactly one component, parameters belong to that component; with zero or
                // several, they belong to the I/O itself.
                var result = m_netComponents.Length == 1 ? m_netComponents[0] : (Domain)m_netIO;
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public Container Components
        {
            get
            {
                // Created on first use under the lock, so concurrent first callers all receive the
                // same Container.
                lock (m_syncObject) return m_components ?? (m_components = new Container());
            }
        }

        public void AttachParameters(DeviceParameter[] deviceParameters)
        {
            PriroraAssert.Assert(deviceParameters != null, "deviceParameters != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(deviceParameters, deviceParameter => deviceParameter != null), "PriroraAssert.ForAll(deviceParameters, deviceParameter => deviceParameter != null)");

            m_deviceParameters = deviceParameters;

            foreach (var deviceParameter in m_deviceParameters)
            {
                // Each network parameter must be built here, before the Select below reads
                // NetParameter; parameters whose NetParameter is still null are dropped by
                // WhereNotNull.
                deviceParameter.BuildNetParameter();
                deviceParameter.FormattedValueUpdated += OnDeviceParameterFormattedValueUpdated;
            }

            var networkParameters = m_deviceParameters.Select(p => p.NetParameter).WhereNotNull().ToArray();

            ParameterisedNetDomain.AssociateParameters(networkParameters);
        }

        private void OnDeviceParameterFormattedValueUpdated(object sender, EventArgs e)
        {
            // Updates from parameters not marked snapshottable are ignored.
            if (((DeviceParameter)sender).IsSnapshottable)
                RaiseSnapshottedSettingsChanged();
        }


        public virtual void PushComponentName(string name)
        {
            var domain = ParameterisedNetDomain;

            // The default target is overridden when the I/O has exactly one subdomain. For
            // example, with one component and one subdomain, the I/O is renamed rather than the
            // component.
            if (NetIO != null && NetIO.SubDomains != null && NetIO.SubDomains.Count() == 1)
                domain = NetIO;

            if (domain == null)
                return;

            domain.Name = name;
        }

        public event EventHandler SnapshottedSettingsChanged;

        private void RaiseSnapshottedSettingsChanged()
        {
            SnapshottedSettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Dropping both handler lists releases the subscribers so they are no longer
                    // reachable through this object.
                    SnapshottedSettingsChanged = null;
                    SettingsChanged = null;

                    var temp = m_deviceParameters;

                    if (temp != null)
                    {
                        foreach (var deviceParameter in temp)
                            deviceParameter.Dispose();

                        m_deviceParameters = null;
                    }

                    // Parameters are cleared from the I/O and from every component, even if
                    // AttachParameters never ran.
                    NetIO.ClearParameters();

                    foreach (var netComponent in NetComponents)
                        netComponent.ClearParameters();
                }
            }
            finally
            {
                // Runs in finally, so base disposal still happens if a parameter's Dispose throws.
                base.Dispose(disposing);
            }
        }

        public override string ToString()
        {
            var netIO = NetIO;
            var netComponents = NetComponents;

            // For example, an I/O with style Input and name Mic yields: Input "Mic".
            return netIO != null && netComponents != null
                ? string.Format("{0} \"{1}\"", netIO.IOStyle, netIO.Name)
                : "Detached device I/O";
        }

        public event EventHandler<SettingsEventArgs> SettingsChanged;

        public void OnSettingsChanged(SettingsEventArgs e)
        {
            // For example, Number 3 gives SettingsIndex 2.
            e.SettingsIndex = Number - 1; SettingsChanged?.Invoke(this, e);
        }
    }
}
