using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// Allows you to start and stop an automatic gain adjustment sweep.
	/// </summary>
	internal sealed class AutomatedGainChangeProgramme : IDisposable
	{
		/// <summary>
		/// Shared by every programme instance, so timer failures from any sweep go to the same
		/// trace source.
		/// </summary>
		private static readonly SeverityTraceSource Log = new SeverityTraceSource(nameof(AutomatedGainChangeProgramme));

		public const uint MillisecondsPerSecond = 1000u;

		private volatile bool disposed;

		/// <summary>
		/// The gain adjustment devices.
		/// </summary>
		private readonly ActivatorEventArgsPaneEditor[] devices;

		private float lowGain;

		/// <summary>
		/// Timer used to increment the mic gain.
		/// </summary>
		private readonly Timer timer;

		private float currentGain;

		private float gainStep;

		private double sweepDuration = 10000;

		private uint stepCount = 500;

		private float highGain = 1;

		/// <summary>
		/// Initializes an instance of <see cref="AutomatedGainChangeProgramme"/>.
		/// </summary>
		/// <param name="devices">The stage boxes whose gains are swept.</param>
		public AutomatedGainChangeProgramme(IEnumerable<ActivatorEventArgsPaneEditor> devices)
		{
			PriroraAssert.Assert(devices != null);
			PriroraAssert.Assert(PriroraAssert.ForAll(devices, device => device != null));

			this.devices = devices.ToArray();

			// Interval is sweep duration divided by step count, so each step lasts an equal slice;
			// with the defaults, 10000 ms / 500 steps = 20 ms per step.
			timer = new Timer(StepInterval) {AutoReset = true};
			timer.Elapsed += Timer_Elapsed;
			// Computes the initial step from the defaults: (1 - 0) / 500 = 0.002 dB per tick.
			UpdateGainStep();
		}

		/// <summary>
		/// The duration of the complete sweep, in ms. Cannot be set while running.
		/// </summary>
		public double SweepDuration
		{
			get => sweepDuration;
			set
			{
				// Values below 2 ms are rejected before the running check, so the assertion fires
				// even on a stopped programme.
				PriroraAssert.Assert(value >= 2);
				if (timer.Enabled)
				{
					throw new InvalidOperationException(
						"Can not change sweep duration while programme is underway");
				}
				sweepDuration = value;
				// The interval is refreshed here because it derives from both duration and step
				// count.
				timer.Interval = StepInterval;
			}
		}

		/// <summary>
		/// The number of steps up or down for each complete <see cref="SweepDuration"/> sweep.
		/// </summary>
		public uint StepCount
		{
			get => stepCount;
			set
			{
				// At least two steps are required; the interval and gain step both divide by this
				// count.
				PriroraAssert.Assert(value > 1);
				stepCount = value;
				timer.Interval = StepInterval;
				UpdateGainStep();
			}
		}

		/// <summary>
		/// The lower gain in dB where the sweep will start.
		/// </summary>
		public float LowGain
		{
			get => lowGain;
			set
			{
				lowGain = value;
				// Keeps the high gain at least 1 dB above the low gain, so the sweep range and
				// gainStep are never zero or negative.
				if (lowGain >= highGain - 1.0f)
				{
					highGain = lowGain + 1.0f;
				}
				UpdateGainStep();
			}
		}

		/// <summary>
		/// The high gain in dB to sweep to and back from.
		/// </summary>
		public float HighGain
		{
			get => highGain;
			set
			{
				highGain = value;
				// Mirrors the low-gain rule: lowering the high gain drags the low gain down to
				// keep a 1 dB gap.
				if (highGain <= lowGain + 1.0f)
				{
					lowGain = highGain - 1.0f;
				}
				UpdateGainStep();
			}
		}

		public bool IsRunning => timer.Enabled;

		/// <summary>
		/// Starts the timer.
		/// </summary>
		public bool Start()
		{
			if (IsRunning)
			{
				return false;
			}

			// Each run restarts from the low gain; the sign of gainStep is left as the previous
			// run ended, so a restarted sweep may first move downwards and clamp at the low gain.
			currentGain = LowGain;
			timer.Start();
			return true;
		}

		/// <summary>
		/// Stops the timer.
		/// </summary>
		public bool Stop()
		{
			if (!IsRunning)
			{
				return false;
			}

			timer.Stop();
			return true;
		}

		/// <summary>
		/// Time between each gain step.
		/// </summary>
		private double StepInterval => (float) SweepDuration / (float) StepCount;

		private void UpdateGainStep()
		{
			gainStep = (float) (HighGain - LowGain) / (float) StepCount;
		}

		/// <summary>
		/// Handler for the sweep timing.
		/// </summary>
		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				ThreadManager.AddAndSetDebugName(nameof(Timer_Elapsed));

				// Runs on a thread-pool thread, so StepGain can overlap with property setters
				// called from the console thread.
				StepGain();
			}
			catch (Exception exception)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "{0} failed with {1}", nameof(Timer_Elapsed), exception);
				// Exceptions are only rethrown when the process is set to terminate on unhandled
				// ones; otherwise the timer keeps ticking after logging.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void StepGain()
		{
			var gain = currentGain + gainStep;
			// Reaching either bound clamps the gain to that bound and flips the direction, giving
			// a triangle wave between low and high.
			if (gain >= HighGain)
			{
				gainStep *= -1.0f;
				gain = HighGain;
			}
			else if (gain <= LowGain)
			{
				gainStep *= -1.0f;
				gain = LowGain;
			}

			SetGains(gain);
			// Stored after the devices are updated, so the next tick continues from the value
			// actually requested.
			currentGain = gain;
		}

		/// <summary>
		/// Sets all the gains to <paramref name="gain"/>.
		/// </summary>
		private void SetGains(float gain)
		{
			// Only inputs of type TemplateLoaderPaneEditor receive gain changes; other I/O on the
			// device is skipped.
			foreach (var gainDeviceSet in devices.SelectMany(device => device.DanteDeviceIO).OfType<TemplateLoaderPaneEditor>().Cast<IGainDeviceSet>())
			{
				gainDeviceSet.Gain.RequestSet(gain);
			}
		}

		/// <summary>
		/// <see cref="IDisposable"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			// Repeated calls are no-ops once disposed.
			if (!disposing || disposed)
			{
				return;
			}

			// Unhooks the handler before stopping so no further ticks reach StepGain during
			// teardown.
			timer.Elapsed -= Timer_Elapsed;
			timer.Stop();
			timer.Dispose();
			disposed = true;
		}
	}
}
