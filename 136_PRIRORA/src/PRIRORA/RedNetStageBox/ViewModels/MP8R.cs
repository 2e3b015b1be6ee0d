/*
 * Defines the MP8R device view model, which holds one channel container of eight inputs, and the
 * classification handler that creates it. Also defines two attributes that build control function
 * names from a prefix and a name. Regular turns the zero-based Index into a one-based number.
 */
using System;
using PRIRORA.RedNetStageBox.ViewModels.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using Constants = PRIRORA.RedNetStageBox.ViewModels.Annotations.Constants;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.RedNetStageBox.ViewModels
{
    #region ViewModels
    /// <summary>
    /// The regularity and prefix together define how assigner scope names for this device are
    /// formed.
    /// </summary>
    [ScopeNamePrefix("NetIoRedNetMP8R.")]
    [DeviceClassification("MP8R", false)]
    [ScopeRegularity(Regularity)]
    public class MP8R_ViewModel : DanteDeviceViewModel, IHasChannels
    {
        private readonly IChannelsVm _channels;

        public MP8R_ViewModel()
        {
            // Creates the eight-input channel container and registers it as a child.
            AddChildren(new ViewModel[]{
                (_channels = new ChannelsViewModel(8)) as ViewModel});
        }

        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        [AssignableComponent("Channels")]
        public IChannelsVm Channels => _channels;
    }
    #endregion

    #region DeviceClassificationsHandler
    [DeviceClassification("MP8R", false)]
    public sealed class MP8R_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // Returns a new view model on every call.
            return new MP8R_ViewModel();
        }
    }
	#endregion
}

namespace PRIRORA.RedNetStageBox.ViewModels.Annotations
{
    public class AssignableParameterAttribute : AssignableControlAttribute
        {
            protected AssignableParameterAttribute(string controlName, string functionName)
                : base(controlName, typeof(Constants).Namespace + "." + functionName) { }

            public AssignableParameterAttribute(string name)
                : this(name, name) { }
        }

		public class MP8R_AssignableParameterAttribute : AssignableControlAttribute
		{
			public MP8R_AssignableParameterAttribute(string controlName, string functionName)
				: base(controlName, "MP8R" + "." + functionName) { }

			public MP8R_AssignableParameterAttribute(string name)
				: this(name, name) { }
		}
}
