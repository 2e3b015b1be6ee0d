/*
 * Exposes a fixed list of supported operating levels, copied from OperatingLevels.Values, and a
 * single integer-valued control for the current level, added as a child.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DanteStageBox;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public sealed class OperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        private readonly ReadOnlyObservableCollection<int> _operatingLevels;

        public OperatingLevelViewModel()
        {
            // The values are copied once into an ObservableCollection that nothing else
            // references, so SupportedValues never changes after construction.
            _operatingLevels = new ReadOnlyObservableCollection<int>(
                new ObservableCollection<int>((IEnumerable<int>)OperatingLevels.Values));

            AddChildren(Value = new RealAsIntAssignerControlViewModel());
        }

        public ReadOnlyObservableCollection<int> SupportedValues
        {
            get
            {
                return _operatingLevels;
            }
        }

        [AssignableDeviceControlAttribute("OperatingLevelValue", "OperatingLevel")]
        public RealAsIntAssignerControlViewModel Value
        {
            get
            {
                return _value;
            }
            private set
            {
                _value = value;
            }
        }
        /// <summary>
        /// Backing field for Value, assigned only in the constructor through the private setter.
        /// </summary>
        private RealAsIntAssignerControlViewModel _value;
    }
}
