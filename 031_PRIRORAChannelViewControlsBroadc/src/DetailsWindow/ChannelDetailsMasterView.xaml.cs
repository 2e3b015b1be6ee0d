using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
	/// <summary>
	/// Interaction logic for ChannelDetailsMasterView.xaml
	/// </summary>
	public partial class ChannelDetailsMasterView : UserControl
	{
		#region *** Constructors ***

		/// <summary>
		/// Создаёт экземпляр класса
		/// </summary>
		public ChannelDetailsMasterView( )
		{
			// InitializeComponent loads the XAML layout and wires named elements; anything
			// touching those elements must run after this call, or they are still null.
			InitializeComponent( );
		}

		#endregion
	}
}
