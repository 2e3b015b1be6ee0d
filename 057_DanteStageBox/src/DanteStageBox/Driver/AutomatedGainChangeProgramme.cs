using System;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo;

namespace DanteStageBox.Driver
{
	sealed class AutomatedGainChangeProgramme : IDisposable
	{
		static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(AutomatedGainChangeProgramme));
		public const uint SampleDuration = 1000; // Sample duration of 1s.
		readonly UncompensatedDeviceDriverBase[] devices;
		float lowGain;
		readonly Timer timer;

		double sweepDuration = 10000; // Sweep duration of 10s.
		uint sweepSteps = 500; // Number of samples per sweep.

		float currentGain, gainStep;
		float highGain = 1;

		volatile bool disposed;

		public AutomatedGainChangeProgramme(System.Collections.Generic.IEnumerable<UncompensatedDeviceDriverBase> devices)
		{
			PriroraAssert.Assert(devices != null);
			PriroraAssert.Assert(PriroraAssert.ForAll(devices, item => item != null));
			
			this.devices = devices.ToArray();
			timer = new Timer(StepInterval) {AutoReset = true};
			timer.Elapsed += OnTimerElapsed;
			UpdateGainStep();
		}

		/// <summary>Period over which to do a full sweep.</summary>
		/// <exception cref="InvalidOperationException">Can not change sweep duration while programme is underway</exception>
		public double SweepDuration
		{
			get { return sweepDuration; }
			set
			{
				PriroraAssert.Assert(value >= 2);
				if (timer.Enabled)
					throw new InvalidOperationException("Can not change sweep duration while programme is underway");
				sweepDuration = value;
				timer.Interval = StepInterval;
			}
		}

		/// <summary>Number of steps by which to complete a full sweep.</summary>
		public uint SweepSteps
		{
			get { return sweepSteps; }
			set
			{
				PriroraAssert.Assert(value > 1);
				
				sweepSteps = value;
				// Unlike SweepDuration, this setter has no running check, so it also retimes a
				// sweep that is underway.
				timer.Interval = StepInterval;
				UpdateGainStep();
			}
		}

		/// <summary>Low end of sweeps.</summary>
		public float LowGain
		{
			get { return lowGain; }
			set
			{
				lowGain = value;
				// Keeps the range at least 1 wide. Setting LowGain to 5 while HighGain is 3 moves
				// HighGain to 6.
				if (lowGain >= highGain - 1)
					highGain = lowGain + 1;
				UpdateGainStep();
			}
		}

		/// <summary>High end of sweeps.</summary>
		public float HighGain
		{
			get { return highGain; }
			set
			{
				highGain = value;
				// Applies the same rule from the other end. Setting HighGain to 0 while LowGain is
				// 2 moves LowGain to -1.
				if (highGain <= lowGain + 1)
					lowGain = highGain - 1;
				UpdateGainStep();
			}
		}

		/// <summary>Indicates whether we are actively sweeping - i.e. whether programme is underway.</summary>
		public bool IsRunning { get { return timer.Enabled; } }

		/// <summary>Starts programme, if it is not already underway.</summary>
		/// <returns>
		/// <see langword="true"/> if programme was started. <see langword="false"/> if programme was already running and so could not be started.
		/// </returns>
		public bool Start()
		{
			if (IsRunning)
				return false;

			// A start always begins from LowGain rather than from where Stop left the gain.
			currentGain = LowGain; // Do not step straight into sample step.
			timer.Start();
			return true;
		}

		/// <summary>Stops programme, if it is underway. Stopping the programme will not reset gain to <see cref="LowGain"/>.</summary>
		/// <returns><see langword="true"/> if programme was stopped. <see langword="false"/> if programme was not already running and so could not be stopped.</returns>
		public bool Stop()
		{
			if (!IsRunning)
				return false;

			timer.Stop();
			return true;
		}

		/// <summary>
		/// Gives the milliseconds per step, computed in float. With the defaults, 10000 / 500 = 20
		/// ms.
		/// </summary>
		double StepInterval { get { return (float) SweepDuration / SweepSteps; } }
		/// <summary>
		/// Gives the gain change for one step in one direction. The defaults give (1 - 0) / 500 =
		/// 0.002. It is recomputed whenever a bound or the step count changes.
		/// </summary>
		void UpdateGainStep() { gainStep = ((HighGain - LowGain) / SweepSteps); }

		void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("Timer_Elapsed");
				Step();
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", exception);
				// Errors are logged, and they propagate only when the process is set to terminate
				// on unhandled exceptions.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void Step()
		{
			// The gain bounces between the bounds. Reaching either end clamps the gain and
			// reverses the direction for the next tick.
			var gain = currentGain + gainStep;
			if (gain >= HighGain)
			{
				gainStep *= -1;
				gain = HighGain;
			}
			else if (gain <= LowGain)
			{
				gainStep *= -1;
				gain = LowGain;
			}

			SetGain(gain);
			currentGain = gain;
		}

		void SetGain(float gain)
		{
			foreach (var microphoneGainParameter in devices.SelectMany(device => device.DanteDeviceIO).OfType<UncompensatedInputChannelDriver>().Cast<IMicGainOwner>())
				microphoneGainParameter.NavigateAssistantAndDeleteImage.RequestSet(gain);
		}
		
		#region IDisposable members
		
		public void Dispose() { Dispose(true); }
		
		void Dispose(bool disposing)
		{
			// Repeated calls do nothing once disposed is set.
			if (disposing && !disposed)
			{
				timer.Elapsed -= OnTimerElapsed;
				timer.Stop();
				timer.Dispose();
				disposed = true;
			}
		}
		
		#endregion
	}
}
