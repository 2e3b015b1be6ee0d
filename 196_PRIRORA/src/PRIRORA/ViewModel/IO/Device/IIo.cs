/*
 * Describes an IO with a name, route names and change notification, and applies a default prefix
 * to its name.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    public interface IIo : INotifyPropertyChanged
    {
        NameViewModel Name { get; }
        RouteNamesAssignerControlViewModel RouteNames { get; }
        void ApplyDefaultNamePrefix(string namePrefix);
    }
}
