using System;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.CentreSectionLib
{
    /// <summary>
    /// Whether this audio server may connect to the DSP engines ("Take Active Control" / "Release Active Control" of
    /// the redundancy menus): the LED switch function "DspConnectionPermitted", on while permitted, and its
    /// "SwitchOn." and "SwitchOff." switches. It grants the audio engine its DSP connections; permitted until switched
    /// off.
    /// </summary>
    public sealed class DspConnectionPermission : IGrantsDspConnectionPermission
    {
        public const string FunctionName = "DspConnectionPermitted";

        private readonly object m_lock = new object();
        private readonly EventSwitchAssignerFunction m_function;
        private bool m_permitted = true;

        public DspConnectionPermission()
        {
            m_function = new EventSwitchAssignerFunction(FunctionName, AssignerRegularity.Global, 0, 0, null, OnInput, LedStatus.On);
            new OnOffSwitches(m_function.Id, "SwitchOn." + FunctionName, "SwitchOff." + FunctionName,
                              originalFunctionLocation: AssignerFunctionLocation.Local);
        }

        public bool DspConnectionPermitted
        {
            get
            {
                lock (m_lock)
                {
                    return m_permitted;
                }
            }
        }

        public event Action DspConnectionPermittedChanged;

        private void OnInput(EventSwitchAssignerFunction function, SwitchValueEventArgs e)
        {
            switch (e.SwitchValue)
            {
                case SwitchEventType.On:
                    SetPermitted(true);
                    break;
                case SwitchEventType.Off:
                    SetPermitted(false);
                    break;
            }
        }

        private void SetPermitted(bool permitted)
        {
            lock (m_lock)
            {
                if (m_permitted == permitted)
                {
                    return;
                }
                m_permitted = permitted;
                m_function.SendToDisplays(permitted ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
            DspConnectionPermittedChanged?.Invoke();
        }
    }
}
