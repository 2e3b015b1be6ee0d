using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using P = PRIRORA.NetworkTypes.RoutingAssignerArgs.RoutingPoint;

namespace PRIRORA.DspIO
{
    /// <summary>
    /// An instance of a RoutableDspCardOutput represents a "real" DSP card
    /// output.
    /// </summary>
    public sealed class RoutableDspCardOutput : IDspDest
    {
        #region Constants

        /// <summary>
        /// This value is returned in slotNum when a caller asks GetInputFeedSlot for a leg that
        /// does not exist.
        /// </summary>
        public const int InvalidSlotNumber = -1;

        #endregion

        #region Statics

        /// <summary>
        /// Keys are zero-based UIDs and Get takes a one-based output number, so output 1 maps to
        /// key 0.
        /// </summary>
        private static readonly Dictionary<int, RoutableDspCardOutput> OutputsByEmulatorNum =
            new Dictionary<int, RoutableDspCardOutput>();

        #endregion

        #region Member Variables

        private readonly CoreOutput _coreOutput;

        #endregion

        #region Ctors

        /// <summary>
        /// Private because we don't want anyone trying to create multiple
        /// instances for the same emulated card output instance.  Use the
        /// factory methods to access the instance for your output emulator.
        /// </summary>
        private RoutableDspCardOutput(CoreOutput coreOutput)
        {
            _coreOutput = coreOutput;
        }

        #endregion

        #region Static Factories

        /// <summary>
        /// Creates the instance of each core output that has none yet (029's MadiConnector calls
        /// this for its range of outputs); an output allocated before keeps its instance.
        /// </summary>
        public static void Allocate(IEnumerable<CoreOutput> coreOutputs)
        {
            lock (OutputsByEmulatorNum)
            {
                foreach (var coreOutput in coreOutputs)
                {
                    if (!OutputsByEmulatorNum.ContainsKey(coreOutput.UId))
                        OutputsByEmulatorNum.Add(coreOutput.UId, new RoutableDspCardOutput(coreOutput));
                }
            }
        }

        /// <summary>
        /// Gets the instance of the output that my be found at the specified DSP
        /// card output.
        /// </summary>
        public static RoutableDspCardOutput Get(int dspOutputNum)
        {
            // Lookups take the lock, but Total and All read the dictionary without it, and All
            // returns the live value collection rather than a snapshot.
            lock (OutputsByEmulatorNum)
            {
                return OutputsByEmulatorNum.ContainsKey(dspOutputNum - 1) ? OutputsByEmulatorNum[dspOutputNum - 1] : null;
            }
        }

        /// <summary>
        /// Gets the instance of the output that my be found at the specified UID.
        /// </summary>
        public static RoutableDspCardOutput Get(CoreOutput output)
        {
            // One is added to turn the zero-based UID into the one-based number that Get(int)
            // expects.
            return Get(output.UId + 1);
        }

        /// <summary>
        /// Gets the total number of card outputs that we're supporting.
        /// </summary>
        public static int Total { get { return OutputsByEmulatorNum.Count; } }

        /// <summary>
        /// Gets an enumerable of all of the outputs.
        /// </summary>
        public static IEnumerable<RoutableDspCardOutput> All { get { return OutputsByEmulatorNum.Values; } }

        #endregion

        #region IRoutable Members

        public int Index { get { return _coreOutput.UId; } }

        public RoutingAssignerArgs.RoutingPoint RoutingPoint { get { return P.Destination; } }

        #endregion

        #region IDspDest Members

        /// <summary>
        /// Only leg 0 is routable; for other legs false is returned and the core output is left
        /// untouched.
        /// </summary>
        public bool MakeInputRoute(int inputSlot, int leg = 0)
        {
            if (leg == 0)
            {
                _coreOutput.InputRoute = inputSlot;
                return true;
            }

            return false;
        }

        public bool ClearInputRoute(int leg = 0)
        {
            // The && short-circuits, so for any leg other than 0 the reset is never attempted.
            return leg == 0 && _coreOutput.ResetInputRoute();
        }

        public string RouteName { get { return "Output"; } }

        public ILabelsFormat FormatLabeller { get { return null; } }

        #endregion

        #region IHasLegs Members

        public int NumLegs()
        {
            return 1;
        }

        /// <summary>
        /// This is an explicit interface implementation with a single leg, so the event is never
        /// raised.
        /// </summary>
        event EventHandler<LegsConfigChangeEventArgs> IHasLegs.NumLegsChanged {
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

        #region IDspDest Members

        /// <summary>
        /// For an unknown leg, slotNum is set to InvalidSlotNumber and false is returned.
        /// </summary>
        public bool GetInputFeedSlot(out int slotNum, int leg = 0)
        {
            if (leg == 0)
            {
                slotNum = _coreOutput.InputRoute;
                return true;
            }

            slotNum = InvalidSlotNumber;
            return false;
        }

        #endregion

        #region Object Overrides

        public override string ToString()
        {
            return typeof(RoutableDspCardOutput).Name +
                   String.Format(" [{0}] [point: {1}] [name: {2}]",
                                 _coreOutput, RoutingPoint, RouteName);
        }
        #endregion
    }
}
