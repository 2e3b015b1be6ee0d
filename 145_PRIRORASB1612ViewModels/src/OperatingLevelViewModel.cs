using System.Collections.ObjectModel;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    using System.Collections.Generic;

    public sealed class OperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        public OperatingLevelViewModel()
        {
            // The supported levels are copied once at construction into a read-only collection, so
            // later changes to OperatingLevels.Values do not reach this list.
            _supportedValues = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>((IEnumerable<int>)OperatingLevels.Values));
            // Value is the single child. Its function is a device parameter (DeviceParameterId), so
            // it is published under the device rather than a channel.
            AddChildren(Value = new RealAsIntAssignerControlViewModel());
        }

        #region Implementation of IOperatingLevel

        public ReadOnlyObservableCollection<int> SupportedValues => _supportedValues;

        /// <summary>
        /// Gets the operating level display and value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [AssignableControl("OperatingLevel", "PRIRORA.SB_16_12.DeviceParameterId.OperatingLevel")]
        public RealAsIntAssignerControlViewModel Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        #endregion

        private readonly ReadOnlyObservableCollection<int> _supportedValues;

        private RealAsIntAssignerControlViewModel _value;
    }
}
