using System;
using System.Globalization;
using System.Linq;
using PRIRORA.WelveZo;

using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib;
using Channel = DanteFacade.Routing.Channel;

namespace PRIRORA.DraneNo.IODevice
{
	public abstract class GenericDanteDeviceAudioChannel : DanteDeviceIO, INamed
	{
		private StringDeviceParameter nameParameter;
		private StringDeviceParameter labelParameter;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="channelDomainsProvider">An implementation of <see cref="IProvidesChannelDomains"/></param>
		/// <param name="routingChannel">Routing <see cref="Channel"/> from the Dante API</param>
		protected GenericDanteDeviceAudioChannel(IProvidesChannelDomains channelDomainsProvider, Channel routingChannel = null)
			: base(channelDomainsProvider)
		{
			RoutingChannel = routingChannel;
		}

		
		/// <summary>
		/// By default the name is the channel number in invariant culture, e.g. "12".
		/// </summary>
		protected virtual string GenerateName()
		{
			return Number.ToString(CultureInfo.InvariantCulture);
		}

        protected virtual string GenerateLabel()
        {
            return string.Empty;
        }

		protected abstract void RegisterForLabelChanges();
		protected abstract void UnregisterForLabelChanges();

		/// <summary>
		/// Setting the name parameter will cause the name to be refreshed.
		/// </summary>
		public StringDeviceParameter NameParameter
		{
			get { return nameParameter; }
			set
			{
				// The name refresh runs on every set, including set to null, in which case it does
				// nothing.
				nameParameter = value;
				((INamed)this).RefreshName();
			}
		}

        /// <summary>
        /// Setting the label parameter re-registers for label changes and
        /// causes the label to be refreshed.
        /// </summary>
        public StringDeviceParameter LabelParameter
		{
			get { return labelParameter; }
			set
			{
				// Unregistering before the field changes detaches the handlers from the old label
				// parameter, not the new one.
				UnregisterForLabelChanges();
                labelParameter = value;
                RegisterForLabelChanges();

				((INamed)this).RefreshLabel();
			}
		}

		void INamed.RegisterForLabelChanges()
		{
			RegisterForLabelChanges();
		}

		void INamed.UnregisterForLabelChanges()
		{
			UnregisterForLabelChanges();
		}

		/// <summary>
		/// Invoked when the channel name property is set. Can also be manually invoked.
		/// </summary>
		void INamed.RefreshName()
		{
			
			NameParameter?.ProcessNativeValue(GenerateName());
		}

		/// <summary>
		/// Can be manually invoked in the event the channel for some reason wants to refresh the channel label.
        /// Generates the label that is pushed in to the dante api to the core of the device.
        ///  Label =  Name :  Friendly Name. 
		/// </summary>
		void INamed.RefreshLabel()
		{
			string number = GenerateName();
			string friendlyName= GenerateLabel();

			// By default, label = name (string number)
			if (string.IsNullOrEmpty(friendlyName) || uint.TryParse(friendlyName, out var parsedNumber) && parsedNumber == Number || friendlyName.Equals(number))
			{
				PushComponentName(number);
			}
			// Otherwise the label is the name followed by a colon and the friendly name.
			else
			{
				PushComponentName(number + ": " + friendlyName);
			}
		}

		#region Custom Label Stuff

		/// <summary>
		/// Custom labels are not supported; requests are always refused and the callbacks are never
		/// called.
		/// </summary>
		bool INamed.RequestSetLabel(string newLabel, Action onLabelUpdated)
		{
			return false;
		}

		bool INamed.RequestRemoveLabel(Action onLabelRemoved)
		{
			return false;
		}

		#endregion
	}
}
