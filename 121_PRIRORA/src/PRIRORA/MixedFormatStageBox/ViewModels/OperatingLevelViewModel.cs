/*
 * Models a device operating level: a fixed list of supported integer values taken from
 * OperatingLevels.Values when the object is built, plus an integer control bound to the device's
 * OperatingLevel function.
 */
using System.Collections.ObjectModel;
using MixedFormatStageBox.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public sealed class OperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        private readonly ReadOnlyObservableCollection<int> supportedValues;

        public OperatingLevelViewModel()
        {
            // ObservableCollection copies the values when it is built, and no reference to it is
            // kept. The exposed list is therefore read-only and fixed for this object's life.
            supportedValues = new ReadOnlyObservableCollection<int>(
                new ObservableCollection<int>(OperatingLevels.Values));
            AddChildren(
                Value = new RealAsIntAssignerControlViewModel()
            );
        }

        /// <summary>
        /// Returns the same read-only list on every call. Callers cannot add or remove levels
        /// through it.
        /// </summary>
        public ReadOnlyObservableCollection<int> SupportedValues
        {
            get { return supportedValues; }
        }

        /// <summary>
        /// Control name and function name differ: binds as
        /// "PRIRORA.MixedFormatStageBox.DeviceParameterId.OperatingLevel".
        /// </summary>
        [DeviceFunctionAssignableControl("OperatingLevelValue", "OperatingLevel")]
        public RealAsIntAssignerControlViewModel Value { get; private set; }
    }
}
