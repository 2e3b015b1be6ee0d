using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
	/// <summary>
	/// Interaction logic for ChannelDetailsStemView.xaml
	/// </summary>
	public partial class ChannelDetailsStemView : UserControl
	{
		#region *** Constructors ***

		/// <summary>
		/// Создаёт экземпляр класса
		/// </summary>
		public ChannelDetailsStemView( )
		{
			// Loads the XAML layout and creates named elements; code using them belongs after this
			// call, since before it they are null.
			InitializeComponent( );
		}

		#endregion
	}
}
