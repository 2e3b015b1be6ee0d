/*
 * Offers the device operating level as an integer-valued control, together with a fixed list of
 * supported levels taken from OperatingLevels.Values at construction.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System.Collections.ObjectModel;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class CompensatedOperatingLevelViewModel : ContainerViewModel, IOperatingLevel
    {
        private readonly ReadOnlyObservableCollection<int> supportedValues;
        private RealAsIntAssignerControlViewModel valueControl;

        public CompensatedOperatingLevelViewModel()
        {
            // The values are copied into a new ObservableCollection and wrapped read-only, so
            // callers cannot add or remove entries. Later changes to OperatingLevels.Values are
            // not seen here.
            supportedValues = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(OperatingLevels.Values));

            AddChildren(new UIFramework.ViewModel[]
            {
                Value = new RealAsIntAssignerControlViewModel()
            });
        }

        public ReadOnlyObservableCollection<int> SupportedValues
        {
            get { return supportedValues; }
        }

        [AssignableControl("OperatingLevel", "PRIRORA.SB_32_24.CompensatedDeviceParameterId.OperatingLevel")]
        public RealAsIntAssignerControlViewModel Value
        {
            get { return valueControl; }
            private set { valueControl = value; }
        }
    }
}
