/*
 * Event data that carries one port number, validated on construction against the full set of
 * regular values for AssignerRegularity.BlacklightPort, and exposed read-only through PortNumber.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    public class BlacklightPortEventArgs : EventArgs
    {
        #region Fields

        private readonly int portNumber;

        #endregion

        #region Constructors

        /// <exception cref="PriroraException">If portNumber is not a valid port.</exception>
        public BlacklightPortEventArgs(int portNumber)
        {
            // The check runs before the field is assigned, so an instance never holds a port
            // outside that set.
            PriroraAssert.Assert(AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort).Contains(portNumber));
            this.portNumber = portNumber;
        }

        #endregion

        #region Properties

        public int PortNumber
        {
            get { return portNumber; }
        }

        #endregion
    }
}
