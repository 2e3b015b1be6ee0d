/*
 * Builds one Io domain for each routable source or destination within a slot, so each routable can
 * be looked up to find its network IO. Each side is built once: the Build methods fill
 * SourcesByRoutable or DestsByRoutable. Both sides share the slot, signals and summing count given
 * to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.AudioEngineLib;
using PRIRORA.BulkIO;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using Options;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using ConsoleIO;

namespace PRIRORA.ConsoleIO
{
    public class RoutableIoDomainsFactory<TRoutableSource, TRoutableDest> 
        where TRoutableSource : class, IRoutable 
        where TRoutableDest : class, IRoutable
    {
        #region Fields

        private readonly Slot slotDomain_;
        private readonly Signals signals_;
        /// <summary>
        /// Passed unchanged to every Io created; it defaults to 1 when not given.
        /// </summary>
        private readonly uint summingCount_;
        #endregion

        #region Initialization

        public RoutableIoDomainsFactory(Slot slotDomain, Signals signals, uint summingCount = 1)
        {
            slotDomain_ = slotDomain;
            signals_ = signals;
            summingCount_ = summingCount;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Null until BuildSourceDomains runs; afterwards it holds one entry for each non-null
        /// source.
        /// </summary>
        public Dictionary<TRoutableSource, Io> SourcesByRoutable { get; private set; }
        
        public Dictionary<TRoutableDest, Io> DestsByRoutable { get; private set; }
        
        #endregion

        #region Public Methods

        public void BuildSourceDomains(TRoutableSource[] sources)
        {
            // A second call throws rather than replacing the map, so the first set of domains
            // stays registered.
            if (SourcesByRoutable != null)
            {
                throw new InvalidOperationException("Sources have already been built and registered by the current instance");
            }

            SourcesByRoutable = CreateIoDomains(sources, NetworkTypes.RoutingAssignerArgs.IoStyle.Source);
        }

        public void BuildDestDomains(TRoutableDest[] dests)
        {
            if (DestsByRoutable != null)
            {
                throw new InvalidOperationException("Destinations have already been built and registered by the current instance");
            }

            DestsByRoutable = CreateIoDomains(dests, NetworkTypes.RoutingAssignerArgs.IoStyle.Destination);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Null entries are skipped. Each routable must also implement IIndexed&lt;int&gt;, or the
        /// cast throws InvalidCastException, and its index is narrowed to ushort for the Io. The
        /// same routable appearing twice makes ToDictionary throw ArgumentException. Example:
        /// sources {A with index 0, null, B with index 5} give two entries, A with Io index 0 and B
        /// with Io index 5.
        /// </summary>
        private Dictionary<TRoutable, Io> CreateIoDomains<TRoutable>(TRoutable[] routables, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle) where TRoutable : class, IRoutable
        {
            return routables
                .Where(routable => routable != null)
                .ToDictionary(routable => routable, routable => new Io(slotDomain_, (ushort) ((IIndexed<int>) routable).Index, ioStyle, routable.RouteName, signals_, summingCount_));
        }
        #endregion
    }
}
