using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using SingleMeterBarInfo = PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo;

namespace GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Interaction logic for BidirectionalMeterBar.xaml
	/// </summary>
	internal partial class BidirectionalMeterBar : PRIRORA.GUIFramework.Assigner.Meters.MeterBarControl
	{
		private int m_barNo;

		/// <summary>
		/// Created by the first instance and then shared by all of them; every visible bar adds its
		/// own Tick handler.
		/// </summary>
		private static DispatcherTimer s_refreshTimer = null;
		private const double INIT_DISPLAY_DB_VAL = 0.0;
		private double m_rawMeterValueDB = INIT_DISPLAY_DB_VAL;
		private double m_proportionComputed = 0.0;
		private double m_proportionOnBars = 0.0;
		private MeterDisplayType m_meterDisplayType = MeterDisplayType.BiDirectional;
		private bool m_valueChanged = false;
		private double m_topMaskSize = 0.0;
		private double m_bottomMaskSize = 0.0;

		private System.Collections.Generic.List<SingleMeterBarInfo> m_singleMeterBarInfoNextMessage =
			new System.Collections.Generic.List<SingleMeterBarInfo>();

		/// <summary>
		/// Controlling Constructor
		/// </summary>
		public BidirectionalMeterBar()
		{
			InitializeComponent();

			// This is the dispatcher timer that will do the meter fill updates.  
			// It's Send priority so few user inputs will be considered more
			// important.
			if (s_refreshTimer == null)
			{
				s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
				s_refreshTimer.Interval = System.TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs);
				s_refreshTimer.IsEnabled = true;
			}
		}

		/// <summary>
		/// Get the current SingleMeterBarInfo
		/// </summary>
		private SingleMeterBarInfo m_MeterInfo
		{
			get
			{
				// A BarNo of -1 (the default) or one past the end of the list means there is
				// nothing to read.
				if (m_barNo >= 0 && m_barNo < m_singleMeterBarInfoNextMessage.Count)
				{
					return m_singleMeterBarInfoNextMessage[m_barNo];
				}
				return null;
			}

		}

		#region Dependency Properties and their handlers
		/// <summary>
		/// Dependency property for bar number on display
		/// </summary>
		public static readonly DependencyProperty BarNoProperty = DependencyProperty.Register(
																		"BarNo", typeof(int), typeof(BidirectionalMeterBar)
																	  , new UIPropertyMetadata(-1, OnBarNoPropertyChanged));
		private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			BidirectionalMeterBar bar = (BidirectionalMeterBar)source;

			// The bar number is stored in a field so that the timer can read it without a
			// dependency property lookup.
			bar.m_barNo = bar.BarNo;
			OnSingleMeterBarsPropertyChanged(source, e);
		}
		/// <summary>
		/// Bar number on display
		/// </summary>
		public int BarNo
		{
			get { return (int)GetValue(BarNoProperty); }
			set { SetValue(BarNoProperty, value); }
		}

		/// <summary>
		/// Dependency property for the single meter information with a group of meter entry
		/// </summary>
		public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register(
																			"SingleMeterBars", typeof(System.Collections.Generic.List<SingleMeterBarInfo>), typeof(BidirectionalMeterBar)
																		  , new PropertyMetadata(OnSingleMeterBarsPropertyChanged));
		private static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			BidirectionalMeterBar bar = (BidirectionalMeterBar)source;

			bar.m_singleMeterBarInfoNextMessage.Clear();

			if (bar.SingleMeterBars == null)
			{
				bar.Visibility = Visibility.Collapsed;
				return;
			}
			else
			{
				// The list is copied, so later edits to the bound list are only seen when the
				// property is set again.
				bar.m_singleMeterBarInfoNextMessage.AddRange(bar.SingleMeterBars.ToArray());
				if (bar.m_barNo < 0 || bar.m_barNo >= bar.m_singleMeterBarInfoNextMessage.Count)
				{
					bar.Visibility = Visibility.Collapsed;
					return;
				}
				// 0 dB counts as the centre value, so this resets both masks to the midpoint and
				// forces them to be written.
				bar.m_rawMeterValueDB = 0.0; // Bad value to FORCE update
				bar.RedisplayMeter(); 
				bar.Visibility = Visibility.Visible;
			}
		}
		/// <summary>
		/// Single meter information with a group of meter entry
		/// </summary>
		public System.Collections.Generic.List<SingleMeterBarInfo> SingleMeterBars
		{
			get { return (System.Collections.Generic.List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
			set { SetValue(SingleMeterBarsProperty, value); }
		}
		#endregion Dependency Properties and their handlers

		/// <summary>
		/// Handle sizing of the meter relative to available area
		/// </summary>
		/// <param name="sizeInfo"></param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			// The two halves of the UniformGrid are the same height, so half the column is the
			// height of one half.
			m_midPoint = UnityColumn.ActualHeight/2.0;
			RedisplayMeter();
		}

		/// <summary>
		/// Handler: timer for update the meter fill (when loaded)
		/// </summary>
		/// <param name="sender">The timer source</param>
		/// <param name="e">Event data</param>
		private void s_refreshTimer_Tick(object sender, EventArgs e)
		{
			double maxMeterDb = 0.0;

			// Don't read meter values for a meter that is not visible.
			if (m_MeterInfo != null && this.IsVisible)
			{
				foreach (MeterEntry meterEntry in m_MeterInfo.MeterEntries)
				{
					double raw = PRIRORA.MeterSlotsLib.MeterSlots.GetRawMeterValue(meterEntry);

					double db;

					// Unusable readings count as 0 dB, which is the centre position, so they never
					// win against a real value.
					if (double.IsNaN(raw) || raw <= 0.0)
					{
						db = 0.0;
					}
					else
					{
						// Get max value for the gain range in dB
						db = 20.0 * Math.Log10(raw);
					}
					// maximize the value to display
					if ( Math.Abs(maxMeterDb) < Math.Abs( db ) )
						{	maxMeterDb = db;	}
				}
			}
		
			m_rawMeterValueDB = maxMeterDb;
			RedisplayMeter();
		}

		private double m_midPoint = 0.0;
		private void RedisplayMeter()
		{
			// Update the visual meter from the current meter value.
			m_proportionComputed = MeterTableScale.GetMeterFill(m_rawMeterValueDB, m_meterDisplayType);
			// The fill is scaled to half the height, because each direction only has one half to
			// fill.
			m_proportionOnBars = m_proportionComputed * m_midPoint;
			if (m_proportionOnBars > m_midPoint)
			{
				m_proportionOnBars = m_midPoint;
			}
			if (m_proportionOnBars < 0.0)
			{
				m_proportionOnBars = 0.0;
			}

			// Mask height left uncovered in the active half. Example: a midpoint of 50 and a fill
			// of 0.3 give a mask of 35.
			double maskSize = Math.Ceiling(m_midPoint - m_proportionOnBars);

			#region Calculate new top and bottom masks for the display
			{
				// 0 dB fully masks both halves and always repaints.
				if (m_rawMeterValueDB == 0.0)
				{
					m_topMaskSize = m_midPoint;
					m_bottomMaskSize = m_midPoint;
					m_valueChanged = true;
				}
				else
				{
					bool isPositive = m_rawMeterValueDB > 0.0;

					// Only the mask of the active half follows the value; the other half is reset
					// to fully masked.
					if (isPositive && maskSize != m_topMaskSize)
					{
						m_topMaskSize = maskSize;
						m_bottomMaskSize = m_midPoint;
						m_valueChanged = true;
					}
					else if (!isPositive && maskSize != m_bottomMaskSize)
					{
						m_topMaskSize = m_midPoint;
						m_bottomMaskSize = maskSize;
						m_valueChanged = true;
					}
				}
			}
			#endregion

			// Finally update the masks on the meter bar
			if (m_valueChanged)
				{
					TopMask.Value = m_topMaskSize;
					BottomMask.Value = m_bottomMaskSize;
					m_valueChanged = false;
				}
			
		}

		/// <summary>
		/// On load...
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnLoad(object sender, RoutedEventArgs e)
		{
			if (this.IsVisible)
			{
				// To forcefully update value
				m_rawMeterValueDB = 0.0; // Bad value to FORCE update
				RedisplayMeter();
				// Attach event handler to the timer
				if (s_refreshTimer != null)
				{
					// A new delegate for the same method is still equal to one added before, so
					// removing it later works. Any handler already added is removed first, so the
					// tick runs only once.
					s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
					s_refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
				}
			}
		}

		/// <summary>
		/// On unload...
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnUnload(object sender, RoutedEventArgs e)
		{
			if (s_refreshTimer != null)
			{
				// The handler is added at most once, so this removes it.
				s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
			}
		}

		/// <summary>
		/// Update handler for OnVisibilityChanged event.
		/// </summary>
		/// <param name="sender">The object that sent the notification</param>
		/// <param name="e">Event arguments</param>
		private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.IsVisible)
			{
				// To forcefully update value
				m_rawMeterValueDB = 0.0; // Bad value to FORCE update
				RedisplayMeter();

				if (s_refreshTimer != null)
				{
					s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
					s_refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
				}
			}
			else
			{
				if (s_refreshTimer != null)
				{
					s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
				}
			}
		}


	}
}
