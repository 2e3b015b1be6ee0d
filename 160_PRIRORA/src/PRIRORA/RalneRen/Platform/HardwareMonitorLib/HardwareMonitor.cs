/*
 * Reads hardware sensors through the OpenHardwareMonitor Computer object and hands them to sensor
 * readers chosen by product family. Readers are created only when running on a console. Every
 * reader's messages are re-raised through m_messageEventHandler with this monitor as sender. Init
 * must follow construction: it opens the hardware, binds readers to their sensors, swaps in the
 * alternate 3V reader if needed, starts a ten-second timer and registers interpreter commands.
 * Each tick refreshes all hardware, then each reader, and disk add or remove events force the
 * drives to be re-enumerated.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
	using System.Diagnostics;
	using System.Timers;
	using OpenHardwareMonitor.Hardware;
	using CmdInterp;
	using Severity;
	using UtilsLib;
	using NetworkTypes;
    using TempestUtils;
    using Options;
    using TalbeVik.Platform.FileSystem;

    public class HardwareMonitor : Singleton<HardwareMonitor>
	{
		private readonly Computer hardware;
		private Timer updateTimer;
		private readonly List<SensorReader> sensorReaders;
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HardwareMonitor");
		public EventHandler<MsgEventArgs> m_messageEventHandler;
		private readonly UpdateVisitor updateVisitor = new UpdateVisitor();
		public HardwareMonitor()
		{
			PRIRORA.TalbeVik.Platform.FileSystem.FileSystemFuncs.DiskMgr.DiskAddHandler += DiskChange;
			PRIRORA.TalbeVik.Platform.FileSystem.FileSystemFuncs.DiskMgr.DiskRemHandler += DiskChange;

			hardware = new Computer
            {
				MainboardEnabled = true, 
				CPUEnabled = true,
				GPUEnabled = true,
				HDDEnabled = true
			};

			this.sensorReaders = new List<SensorReader>();
			
			// Off a console, which is the inverse of SolsaUtils.EnvironmentIsSolsa, the reader
			// list stays empty, but Init still opens the hardware and the timer still ticks.
			if( !(TempestUtils.ProcessUtil.IsOnAConsole || TempestUtils.ProcessUtil.PretendOnAConsole) )
			{
			    return;
			}

            if (Options.IsLiveFamily)
            {
                var fpp = new FppTemperatureSensorReader(93, 96);
                fpp.m_messageEventHandler += this.FowardMessages;
                this.sensorReaders.Add(fpp);

                var fan = new FanspeedSensorReader(null, 300, 1);
                fan.m_messageEventHandler += this.FowardMessages;
                this.sensorReaders.Add(fan);

                // Init tries the other 3V sensor name when this one matches no sensor.
                var vcc3v = new VoltageSensorReader("VCC3V", 3.1f, 2.9f);

                vcc3v.m_messageEventHandler += this.FowardMessages;
                this.sensorReaders.Add(vcc3v);
            }
            else if (Options.IsBroadcastFamily)
            {
                bool onVenueMachine = global::RalneRen.Platform.KnownProcessorCheck.IsExpectedProcessor();

                s_trace.TraceEvent(TraceEventType.Information, 0, "We are " + 
                    (onVenueMachine ? "" : "not ") + 
                    "running on i7-4790S, so cpu throttling temperature is " +
                    (onVenueMachine ? "92C" : "100C") );

                // 90C throttling warning, 94C failure on i7-4790
                // 92C throttling warning, 96C failure on i7-4790S
                float throttleWarning = onVenueMachine ? 85 : 93;
                float failureWarning  = onVenueMachine ? 88 : 96;

                // On the expected processor this reader gets 85 and 88; on any other processor it
                // gets 93 and 96.
                var fpp = new FppTemperatureSensorReader(throttleWarning, failureWarning);
                fpp.m_messageEventHandler += this.FowardMessages;
                this.sensorReaders.Add(fpp);

                var gpu = new GpuTemperatureSensorReader(90, 120);
                gpu.m_messageEventHandler += this.FowardMessages;
                this.sensorReaders.Add(gpu);
            }
		}

		/// <summary>
		/// The string argument is ignored. Switching HDDEnabled off and back on makes the library
		/// drop its drives and scan them again.
		/// </summary>
		private void DiskChange(string obj)
		{
			this.hardware.HDDEnabled = false;
			this.hardware.HDDEnabled = true;
		}

		/// <summary>
		/// Re-raises a reader's message with this monitor as sender; when nothing is subscribed,
		/// the message is dropped.
		/// </summary>
		private void FowardMessages(object sender, MsgEventArgs e)
		{
			if(m_messageEventHandler != null)
			{
				m_messageEventHandler(this, e);
			}
		}

		/// <summary>
		/// Runs on each timer tick, updating the hardware before the readers so they see fresh
		/// values. Errors are traced and swallowed unless unhandled exceptions are set to end the
		/// process; either way, the debug name is cleared.
		/// </summary>
		private void UpdateSensorReadings(object source, ElapsedEventArgs e)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("TimerTick");
				this.hardware.Accept(this.updateVisitor);
				
				foreach (SensorReader sensorReader in this.sensorReaders)
				{
					sensorReader.Update();
				}	
			}	
			catch(Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "TimerTick failed with {0}", ex);
				if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}		

		private void ListSensors()
		{
			FindSensorsVisitor sensorFinder = new FindSensorsVisitor(null, null, null);
			this.hardware.Accept(sensorFinder);

			if(sensorFinder.Found.Count == 0)
			{
				Console.WriteLine("Cannot find any sensors");
				return;
			}
			foreach(ISensor sensor in sensorFinder.Found)	
			{
				Console.WriteLine(
					"Hardware: {0}, Type {1}, Name {2}",
					sensor.Hardware.HardwareType, sensor.SensorType, sensor.Name);	
			}
		}

		/// <summary>
		/// Readings are numbered by their index in the reader's list, so skipped nulls leave gaps.
		/// For example, readings [null, 1200] from a fan reader print only "&lt;Label&gt; 1:
		/// 1200RPM".
		/// </summary>
		private void PrintValues()
		{
            foreach (var sensorReader in this.sensorReaders)
            {
                var currentReadings = sensorReader.GetCurrentReadings();

                for (var i = 0; i < currentReadings.Count; i++)
                {
                    var reading = currentReadings[i];
                    if (reading == null)
                    {
                        continue;
                    }

                    var valueFormat = new SensorValueFormats().GetValueOrDefault(reading.SensorType);
                    Console.WriteLine(string.Format(sensorReader.Label + " " + i + ": " + valueFormat, reading.Value));
                }
            }
        }

        /// <summary>
        /// Searches only top-level hardware, not sub-hardware. A missing hardware type or sensor
        /// type is traced as a warning, and an empty list is returned instead of an error.
        /// </summary>
        private IEnumerable<ISensor> SelectSensors(HardwareType hardwareType, SensorType sensorType)
        {
            var hardwares = this.hardware.Hardware.Where(h => h.HardwareType == hardwareType).ToList();
            if (!hardwares.Any())
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Failed to find {0} hardware type.", hardwareType));
            }
            
            var sensors = hardwares.SelectMany(h => h.Sensors).Where(s => s.SensorType == sensorType).ToList();
            if (!sensors.Any())
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Failed to find {0} sensor type.", sensorType));
            }

            return sensors;
        }
		
		/// <summary>
		/// Returns the "CPU Package" sensor's value whenever that sensor exists, even if its value
		/// is null. Otherwise it averages the CPU temperature sensors that have values, so 60 and
		/// 70 give 65. With no valued sensors, or no sensors at all, the result is null.
		/// </summary>
		public float? GetFppCpuTemperatureValue()
		{
			var sensors = SelectSensors(HardwareType.CPU, SensorType.Temperature).ToList();
            var package = sensors.FirstOrDefault(s => s.Name == "CPU Package");
            if (package != null)
            {
                return package.Value;
            }

            // Failed to find a CPU Package, so average the others
            return sensors.Any() ? sensors.Where(s => s.Value.HasValue).Average(s => s.Value) : (float?)null;
		}
		
		/// <summary>
		/// Sensors without a value are left out, so the array can be shorter than the drive count
		/// and its positions need not match the drives.
		/// </summary>
		public float[] GetFppHddPercentageValues()
		{
			var sensors = SelectSensors(HardwareType.HDD, SensorType.Load).ToList();
			return  sensors.Where(s => s.Value.HasValue).Select(s => s.Value.Value).ToArray();
		}

		
		private void RegisterInterpCommands()
		{
			var hardwareMonitorCommands = new CmdLevel( "HwMon", "Hardware Monitor");

			hardwareMonitorCommands.AddCmd(new Cmd(
				"ShowSensors",
				"Prints all enabled sensors in hardware, including those we are not reading",
				this.ListSensors));

			hardwareMonitorCommands.AddCmd(new Cmd(
				"PrintValues",
				"Prints the current values of all sensors we are reading",
				this.PrintValues));
			
			Singleton<Interp>.Instance.AddCmd(hardwareMonitorCommands);
		}

		/// <summary>
		/// Call once, after construction. It opens the hardware, then updates it once so that
		/// sensor values exist before the readers bind to their sensors.
		/// </summary>
		public void Init()
		{
			hardware.Open();
			this.hardware.Accept(this.updateVisitor);

            foreach (var sensorReader in this.sensorReaders)
            {
                sensorReader.FindSensorsAndAdd(hardware);
            }

            // If the VCC3V reader bound no sensor, a 3VCC reader replaces it at the same index,
            // which keeps the reader order. The new reader binds its sensors here because the loop
            // above has already run.
            var vcc3v = this.sensorReaders.OfType<VoltageSensorReader>().FirstOrDefault();
            if (vcc3v != null && !vcc3v.Sensors.Any())
            {
                var vcc3vAlt = new VoltageSensorReader("3VCC", 3.1f, 2.9f);
                vcc3vAlt.m_messageEventHandler += this.FowardMessages;
                vcc3vAlt.FindSensorsAndAdd(hardware);
                this.sensorReaders[this.sensorReaders.IndexOf(vcc3v)] = vcc3vAlt;
            }

            // Fires every 10,000 ms, that is every ten seconds, and keeps repeating. It starts
            // only after all readers are bound.
            this.updateTimer = new Timer(10000);
			this.updateTimer.Elapsed += UpdateSensorReadings;
			this.updateTimer.Enabled = true;

			this.RegisterInterpCommands();
		}
	}
}
