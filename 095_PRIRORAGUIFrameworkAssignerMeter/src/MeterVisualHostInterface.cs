/*
 * Base class for meters whose updates run on the dispatcher of a subclass-supplied timer. Every
 * public setter marshals its work onto that dispatcher and traces exceptions instead of throwing
 * them. A meter attaches its tick handler only while it is both loaded and visible, and it
 * initialises its value each time it attaches. Each tick then calls the subclass's UpdateMeter.
 * The Internal setters run on the timer's dispatcher when reached through the public setters.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JetBrains.Annotations;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public abstract class MeterVisualHostInterface
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("MeterVisualHostInterface");

		private Orientation meterOrientation;
		private bool registered;
		private bool isVisible;
		private bool isLoaded;

		/// <summary>
		/// The dispatcher is taken from Timer, so the subclass must have a timer available before
		/// any setter is called.
		/// </summary>
		private Dispatcher MeterDispatcher => Timer.Dispatcher;

		protected Orientation MeterOrientation
		{
			get => meterOrientation;
			set => meterOrientation = value;
		}

		protected abstract DispatcherTimer Timer { get; }
		protected abstract void UpdateMeter();
		protected abstract void InitialiseMeterValue();
		protected abstract void InternalSetMeterDimensions(double width, double height);
		protected abstract void InternalSetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo[] barInfo);
		protected abstract void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType);

		public void SetIsVisible(bool isVisible)
		{
			// The visibility flag is written on the meter dispatcher, so the tick handler and
			// EnableUpdates read it on one thread.
			InvokeOnLocalDispatcher(() =>
			{
				this.isVisible = isVisible;
				EnableUpdates();
			});
		}

		public void SetIsLoaded(bool loaded)
		{
			InvokeOnLocalDispatcher(() =>
			{
				isLoaded = loaded;
				EnableUpdates();
			});
		}

		[UsedImplicitly]
		public void SetMeterDisplayType(MeterDisplayType meterDisplayType)
		{
			InvokeOnLocalDispatcher(() => InternalSetMeterDisplayType(meterDisplayType));
		}

		[UsedImplicitly]
		public void SetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo[] barInfo)
		{
			InvokeOnLocalDispatcher(() => InternalSetMeterBarInfo(barInfo));
		}

		[UsedImplicitly]
		public void SetMeterDimensions(double width, double height)
		{
			InvokeOnLocalDispatcher(() => InternalSetMeterDimensions(width, height));
		}

		[UsedImplicitly]
		public void SetOrientation(Orientation orientation)
		{
			InvokeOnLocalDispatcher(() => InternalSetOrientation(orientation));
		}

		protected virtual void InternalSetOrientation(Orientation orientation)
		{
			meterOrientation = orientation;
		}

		protected void InvokeOnLocalDispatcher(Action action)
		{
			void InternalInvoke()
			{
				try
				{
					action();
				}
				catch (Exception exception)
				{
					trace.TraceEvent(TraceEventType.Error, 0, $"InvokeOnLocalDispatcher: Exception {exception}");
				}
			}

			// Off the dispatcher, the action is queued with BeginInvoke and the setter returns
			// before the action runs. On the dispatcher, the action runs inline.
			if (!MeterDispatcher.CheckAccess())
			{
				MeterDispatcher.BeginInvoke(new Action(InternalInvoke));
			}
			else
			{
				InternalInvoke();
			}
		}

		private void EnableUpdates()
		{
			try
			{
				var shouldRegister = isLoaded && isVisible;
				// The method returns early when the subscription already matches the desired
				// state, so repeated calls never attach the handler twice.
				if (shouldRegister == registered)
				{
					return;
				}

				if (shouldRegister)
				{
					// InitialiseMeterValue runs every time updates are re-enabled, before the
					// handler is attached.
					InitialiseMeterValue();
					Timer.Tick += Timer_Tick;
				}
				else
				{
					Timer.Tick -= Timer_Tick;
				}

				// The flag is updated only after the subscription change succeeds. If
				// initialisation throws, registered stays false and the next call tries again.
				registered = shouldRegister;
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, $"InternalEnableUpdates threw {exception}");
			}
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Visibility is checked again on every tick, so a tick already queued after the
				// meter is hidden does not update it.
				if (isVisible)
				{
					UpdateMeter();
				}
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(Timer_Tick)} threw {exception}");
			}
		}
	}
}
