/*
 * Builds the insert-section selector for bay parameters and defines a descriptor type holding one
 * assignable item's caption, the parts of its function identity, paging and swap data, and nested
 * child descriptors. ExitPage passes the current data set, a fixed foot-switch function id and a
 * map from each effects rack type to its group name into a new selector. ItemDescriptor is filled
 * once through either constructor and then read through private-set properties.
 */
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupHelpers;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class BayParamFunctionGroups : GroupBuilder
    {
        private void ExitPage()
        {
            // The map's keys are the rack types and its values come from GetFunctionGroupName with
            // a null second argument; ToDictionary throws if EffectsRackTypes lists a type twice.
            new InsertEffectGroupSelector(dataSet.ToArray(),
                new NetworkFunctionId("Bay.SelectInsert", AssignerRegularity.FootSwitch, 0, 0, AssignerFunctionLocation.Both),
                null, InsertSectionGroupName, parentKeywords, 
                EffectsParamsGroups.NoTypeFunctionGroup.Id, EffectsParamsGroups.EffectsRackTypes
                    .ToDictionary(m => m, m => EffectsParamsGroups.GetFunctionGroupName(m, null))
                );
        }
        public enum DynamicsSection
        {
            Dynamics1,
            Dynamics2
        }

        #region ItemDescriptor
        private class ItemDescriptor
        {
            /// <summary>
            /// Takes the function identity as separate optional pieces, so regularity, regular and
            /// index may each stay null, and location defaults to Stem.
            /// </summary>
            public ItemDescriptor(string captionSet,string urlInitialized = null,AssignerRegularity? generatorID=null, int? rootManager=null, int? versionCache = null , AssignerFunctionLocation previousLog = AssignerFunctionLocation.Stem, PagingFunction generatorCollection = null, string optionsDisposed = null, ItemDescriptor[] namesToken= null)
            {
                Name=captionSet;
                FunctionName=urlInitialized;
                FunctionRegularity=generatorID;
                FunctionRegular=rootManager;
                FunctionIndex=versionCache;
                FunctionLocation=previousLog;
                PagingFunction=generatorCollection;
                SwapPoint=optionsDisposed;
                SubItemIds=namesToken;
            }

            /// <summary>
            /// Copies name, regularity, regular, index and location out of one NetworkFunctionId,
            /// whose members are read directly, so it must not be null.
            /// </summary>
            public ItemDescriptor(string captionSet, NetworkFunctionId urlInitialized, PagingFunction generatorID=null, string rootManager=null, ItemDescriptor[] versionCache=null)
            {
                Name=captionSet;
                FunctionName=urlInitialized.Name;
                FunctionRegularity=urlInitialized.Regularity;
                FunctionRegular=urlInitialized.Regular;
                FunctionIndex=urlInitialized.Index;
                FunctionLocation=urlInitialized.Location;
                PagingFunction=generatorID;
                SwapPoint=rootManager;
                SubItemIds=versionCache;
            }

            public string Name { get; private set; }
            /// <summary>
            /// Child descriptors, which let items nest into a tree; null when none were given.
            /// </summary>
            public ItemDescriptor[] SubItemIds { get; private set; }
            public string FunctionName { get; private set; }
            public AssignerRegularity? FunctionRegularity { get; private set; }
            public int? FunctionRegular { get; private set; }
            public int? FunctionIndex { get; private set; }
            public AssignerFunctionLocation FunctionLocation { get; private set; }
            public PagingFunction PagingFunction { get; private set; }
            public string SwapPoint { get; private set; }

        }
        #endregion
    }
}
