using System.Collections.Generic;
using System.ComponentModel.Composition;

using PRIRORA.UtilsLib;


// ReSharper disable once CheckNamespace
namespace PRIRORA.RoutingEngine.Snapshotting
{
    /// <summary>
    ///   Provides services for SnapshotLoaders.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SnapshotLoaderRegistry
    {
        /// <summary>
        ///   Mapping of LoadModes to their appropriate loaders.
        /// </summary>
        private readonly Dictionary<SnapshotLoadMode, SnapshotLoader> loaderMap;

        /// <summary>
        ///   Initializes a new instance of the SnapshotLoaderRegistry class.
        /// </summary>
        /// <param name="loaders"> SnapshotLoaders. </param>
        [ImportingConstructor]
        private SnapshotLoaderRegistry([ImportMany] IEnumerable<SnapshotLoader> loaders)
        {
            loaderMap = new Dictionary<SnapshotLoadMode, SnapshotLoader>();
            foreach (var loader in loaders)
            {
                // Duplicate load modes are caught inside AddSnapshotLoader. Loaders are added in
                // import order.
                AddSnapshotLoader(loader.LoadMode, loader);
            }
        }

        /// <summary>
        ///   Adds a SnapshotLoader for a particular LoadMode.  
        ///   
        ///   Any additional registrations for a LoadMode will be considered
        ///   a fatal assertion failure.  
        /// </summary>
        /// <param name="loadMode"> LoadMode of loader being added. </param>
        /// <param name="loader"> New SnapshotLoader being registered. </param>
        private void AddSnapshotLoader(SnapshotLoadMode loadMode, SnapshotLoader loader)
        {
            // If the assertion returns, the first loader registered for a mode is kept and later
            // ones are ignored.
            if (loaderMap.ContainsKey(loadMode))
            {
                PriroraAssert.Assert(false, string.Format("SnapshotLoaderRegistry already has a loader for mode {0}", loadMode));
                return;
            }
            
            loaderMap[loadMode] = loader;
        }

        /// <summary>
        ///   Retrieves a passed SnapshotLoader expecting
        ///   its LoadMode to be in its mapping.
        /// </summary>
        /// <param name="loadMode"> LoadMode of SnapshotLoader to retrieve. </param>
        /// <returns> SnapshotLoader corresponding to specified LoadMode, if known. </returns>
        public SnapshotLoader GetSnapshotLoader(SnapshotLoadMode loadMode)
        {
            SnapshotLoader retLoader;
            if (loaderMap.TryGetValue(loadMode, out retLoader))
            {
                return retLoader;
            }

            // An unknown mode fails the assertion. If execution continues, callers get null.
            PriroraAssert.Assert(false, string.Format("No SnapshotLoader found for load mode {0}", loadMode));
            return null;
        }

        /// <summary>
        ///   Retrieves all present SnapshotLoaders.
        /// </summary>
        /// <returns> Collection of all SnapshotLoaders. </returns>
        public IEnumerable<SnapshotLoader> GetAllSnapshotLoaders()
        {
            // This returns the live value collection rather than a copy, one loader per mode.
            return loaderMap.Values;
        }
    }
}
