/*
 * Describes a contiguous run of regulars of one regularity, from myMin to myMax inclusive, where
 * list index i is regular myMin + i. Subscriptions to all three layer events are ignored, so this
 * layer raises no change notifications.
 */
using PRIRORA.NetworkTypes;
namespace PRIRORA.GraphicsAssignerLib
{
    public class HomogeneousLayer : IAssignerLayer
    {
        AssignerRegularity regType;
        int myMin;
        int myMax;

        public HomogeneousLayer(AssignerRegularity regularity, int min, int max)
        {
            regType = regularity;
            // Bounds are clamped to the regularity's range, and an inverted range collapses to a
            // single element, e.g. min 50 and max 10 within 1 to 100 become 50 to 50.
            if (min < regularity.Min())
                min = regularity.Min();
            if (max > regularity.Max())
                max = regularity.Max();
            if (max < min)
                max = min;
            myMin = min;
            myMax = max;
        }

        public HomogeneousLayer(AssignerRegularity regularity) : this(regularity, regularity.Min(), regularity.Max()) { }

        //IAssignerLayer
        event LayerChangeDelegate IAssignerLayer.OnLayerChanged
        {
            add {   //currently doing nothing
            }
            remove {
            }
        }
        event ResetStartIndexDelegate IAssignerLayer.OnResetStartIndex {
            add { }
            remove { }
        }
        event SetStartIndexDelegate IAssignerLayer.OnSetStartIndex {
            add { }
            remove { }
        }

        public bool GetRegular(int index, out int regular, out AssignerRegularity regularity)
        {
            Layers.LayerElementFlagEnum _;
            return GetElementAt(index, out regular, out regularity, out _);
        }

        public bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out Layers.LayerElementFlagEnum elementFlag)
        {
            regularity = regType;
            elementFlag = Layers.LayerElementFlagEnum.None;
            // Indexes outside 0 to count - 1 report regular 0 and false.
            if (index < 0 || index >= GetNumberOfRegulars())
            {
                regular = 0;
                return false;
            } else
            {
                regular = myMin + index;
                return true;
            }
        }

        public int GetNumberOfRegulars()
        {
            return myMax - myMin + 1;
        }

        public bool GetLastRegular(out int regular, out AssignerRegularity regularity)
        {
            regularity = regType;
            // Returns true unconditionally, since the constructor leaves myMax no lower than
            // myMin, so the range is never empty.
            regular = myMax;
            return true;
        }

        public int IndexOfRegular(int index, int regular, AssignerRegularity regularity)
        {
            if (regularity != regType)
                return -1;
            if (regular < myMin || regular > myMax)
                return -1;
            // The position is the offset from myMin and is returned only if it is not before the
            // start index, e.g. myMin 10 and regular 14 give 4, which index 5 rejects with -1.
            var ans = regular - myMin;
            if (ans >= index)
                return ans;
            else return -1;
        }

        public int GetNumberOfFunctionIndexes()
        {
            return -1;
        }
    }
}
