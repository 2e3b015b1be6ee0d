/*
 * Builds a table once, when the type initialises, that gives each live-family or broadcast-family
 * model the other models of its own family. ModelsToLoadFrom then combines the current model with
 * its entry in that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using RalneRen.Platform;

namespace PRIRORA.RalneRen.Platform.ModelCompatibility
{
    /// <summary>
    /// Model that the current rack preset is compatible with (from the model perspective).
    /// </summary>
    public static class ModelRackPresetCompatibility
    {
        public static HashSet<Model> ModelsToLoadFrom
        {
            // This is recomputed on every read, so it follows changes to the current model, and it
            // is empty while the model is Unspecified.
            get { return CurrentModelCompatibility.GetCompatibleModels(s_compatibilityTable); }
        }

        private static readonly Dictionary<Model, HashSet<Model>> s_compatibilityTable =
            LiveModels.Concat(BroadcastModels).ToDictionary(model => model, GetCompatibleModels);

        private static IEnumerable<Model> LiveModels
        {
            get { return Enum.GetValues(typeof (Model)).Cast<Model>().Where(model => model.IsInLiveFamily()); }
        }

        private static IEnumerable<Model> BroadcastModels
        {
            get { return Enum.GetValues(typeof (Model)).Cast<Model>().Where(model => model.IsInBroadcastFamily()); }
        }

        private static HashSet<Model> GetCompatibleModels(Model model)
        {
            // With live models A, B and C, model A maps to {B, C}; a model is never its own peer.
            return model.IsInLiveFamily()
                       ? new HashSet<Model>(LiveModels.Except(new[] { model }))
                       : new HashSet<Model>(BroadcastModels.Except(new[] { model }));
        }
    }
}
