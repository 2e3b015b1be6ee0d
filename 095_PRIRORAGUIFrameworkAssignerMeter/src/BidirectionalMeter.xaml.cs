/*
 * Pushes its MaxDisplayBars value into a MeterViewModel data context, both when the property
 * changes and when the data context changes, so the view model holds the control's value whichever
 * is set last.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Interaction logic for BidirectionalMeter usercontrol 
	/// </summary>
	public partial class BidirectionalMeter : UserControl
	{
		public static readonly DependencyProperty MaxDisplayBarsProperty = DependencyProperty.Register(
			"MaxDisplayBars",
			typeof(int),
			typeof(BidirectionalMeter),
			new PropertyMetadata(1, delegate(DependencyObject o, DependencyPropertyChangedEventArgs args) { ((BidirectionalMeter)o).PublishQueue(); }));

		/// <summary>
		/// Controlling Constructor
		/// </summary>
		public BidirectionalMeter()
		{
			// Subscribed before InitializeComponent so a DataContext assigned while the XAML loads
			// still reaches PublishQueue.
			DataContextChanged += OnDataContextChanged;
			InitializeComponent();
		}


		/// <summary>
		/// DataContextChanged event handler
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			PublishQueue();
		}

		private void PublishQueue()
		{
		    // Any other data context type, or null, is ignored.
		    if (DataContext is MeterViewModel context)
		    {
		        context.MaxDisplayBars = MaxDisplayBars;
		    }
        }

		public int MaxDisplayBars
		{
			get { return (int)GetValue(MaxDisplayBarsProperty); }
			set { SetValue(MaxDisplayBarsProperty, value); }
		}
	}
}
