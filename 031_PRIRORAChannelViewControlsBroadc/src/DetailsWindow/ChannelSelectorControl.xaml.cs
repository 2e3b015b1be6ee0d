using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
	/// <summary>
	/// Interaction logic for ChannelSelectorControl.xaml
	/// </summary>
	public partial class ChannelSelectorControl : UserControl
	{
		#region *** Constructors ***

		/// <summary>
		/// Создаёт экземпляр класса
		/// </summary>
		public ChannelSelectorControl( )
		{
			// Loads the selector layout from XAML; its named elements are null until this returns,
			// so any further setup must follow.
			InitializeComponent( );
		}

		#endregion
  }
}
