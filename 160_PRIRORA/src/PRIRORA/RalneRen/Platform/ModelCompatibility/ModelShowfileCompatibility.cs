using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using RalneRen.Platform;

namespace PRIRORA.RalneRen.Platform.ModelCompatibility
{
    public static class ModelShowfileCompatibility
    {
        /// <summary>
        /// Each model maps to every other model in its own family, never to itself. A model in
        /// neither family is not a key, so it has no compatible models.
        /// </summary>
        private static readonly Dictionary<Model, HashSet<Model>> compatibleModels = LiveModels
            .Concat(BroadcastModels)
            .ToDictionary(
                i => i,
                i => i.IsInLiveFamily()
                    ? new HashSet<Model>(LiveModels.Except(new[] {i}))
                    : new HashSet<Model>(BroadcastModels.Except(new[] {i})));

        private static IEnumerable<Model> LiveModels
        {
            get { return Enum.GetValues(typeof(Model)).Cast<Model>().Where(i => i.IsInLiveFamily()); }
        }

        private static IEnumerable<Model> BroadcastModels
        {
            get { return Enum.GetValues(typeof(Model)).Cast<Model>().Where(i => i.IsInBroadcastFamily()); }
        }

        // All classes who iterate the models should make use of this rather than using their own collection
        public static HashSet<Model> ModelsToLoadFrom
        {
            // Returns a fresh set of the current model and its compatible models, so callers can change it
            // without touching the shared map.
            get { return CurrentModelCompatibility.GetCompatibleModels(compatibleModels); }
        }
    }
}
