/*
 * Offers a switch to clear all channel attentions plus an LED showing whether any is engaged.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasChannelAttentions
    {
        LedSwitchAssignerControlViewModel ClearAllChannelAttentions { get; }
        
        LedAssignerControlViewModel AnyAttentionEngaged { get; }
    }
}
