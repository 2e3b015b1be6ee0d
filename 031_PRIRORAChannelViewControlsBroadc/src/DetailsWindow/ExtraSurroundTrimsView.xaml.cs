using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
	/// <summary>
	/// Interaction logic for ExtraSurroundTrimsView.xaml
	/// </summary>
	public partial class ExtraSurroundTrimsView : UserControl
	{
		#region *** Constructors ***

		/// <summary>
		/// Создаёт экземпляр класса
		/// </summary>
		public ExtraSurroundTrimsView( )
		{
			// Builds the trim faders from the XAML layout; named elements stay null until this
			// call completes, so later setup must follow it.
			InitializeComponent( );
		}

		#endregion
	}
}
