/*
 * Builds the bay's assigner functions from three private methods that share the instance fields
 * wrapperInstance, optionsInstance, dataMap and fontPosition. AddPage creates one paging function
 * per regularity and registers it with a shared bus-select function. QuoteWindow creates a lock
 * toggle, stores its Id in fontPosition, and constructs a rack-slot helper for each channel-view
 * control location. UnregisterControl builds two LED-driven swappers that switch function groups
 * between an A and a B input set.
 */
using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupHelpers;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class BayGroups : GroupBuilder
    {
        /// <summary>
        /// Each regularity from wrapperInstance is tested in the order Aux, Stem, Master, Mix
        /// Minus, Track Bus, and the first match sets the label and the bus-select function, so a
        /// regularity passing several tests takes the earliest.
        /// </summary>
        private void AddPage()
        {
            foreach (AssignerRegularity regularity in wrapperInstance)
            {
                string itemText;
                BusSelectFunction busSelectFunction;
                if (PathRegularityConfig.IsAux(regularity))
                {
                    itemText = "Aux";
                    busSelectFunction = GroupSharedFunctions.AuxBusSelectFunction;
                }
                else if (PathRegularityConfig.IsStem(regularity))
                {
                    itemText = "Stem";
                    busSelectFunction = GroupSharedFunctions.StemBusSelectFunction;
                }
                else if (PathRegularityConfig.IsMaster(regularity))
                {
                    itemText = "Master";
                    busSelectFunction = GroupSharedFunctions.MasterBusSelectFunction;
                }
                else if (PathRegularityConfig.IsMixMinus(regularity))
                {
                    itemText = "Mix Minus";
                    busSelectFunction = GroupSharedFunctions.MixMinusBusSelectFunction;
                }
                else if (PathRegularityConfig.IsTrackBus(regularity))
                {
                    itemText = "Track Bus";
                    busSelectFunction = GroupSharedFunctions.TrackBusSelectFunction;
                }
                else
                {
                    // If the assert does not stop execution, continue skips the regularity, so it
                    // gets no paging function and no dataMap entry.
                    PriroraAssert.Assert(false, "BayGroups BuildBusPagingFunctions() needs support for another regularity");
                    continue;
                }

                // The ids come from the regularity's text, so one printing as Aux yields
                // "BayPaging.Aux" and range id "BayPaging.Aux.Range".
                PagingFunction busPagingFunction = new PagingFunction(
                    "BayPaging." + regularity.ToString(),
                    AssignerRegularity.AllRegularities,
                    0, 0,
                    itemText, regularity,
                    "BayPaging." + regularity.ToString() + ".Range",
                    LedColourType.Default, optionsInstance[regularity],
                    true);

                busSelectFunction.RegisterPagingFunction(busPagingFunction);
                // The indexer overwrites any earlier entry, so if wrapperInstance yields a
                // regularity twice, only the last paging function stays in dataMap.
                dataMap[regularity] = busPagingFunction;
            }
        }

        private void QuoteWindow()
        {
            // The toggle object is not kept here. Only its Id, read through the AssignableFunction
            // cast, is saved in fontPosition.
            fontPosition = ((AssignableFunction)new ToggleSwitchFunction(
                "BayPathLock",
                AssignerRegularity.AllRegularities,
                0, 0, new[] { "Lock", "Path Lock" }, true)).Id;

            // Appending control.ToString() gives each location's helper a distinct name. The
            // helper instances themselves are not stored.
            foreach (AssignerControlLocation control
                in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                new EffectsRackSlotIdToRegularityRegularHelper(
                    "BayInsertedRackSlotHelper" + control.ToString(),
                    AssignerRegularity.Hydra,
                    1, 0);
            }
        }

        private void UnregisterControl()
        {
            // Selects layerable regularities that have both input reorder and intercancelling A/B
            // inputs, then flattens their function group specifiers into one array.
            FunctionGroupSpecifier[] reassignMatrixSwitchableFuncs = PathRegularityConfig.AllLayerablePathRegularities
                .Where(x => PathRegularityConfig.HasInputReorder(x) && PathRegularityConfig.HasIntercancellingABInputs(x))
                .SelectMany(x => GetFunctionGroupSpecifiers(x))
                .ToArray();

            // The A side carries no function id, while the B side is tied to
            // SelectedPathInputBActiveFunctionId at the Detail location.
            new LedDrivenGroupSwapper(
                ".ReassignMatrix",
                "InputDetailsFunctions",
                "ReassignMatrixSwap",
                reassignMatrixSwitchableFuncs,
                new LedDrivenGroupSwapper.FunctionDetails(null, "InputDetailsFunctions.SwitchableReassignMatrixFuncs A", null),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId(GroupSharedFunctions.SelectedPathInputBActiveFunctionId,
                AssignerFunctionLocation.Detail), "InputDetailsFunctions.SwitchableReassignMatrixFuncs B", null));
            
            // Uses a looser test than the reassign-matrix set: stereo input functions or
            // format-aware trim, still combined with intercancelling A/B inputs. A regularity can
            // therefore land in both arrays.
            FunctionGroupSpecifier[] inputSwitchableFuncs = PathRegularityConfig.AllLayerablePathRegularities
                .Where(x => (PathRegularityConfig.HasStereoInputFunctions(x) || PathRegularityConfig.HasFormatAwareInputTrim(x))
                            && PathRegularityConfig.HasIntercancellingABInputs(x))
                .SelectMany(x => GetFunctionGroupSpecifiers(x))
                .ToArray();

            new LedDrivenGroupSwapper(
                ".InputFuncs",
                "InputDetailsFunctions",
                "StereoFuncsSwap",
                inputSwitchableFuncs,
                new LedDrivenGroupSwapper.FunctionDetails(null, "InputDetailsFunctions.SwitchableInputFuncs A", null),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId(GroupSharedFunctions.SelectedPathInputBActiveFunctionId,
                AssignerFunctionLocation.Detail), "InputDetailsFunctions.SwitchableInputFuncs B", null));
        }
    }
}
