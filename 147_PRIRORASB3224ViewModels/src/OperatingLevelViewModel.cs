/*
 * Exposes the device operating level as an integer control, together with a fixed read-only list
 * of the levels it accepts.
 */
using System.Collections.ObjectModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class OperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        private readonly ReadOnlyObservableCollection<int> _supportedValues;

        public OperatingLevelViewModel()
        {
            // The list is copied once from OperatingLevels.Values and wrapped read-only, so
            // consumers can observe it but not change it.
            _supportedValues = new(new ObservableCollection<int>(OperatingLevels.Values));
            AddChildren(Value = new RealAsIntAssignerControlViewModel());
        }
        public ReadOnlyObservableCollection<int> SupportedValues => _supportedValues;

        [AssignableControl("OperatingLevel", "PRIRORA.SB_32_24.DeviceParameterId.OperatingLevel")]
        public RealAsIntAssignerControlViewModel Value { get; private set; }
    }
}
