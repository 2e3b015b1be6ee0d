/*
 * Live DAW control-signal meter bar. It builds static brushes before XAML loads, wires load,
 * unload and visibility handlers, and then creates a bar host interface that reports overload back
 * to this control.
 */
using System.Windows;
using System.Windows.Threading;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public partial class LiveDawControlSignalMeterBar : DawControlSignalMeterBar, IHandlesMeterOverloadUpdates
	{
		public LiveDawControlSignalMeterBar()
		{
			TryCreateStaticBrushes();

			InitializeComponent();

			Loaded += OnControlLoaded;
			Unloaded += OnControlUnloaded;
			IsVisibleChanged += OnControlVisibleChanged;

			// Must follow InitializeComponent, because MeterBarVisualWrapper is an element created
			// by the XAML; this instance is passed as the overload handler.
			BarVisualHostInterface = new DawSignalMeterBarVisualHostInterface(NumMeterSegments, MeterBarVisualWrapper, this);
		}

		public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(
			nameof(ZoomMode),
			typeof(bool),
			typeof(LiveDawControlSignalMeterBar),
			new PropertyMetadata(false)
		);

		public bool ZoomMode
		{
			get { return (bool)GetValue(ZoomModeProperty); }
			set { SetValue(ZoomModeProperty, value); }
		}

		protected override Size GetBarRenderSize()
		{
			return new Size(MeterBarBorder.ActualWidth, MeterBarBorder.ActualHeight);
		}

		void IHandlesMeterOverloadUpdates.UpdateOverloadState(bool showOverload)
		{
			// BeginInvoke queues the Overload write on the control's dispatcher rather than
			// running it inline, so the caller does not wait for it.
			Dispatcher.BeginInvoke(() =>
			{
				Overload = showOverload;
			});
		}
	}
}
