using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    internal sealed class PathFaderMenuBuilder : MenuBuilderBase
    {
        public const int versionCache = 12;
        private static readonly AssignerRegularity[] valuesCollection;

        /// <summary>
        /// Computed once per process from Options, so the option flags must already be set when
        /// this type is first touched. The order of this list is the order in which menus are
        /// listed and their labels are monitored.
        /// </summary>
        static PathFaderMenuBuilder()
        {
            List<AssignerRegularity> regularities;

            if(!Options.Options.HasDryPaths)
            {
                regularities = new List<AssignerRegularity>
                {
                    AssignerRegularity.InsAnalog,
                    AssignerRegularity.MicConfig,
                    AssignerRegularity.OutputAnalog,
                    AssignerRegularity.AnalogOutputConfig
                };
            }
            else
            {
                regularities = new List<AssignerRegularity>
                {
                    AssignerRegularity.InsAnalog,
                    AssignerRegularity.DryToWetMatch,
                    AssignerRegularity.MicConfig,
                    AssignerRegularity.DryInputConfig,
                    AssignerRegularity.OutputAnalog,
                    AssignerRegularity.WetOutputConfig,
                    AssignerRegularity.AnalogOutputConfig,
                    AssignerRegularity.DryOutputConfig
                };
            }

            // The same list instance as regularities, so the adds below extend whichever base list
            // was chosen.
            List<AssignerRegularity> cache = regularities;

            if(Options.Options.HasMatrices)
            {
                cache.Add(AssignerRegularity.MatrixPath);
            }

            if(Options.Options.HasTalkbackPaths)
            {
                cache.Add(AssignerRegularity.Talkback);
            }

            if(Options.Options.HasSoloBussesAndChans)
            {
                cache.Add(AssignerRegularity.Bus);
            }

            if(Options.Options.HasTrackBusPaths)
            {
                cache.Add(AssignerRegularity.TrackBus);
            }

            if(Options.Options.HasMixMinusPaths)
            {
                cache.Add(AssignerRegularity.MixMinus);
            }

            // Insert always comes last, whatever options are present.
            cache.Add(AssignerRegularity.Insert);
            valuesCollection = cache.ToArray();
        }

        public PathFaderMenuBuilder()
        {
        }

        private Dictionary<AssignerRegularity, MenuListNode> optionsInstance = new Dictionary<AssignerRegularity, MenuListNode>();

        public void CheckTemplate()
        {
            PathLabelsMonitor.MonitorRegularities(valuesCollection);
        }

        /// <summary>
        /// Prefers the path's label and falls back to its display number. The number is written
        /// with the invariant culture so it does not depend on locale.
        /// </summary>
        private static string ClearAssembly(AssignerRegularity captionSet, int urlInitialized, int generatorID)
        {
            return
                PathLabelsMonitor.GetPathLabel(captionSet, urlInitialized) ??
                generatorID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns only the regularities whose fader menu has been built and holds at least one
        /// entry, in valuesCollection order. Call DisconnectNetwork first, or the result is empty.
        /// </summary>
        public List<MenuListNode> EnablePciture()
        {
            List<MenuListNode> result = new List<MenuListNode>();

            foreach(AssignerRegularity regularity in valuesCollection)
            {
                MenuListNode node;

                if(optionsInstance.TryGetValue(regularity, out node))
                {
                    if(node.ReadOnlyChildren.Count > 0)
                    {
                        result.Add(node);
                    }
                }
            }

            return result;
        }

        public void DisconnectNetwork()
        {
            foreach(AssignerRegularity regularity in valuesCollection)
            {
                UncheckDisk(regularity);
            }
        }

        /// <summary>
        /// Rebuilds the fader list for one regularity. Regularities not in valuesCollection are
        /// ignored.
        /// </summary>
        private void UncheckDisk(AssignerRegularity captionSet)
        {
            if(!valuesCollection.Contains(captionSet))
            {
                return;
            }

            optionsInstance =
                optionsInstance ??
                new Dictionary<AssignerRegularity, MenuListNode>();
            MenuListNode root = NavigateBuilder(captionSet.LongLabel());
            IReadOnlyDictionary<int, int> dictionary =
                PathNumMapViewer.TheViewer.GetDisplayToRegular(captionSet);
            IReadOnlyList<int> readOnlyList =
                PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(captionSet);

            // Walks the visible display numbers in order and maps each one to its regular. The
            // loop count comes from the map, so the visible list must have at least that many
            // entries.
            for(int i = 1; i <= dictionary.Count; ++i)
            {
                int key = readOnlyList[i - 1];
                int num = dictionary[key];
                string label = ClearAssembly(captionSet, num, key);

                // Regularities without a fader get no entries. Their root then has no submenu and
                // is not stored, and any earlier list for them is removed.
                if(PathRegularityConfig.HasFader(captionSet))
                {
                    SoftKeyFunctionMenuItem menuItem = new SoftKeyFunctionMenuItem(
                        label, 
                        "FaderGain", 
                        captionSet, 
                        num, 
                        0, 
                        AssignerFunctionLocation.ConsoleOptionsControlSettings, 
                        true, 
                        label, 
                        null, 
                        null);
                    root.AddChild(
                        new FunctionMenuListNode(menuItem));
                }
            }

            if(root.HasSubMenu)
            {
                // Splits the list into pages of versionCache (12) items, using the display numbers
                // to name the pages.
                optionsInstance[captionSet] =
                    root.FragmentNodeItems(
                        readOnlyList,
                        versionCache);
            }
            else
            {
                optionsInstance.Remove(captionSet);
            }
        }
    }
}
