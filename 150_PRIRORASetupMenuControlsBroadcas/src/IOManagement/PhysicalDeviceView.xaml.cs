/*
 * Adds two bindable dependency properties to this UserControl, IoStyle (default IoStyle.Default)
 * and IsDanteEnabled (default false), and a click handler that toggles the Checked state of the
 * DantePane element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <HTML>
	///  Interaction logic for PhysicalDeviceView.xaml
	/// </HTML>
	public partial class PhysicalDeviceView : UserControl
	{
		public static readonly DependencyProperty IoStyleProperty =
			DependencyProperty.Register( "IoStyle", typeof (IoStyle), typeof (PhysicalDeviceView), new PropertyMetadata(IoStyle.Default) );

		public static readonly DependencyProperty IsDanteEnabledProperty =
			DependencyProperty.Register("IsDanteEnabled", typeof (Boolean), typeof (PhysicalDeviceView),
				new PropertyMetadata(false));

		public PhysicalDeviceView()
		{
			InitializeComponent();
		}

		private void ExpandButton_Click( object sender, RoutedEventArgs e )
		{
			// This flips rather than sets the value, so two clicks return the pane to its previous
			// state.
			DantePane.Checked = !DantePane.Checked;
		}

		/// <summary>
		/// This wrapper only forwards to GetValue/SetValue. Keep extra logic out of it, because
		/// XAML bindings and styles set the dependency property directly and skip this setter.
		/// </summary>
		public IoStyle IoStyle
		{
			get { return (IoStyle)GetValue( IoStyleProperty ); }
			set { SetValue( IoStyleProperty, value ); }
		}

		public bool IsDanteEnabled
		{
			get { return (Boolean)GetValue( IsDanteEnabledProperty ); }
			set { SetValue( IsDanteEnabledProperty, value ); }
		}
	}
}
