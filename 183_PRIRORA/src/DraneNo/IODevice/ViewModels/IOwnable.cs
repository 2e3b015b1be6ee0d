/*
 * Ownership contract: an ownable item exposes an IOwnership, which holds the owner's name, the
 * local ownership state as an enum control and a local ownership switch. Both interfaces raise
 * PropertyChanged.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IOwnable : INotifyPropertyChanged
    {
        IOwnership Ownership { get; }
    }

    public interface IOwnership : INotifyPropertyChanged
	{
		LabelDisplayViewModel OwnerName { get; }
		EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; }
		LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; }
	}
}
