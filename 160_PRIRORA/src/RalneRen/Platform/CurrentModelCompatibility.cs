using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace RalneRen.Platform
{
    /// <summary>
    /// Looks up the models compatible with the current model.
    /// </summary>
    internal static class CurrentModelCompatibility
    {
        /// <summary>
        /// Returns the current model plus the models it is compatible with.
        /// </summary>
        /// <param name="compatibilityTable">The compatibility table.</param>
        /// <returns>The current model plus the models it is compatible with; empty if no model is set.</returns>
        public static HashSet<Model> GetCompatibleModels(Dictionary<Model, HashSet<Model>> compatibilityTable)
        {
            var result = new HashSet<Model>();
            Model model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            // With no current model set, nothing is compatible and the set is empty.
            if (model != Model.Unspecified)
            {
                result.Add(model);
                HashSet<Model> compatibleModels;
                if (compatibilityTable.TryGetValue(model, out compatibleModels))
                {
                    // The table holds only the other models, so the current model is added on its
                    // own first.
                    result.UnionWith(compatibleModels);
                }
            }
            return result;
        }
    }
}
