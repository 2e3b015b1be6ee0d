using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace MeterDataManager
{
	using Assigner = PRIRORA.AssignerLib.Assigner;

	/// <summary>
	/// Holds the network-wide ConnectivityMode. Until the first notification arrives,
	/// ConnectivityMode keeps its default value.
	/// </summary>
	internal class ConnectivityModeListener : Singleton<ConnectivityModeListener>
	{
		internal event EventHandler ConnectivityModeChanged;
		public ConnectivityMode ConnectivityMode { get; private set; }

		public ConnectivityModeListener()
		{
			AutoEventAssignerControl control = new AutoEventAssignerControl("MeterDataManager.ConnectivityModeListener.ConnectivityMode",
				AssignerRegularity.NotifyIfChange);
			control.DisplayChanged += OnDisplayChanged;
			Assigner.TheAssigner.AssignById(
				control,
				new FunctionId("ConnectivityMode"), AssignerFunctionLocation.NetworkWide);
		}

		private void OnDisplayChanged(object
				sender,
			ValueEventArgs
				e)
		{
			// Only enum arguments update the mode and raise the event. Anything else asserts and
			// leaves the mode unchanged.
			if (e is EnumValueEventArgs<ConnectivityMode> enumValueEventArgs)
			{
				ConnectivityMode = enumValueEventArgs.EnumValue;
				ConnectivityModeChanged?.Invoke(this, EventArgs.Empty);
			}
			else
			{
				PriroraAssert.Fail($"Invalid args received: {e}");
			}
		}
	}
}
