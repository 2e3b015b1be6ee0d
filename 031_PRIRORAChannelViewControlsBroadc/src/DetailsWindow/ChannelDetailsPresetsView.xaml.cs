using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
	/// <summary>
	/// Interaction logic for ChannelDetailsPresetsView.xaml
	/// </summary>
	public partial class ChannelDetailsPresetsView : UserControl
	{
		#region *** Constructors ***

		/// <summary>
		/// Создаёт экземпляр класса
		/// </summary>
		public ChannelDetailsPresetsView( )
		{
			// Loads the presets layout from XAML; named elements exist only after this call, so
			// initialization using them must come afterwards.
			InitializeComponent( );
		}

		#endregion
	}
}
