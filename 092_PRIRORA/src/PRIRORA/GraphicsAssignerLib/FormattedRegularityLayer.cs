/*
 * Presents the regulars shown by a path number map viewer control for one regularity as a
 * zero-based list, where list index i corresponds to display number i + 1. Lookups go through the
 * viewer's DisplayToRegular and DisplayNumbers tables. Every ValueChanged from the viewer is
 * forwarded to OnLayerChanged subscribers as (0, -1). Subscriptions to the two start-index events
 * are ignored.
 */
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class FormattedRegularityLayer : IAssignerLayer
    {
        private readonly AssignerRegularity regType;
        private readonly PathNumMapViewerControl mapViewer;
        private LayerChangeDelegate backing_OnLayerChanged;

        public FormattedRegularityLayer(AssignerRegularity regularity)
        {
            regType = regularity;
            mapViewer = PathNumMapViewer.TheViewer.GetMapViewerControl(regularity);
            mapViewer.ValueChanged += UnregisterTemplate;
        }

        public event LayerChangeDelegate OnLayerChanged
        {
            add
            {
                // Subscribers are combined without a lock: the new delegate is stored only if the
                // field still holds the value read, otherwise the loop retries with the newer
                // value, so concurrent adds or removes are not lost.
                LayerChangeDelegate oldBacking, curBacking = backing_OnLayerChanged;
                do
                {
                    oldBacking = curBacking;
                    LayerChangeDelegate newBacking = oldBacking + value;
                    curBacking = Interlocked.CompareExchange(ref backing_OnLayerChanged, newBacking, oldBacking);
                } while (curBacking != oldBacking);
            }
            remove
            {
                LayerChangeDelegate oldBacking, curBacking = backing_OnLayerChanged;
                do
                {
                    oldBacking = curBacking;
                    LayerChangeDelegate newBacking = oldBacking - value;
                    curBacking = Interlocked.CompareExchange(ref backing_OnLayerChanged, newBacking, oldBacking);
                } while (curBacking != oldBacking);
            }
        }

        event ResetStartIndexDelegate IAssignerLayer.OnResetStartIndex
        {
            add { }
            remove { }
        }

        event SetStartIndexDelegate IAssignerLayer.OnSetStartIndex
        {
            add { }
            remove { }
        }

        private void UnregisterTemplate(object seed, System.EventArgs args)
        {
            // Copying to a local means a removal on another thread between the null check and the
            // call cannot make the call hit null.
            var local_onLayerChanged = backing_OnLayerChanged;

            // Event will be null if there are no subscribers
            if (local_onLayerChanged != null)
                local_onLayerChanged(0, -1);
        }

        public bool GetRegular(int index, out int regular, out AssignerRegularity regularity)
        {
            Layers.LayerElementFlagEnum _;
            return GetElementAt(index, out regular, out regularity, out _);
        }

        public bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out Layers.LayerElementFlagEnum elementFlag)
        {
            elementFlag = Layers.LayerElementFlagEnum.None;
            regularity = regType;
            // Index 0 looks up display number 1; false means no regular is mapped to that display
            // number.
            return mapViewer.DisplayToRegular.TryGetValue(1 + index, out regular);
        }

        public int GetNumberOfRegulars()
        {
            return mapViewer.VisibleRegulars.Count;
        }

        public bool GetLastRegular(out int regular, out AssignerRegularity regularity)
        {
            var displayNumbers = mapViewer.VisibleDisplayNumbers;
            if (displayNumbers.Count > 0)
                return GetRegular(displayNumbers.Last() - 1, out regular, out regularity);
            regular = 0;
            regularity = regType;
            return false;
        }

        public int IndexOfRegular(int index, int regular, AssignerRegularity regularity)
        {
            if (regularity != regType)
                return -1;
            // A regular outside the regularity's range, beyond the DisplayNumbers table, or mapped
            // to display number -1 has no position.
            if (regular < regularity.Min() || regular > regularity.Max())
                return -1;
            IReadOnlyList<int> regularToDispNumber = mapViewer.DisplayNumbers;
            if (regular < 0 || regular >= regularToDispNumber.Count)
                return -1;
            var dispNumber = regularToDispNumber[regular];
            if (dispNumber == -1)
                return -1;
            // The position counts only at or after the start index, e.g. display number 5 gives 4,
            // which is found for index 3 but gives -1 for index 5.
            var ans = dispNumber - 1;
            if (ans >= index)
                return ans;
            else
                return -1;
        }

        public int GetNumberOfFunctionIndexes()
        {
            return -1;
        }
    }
}
