/*
 * Exposes a device operating level as a single integer control child, together with a fixed list
 * of allowed levels copied once from OperatingLevels.Values during construction.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System.Collections.ObjectModel;

namespace PRIRORA.DanteStageBoxGUI.ViewModels {
	public sealed class CompensatedOperatingLevelViewModel : ContainerViewModel, IOperatingLevel {
		readonly ReadOnlyObservableCollection<int> supportedValues;
		public CompensatedOperatingLevelViewModel() {
			// The inner ObservableCollection is held only by this wrapper, so the read-only view
			// cannot be changed and the list stays as it was built.
			supportedValues = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(OperatingLevels.Values));
			AddChildren(new ViewModel[]{Value = new RealAsIntAssignerControlViewModel()});
		}

		/// <summary>
		/// Gets the object to use to get the available operating level settings.
		/// </summary>
		public ReadOnlyObservableCollection<int> SupportedValues {
			get {
				return supportedValues;
			}
		}

		/// <summary>
		/// Assigned once in the constructor; the private setter stops consumers from replacing the
		/// control.
		/// </summary>
		[AssignableCompensatedDeviceControlAttribute("OperatingLevelValue", "OperatingLevel")]
		public RealAsIntAssignerControlViewModel Value {
			get;
			private set;
		}
	}
}
