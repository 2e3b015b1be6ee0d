/*
 * Groups gain compensation controls: a gain point, a trim label and a pair of clip flags. The clip
 * flag interface lives in the nested Interfaces namespace, brought into scope by the inner using
 * directive.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    using Interfaces;

    public interface IHasGainCompensation
    {
        RealAssignerControlViewModel CompensationGainPoint { get; }
        LabelDisplayViewModel CompensatingTrim { get; }
        IHasCompensationSignalClipFlags SignalClipFlags { get; }
    }

    namespace Interfaces
    {
        public interface IHasCompensationSignalClipFlags
        {
            LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; }
            LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; }
        }


    }
}
