#region Using Directives

using System;

using PRIRORA.CmdInterp;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

using System.Diagnostics.CodeAnalysis;

using SuppressMessageAttribute = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;

#endregion

namespace PRIRORA.KvmCardProxy
{
    /// <summary>
    ///   KVM card proxy generic base.
    /// </summary>
    public abstract class KvmCardProxy
    {

        #region Construction

        /// <summary>
        ///   Initializes the <see cref = "KvmCardProxy"/> constructor with its parameters.
        /// </summary>
        protected KvmCardProxy(string serial, SurfaceId? hostSurfaceId)
        {
            Serial = serial;
            HostSurfaceId = hostSurfaceId;
        }
        #endregion construction

        #region class methods

        /// <summary>
        ///   Prints out the KVM card information.
        /// </summary>
        /// <param name = "preamble">Text written in front of each line.</param>
        public virtual void Show(string preamble)
        {
            Console.WriteLine("{0}Serial: {1}", preamble, Serial);
            Console.WriteLine("{0}Host Surface ID: {1}", preamble, HostSurfaceId);
        }

        public void BuildAndRegisterGpiIO(IEnvironment environment, SubHost gpiSubHostDomain)
        {
            // Building twice is refused because the hardware would be registered a second time
            // under the same I/O number.
            if (HasBuiltGpiIO)
            {
                throw new InvalidOperationException("GPIO has already been built and registered.");
            }

            // Have we got enough information to build the GPIO hardware?
            if (!HostSurfaceId.HasValue)
            {
                throw new InvalidOperationException("GPIO cannot be built because card's surface ID is not known.");
            }

            // The connection index of the host surface doubles as the I/O number used to address
            // the card's hardware, so two cards on the same connection index would collide.
            ushort ioNumber = (ushort)(HostSurfaceId.Value).ConnectionIndex;

            BuildAndRegisterGpiIO(environment, gpiSubHostDomain, ioNumber);

            // Update to reflect that we now have built our I/O hardware.
            HasBuiltGpiIO = true;
        }

        /// <summary>
        /// Called only by the public overload, once, with the host surface ID known to be present.
        /// </summary>
        protected abstract void BuildAndRegisterGpiIO(IEnvironment environment, SubHost gpiSubHostDomain, ushort ioNumber);

        /// <summary>
        /// Turns off every general-purpose output on this card.
        /// </summary>
        public abstract void ClearAllGpos();

        #endregion class methods

        #region properties

        /// <summary>
        /// Settable because the manager replaces the serial when a card on a known surface reports
        /// a different one.
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        ///   KVM card's main surface id.
        /// </summary>
        public SurfaceId? HostSurfaceId { get; }

        public bool HasBuiltGpiIO { get; private set; }

        #endregion properties
    }
}
