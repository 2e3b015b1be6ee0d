namespace PRIRORA.ViewModel.Connectivity
{
	/// <summary>
	/// Represents the connection status of an application,
	/// e.g. Views
	/// </summary>
	public class ClientConnectionStatusViewModel : PRIRORA.UIFramework.ViewModel
	{
		private PRIRORA.NetworkTypes.ClientConnectionStatus _value;

		#region CTor

		public ClientConnectionStatusViewModel()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// the current connection status
		/// </summary>
		public PRIRORA.NetworkTypes.ClientConnectionStatus Value
		{

			get
			{
				return _value;
			}
			set
			{
				// Setting the same status again raises no change notification.
				if (_value == value)
				{
					return;
				}
				_value = value;
				OnPropertyChanged( "Value" );
			}
		}

		#endregion


	}
}
