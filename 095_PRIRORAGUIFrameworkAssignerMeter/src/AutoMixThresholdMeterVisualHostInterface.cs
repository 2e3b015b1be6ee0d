/*
 * Turns a threshold level meter into a single on/off indicator instead of a bar. UpdateMeter and
 * InitialiseMeterValue are overrides of base-class hooks. They refresh or reset a
 * MeteredThresholdLevel and push a new state to the renderer only when its at-or-over-threshold
 * flag changes. The dispatcher timer is shared by every instance and exposed to the base through
 * Timer. InitialiseHostedVisuals must run before the brush, font, text and dimension setters,
 * because the renderer field is set only inside CreateIndicatorRenderer, which is handed to the
 * visual creator.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.Meters;
using PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public class AutoMixThresholdMeterVisualHostInterface : MeterVisualHostInterface
	{
		/// <summary>
		/// Threshold passed to the threshold meter; the indicator state is that meter's at-or-over
		/// flag measured against this value.
		/// </summary>
		private const double ThresholdInDb = 0.0;

		/// <summary>
		/// One timer for the whole class, built with the MeterSettings update interval; it stays
		/// null in design mode, so Timer returns null there.
		/// </summary>
		private static readonly DispatcherTimer s_meterRefreshTimer;

		/// <summary>
		/// Last state sent to the renderer. It starts false, so a first reading that is also false
		/// sends nothing to the renderer.
		/// </summary>
		private bool m_onOffState;
		private IHandlesOnOffIndicatorUpdates m_onOffIndicatorRenderer;
		private readonly MeteredThresholdLevel m_thresholdMeter;

		public AutoMixThresholdMeterVisualHostInterface()
		{
			m_thresholdMeter = new MeteredThresholdLevel(ThresholdInDb);
		}

		static AutoMixThresholdMeterVisualHostInterface()
		{
			if (!UtilsLib.Platform.ProcessUtil.IsInDesignMode)
			{
				s_meterRefreshTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
			}
		}

		protected override DispatcherTimer Timer => s_meterRefreshTimer;

		public void InitialiseHostedVisuals(VisualWrapper indicatorWrapper)
		{
			Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateIndicatorRenderer, indicatorWrapper);
		}

		/// <summary>
		/// Each setter wraps the renderer call in InvokeOnLocalDispatcher; the arguments are
		/// captured and used when the delegate runs.
		/// </summary>
		public void SetIndicatorBrushes(Brush onBgndBrush, Brush offBgndBrush, Brush onTextBrush, Brush offTextBrush)
		{
			InvokeOnLocalDispatcher(delegate
			{
				m_onOffIndicatorRenderer.UpdateBrushes(onBgndBrush, offBgndBrush, onTextBrush, offTextBrush);
			});
		}

		public void SetTextFontParameters(FontFamily family, FontWeight weight, FontStyle fontStyle, double fontSize)
		{
			InvokeOnLocalDispatcher(delegate
			{
				m_onOffIndicatorRenderer.UpdateFontParameters(family, weight, fontStyle, fontSize);
			});
		}

		public void SetIndicatorText(string onText, string offText)
		{
			InvokeOnLocalDispatcher(delegate
			{
				m_onOffIndicatorRenderer.UpdateIndicatorText(onText, offText);
			});
		}

		protected override void UpdateMeter()
		{
			m_thresholdMeter.Refresh();
			UpdateOnOffState();
		}

		protected override void InitialiseMeterValue()
		{
			m_thresholdMeter.Reset();
			UpdateOnOffState();
		}

		/// <summary>
		/// Unlike the public setters, this calls the renderer directly with no dispatcher wrap.
		/// </summary>
		protected override void InternalSetMeterDimensions(double width, double height)
		{
			m_onOffIndicatorRenderer.UpdateRenderDimensions(width, height);
		}

		protected override void InternalSetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo[] barInfo)
		{
			// Only the first bar info drives the indicator; an empty array gives null MeterInfo.
			m_thresholdMeter.MeterInfo = barInfo.FirstOrDefault();
		}

		protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
		{
			// Meter display type is ignored.
		}

		private void UpdateOnOffState()
		{
			bool onOffState = m_thresholdMeter.LevelIsAtOrOverThreshold;
			// Comparing first means the renderer is not redrawn on every refresh, only when the
			// state flips.
			if (onOffState != m_onOffState)
			{
				m_onOffIndicatorRenderer.UpdateIndicatorState(onOffState);
				m_onOffState = onOffState;
			}
		}

		private Visual CreateIndicatorRenderer()
		{
			var newRenderer = new OnOffIndicatorRenderer();
			// The field is stored before the visual is returned, so later setters can reach the
			// same renderer.
			m_onOffIndicatorRenderer = newRenderer;

			return newRenderer;
		}
	}
}
