using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace RalneRen.Platform
{
    internal static class WindowProviderPaneEditor
    {
        /// <summary>
        /// Returns the current model plus the models listed for it in dependencyTracker; an unknown
        /// model gives an empty set.
        /// </summary>
        public static HashSet<Model> ListDomain(Dictionary<Model, HashSet<Model>> dependencyTracker)
        {
            var hashSet = new HashSet<Model>();
            var model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            if (model != Model.UnknownModel)
            {
                hashSet.Add(model);
                if (dependencyTracker.TryGetValue(model, out var pcvs))
                {
                    hashSet.UnionWith(pcvs);
                }
            }
            return hashSet;
        }
    }
}
