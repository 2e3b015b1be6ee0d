using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
    /// <summary>
    /// Represents a real DSP card input.
    /// </summary>
    public sealed class RoutableDspCardInput : IDspSource
    {
        /// <summary>
        /// The dictionary is keyed by zero-based UID, while Get takes a one-based card number and
        /// subtracts one; for example, UID 0 is DSP input 1.
        /// </summary>
        private static readonly Dictionary<int, RoutableDspCardInput> InputsByDspInputNum =
            new Dictionary<int, RoutableDspCardInput>();

        #region Member Variables

        private readonly CoreInput _coreInput;
        private EventHandler<DspSlotEventArgs> _onOutputSlotChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a routable dsp input.  Private because we don't want
        /// multiple instances trying to represent the same input.  Use the
        /// factory methods below to access the instance for an input num.
        /// </summary>
        private RoutableDspCardInput(CoreInput coreInput)
        {
            // Each instance keeps a subscription to its core input for as long as the core input
            // lives, so creating one per input keeps events from being raised twice.
            PriroraAssert.Assert(coreInput != null, "coreInput != null");
            _coreInput = coreInput;
            _coreInput.OutputSlotChanged += HandleCoreInputOutputSlotChanged;
        }

        #endregion

        #region Static  Methods

        /// <summary>
        /// Creates the instance of each core input that has none yet (029's MadiConnector calls
        /// this for its range of inputs); an input allocated before keeps its instance.
        /// </summary>
        public static void Allocate(IEnumerable<CoreInput> coreInputs)
        {
            lock (InputsByDspInputNum)
            {
                foreach (var coreInput in coreInputs)
                {
                    if (!InputsByDspInputNum.ContainsKey(coreInput.UId))
                        InputsByDspInputNum.Add(coreInput.UId, new RoutableDspCardInput(coreInput));
                }
            }
        }

        /// <summary>
        /// Gets the instance of the input that my be found at the specified DSP
        /// card input.
        /// </summary>
        public static RoutableDspCardInput Get(int dspInputNum)
        {
            // The lock is on the shared dictionary itself, so every access to it must take the
            // same lock.
            lock (InputsByDspInputNum)
            {
                // An unknown number returns null rather than throwing.
                return InputsByDspInputNum.ContainsKey(dspInputNum - 1) ? InputsByDspInputNum[dspInputNum - 1] : null;
            }
        }

        /// <summary>
        /// Gets the instance of the input that my be found at the specified UID.
        /// </summary>
        public static RoutableDspCardInput Get(CoreInput input)
        {
            // One is added so that the one-based overload can subtract it again and land on the
            // UID key.
            return Get(input.UId + 1);
        }

        #endregion

        #region IRoutable Members

        public int Index { get { return _coreInput.UId; } }

        public string RouteName { get { return "Input"; } }

        public RoutingAssignerArgs.RoutingPoint RoutingPoint { get { return RoutingAssignerArgs.RoutingPoint.Source; } }

        public ILabelsFormat FormatLabeller { get { return null; } }

        #endregion

        #region IDspSource Members

        public bool GetDspOutputSlot(out int outputSlot, int leg = 0)
        {
            // Only leg 0 exists. For any other leg the default slot is written to the out
            // parameter, but false tells the caller not to use it.
            if (leg == 0)
            {
                outputSlot = _coreInput.OutputSlot;
                return true;
            }

            outputSlot = _coreInput.DefaultOutputSlot;
            return false;
        }

        #endregion

        #region IHasLegs Members

        public int NumLegs()
        {
            return 1;
        }

        /// <summary>
        /// The leg count is fixed at 1, so the event is never raised and subscriptions are dropped.
        /// </summary>
        public event EventHandler<LegsConfigChangeEventArgs> NumLegsChanged {
            add
            {
                // no impl
            }
            remove
            {
                // no impl
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The lock-free add and remove here follow the same pattern as
        /// CoreInput.OutputSlotChanged.
        /// </summary>
        public event EventHandler<DspSlotEventArgs> OutputSlotChanged {
            add
            {
                EventHandler<DspSlotEventArgs> prev = _onOutputSlotChanged;
                EventHandler<DspSlotEventArgs> current;
                do
                {
                    current = prev;
                    EventHandler<DspSlotEventArgs> next = (EventHandler<DspSlotEventArgs>)Delegate.Combine(current, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref _onOutputSlotChanged, next, current);
                } while (prev != current);
            }
            remove
            {
                EventHandler<DspSlotEventArgs> prev = _onOutputSlotChanged;
                EventHandler<DspSlotEventArgs> current;
                do
                {
                    current = prev;
                    EventHandler<DspSlotEventArgs> next = (EventHandler<DspSlotEventArgs>)Delegate.Remove(current, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref _onOutputSlotChanged, next, current);
                } while (prev != current);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the event and notifies subscribers that the underlying
        /// emulated card input has updated its subscription to a different
        /// card output.
        /// </summary>
        private void OnOutputSlotChanged(DspSlotEventArgs args)
        {
            var onOutputSlotChanged = _onOutputSlotChanged;
            if (onOutputSlotChanged != null)
                onOutputSlotChanged(this, args);
        }

        /// <summary>
        /// Handler for the core input when its source changes.
        /// </summary>
        private void HandleCoreInputOutputSlotChanged(object sender, EventArgs e)
        {
            // Leg is always 0 because this input has a single leg; the slot is read fresh from the
            // core input at the time the event is raised.
            OnOutputSlotChanged(new DspSlotEventArgs(0, _coreInput.OutputSlot));
        }

        #endregion

        #region Object Overrides

        public override string ToString()
        {
            return String.Format("{0} [{1}] [point: {2}] [name: {3}]",
                                 typeof(RoutableDspCardInput).Name, _coreInput, RoutingPoint,
                                 RouteName);
        }

        #endregion
    }
}
