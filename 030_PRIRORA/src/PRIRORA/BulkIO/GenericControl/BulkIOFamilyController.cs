namespace PRIRORA.BulkIO.GenericControl
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using BulkIO;
	using PRIRORA.IONet;
	using PRIRORA.NetworkTypes;
	using PRIRORA.NetworkTypes.IODevice;
	using IODevice;
	using IONet.Domains;
	using UtilsLib.Platform.Composition;
	using Severity;
	using UtilsLib;
	using RoutingEngine;

	/// <summary>
	/// Base class for control applications with bulkIO
	/// </summary>
	public abstract class BulkIOFamilyController : GlobalController, ISnapshotable<CardConfiguration[]>, IHasMutableData, ISetsConnectionStatus<int>
	{
		/// <summary>
		/// Assigner regularity of this controller
		/// </summary>
		protected abstract AssignerRegularity Regularity { get; }

		/// <summary>
		/// Trace for this controller
		/// </summary>
		public static SeverityTraceSource Trace = new SeverityTraceSource("BulkIO.BulkIOFamilyController");

		/// <summary>
		/// Subhost for this controller
		/// </summary>
		protected SubHost SubHost
		{
			get { return subHostLookup.LookupSubHost(Regularity); }
		}

		/// <summary>
		/// Gets the port names used within the ranges
		/// </summary>
		public virtual IEnumerable<string> GlobalPortNames
		{
			get { return IORangePortNames; }
		}

		/// <summary>
		/// Gets the numerical port names
		/// </summary>
		public IEnumerable<string> NumericalPortNames
		{
			get
			{
				// Regulars are one-based, so each is shifted to a zero-based host before
				// numbering; with four ports per range host 0 gives 1..4 and host 1 gives 5..8.
				return Regularity.AllRegulars()
								 .Select(regular => regular - 1)
								 .SelectMany(NumericalPortNamesForHost)
								 .Select(numericalPortName => numericalPortName.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Gets the port names as IO ranges
		/// </summary>
		public IEnumerable<string> IORangePortNames
		{
			get
			{
				var connectedIOCountPerConnector = madiIoRange.ConnectedIOCountPerConnector;
				// The channel count is read once from the current sample rate, so names follow the
				// rate at the time of the call. With 64 channels, regular 2 gives "65 to 128".
				return Regularity.AllRegulars()
								 .Select(regular => (regular - 1) * connectedIOCountPerConnector + 1)
								 .Select(firstPort => string.Format("{0} to {1}", firstPort, firstPort + connectedIOCountPerConnector - 1));
			}
		}

		/// <summary>
		/// Gets the names of the port ranges
		/// </summary>
		public virtual IEnumerable<string> RangeNames
		{
			// One empty name per range by default; overrides must yield at least as many names as
			// there are ranges, or the zip in the association setup leaves the remaining ranges
			// unnamed.
			get { return Enumerable.Repeat(string.Empty, RangeIndices.Count()); }
		}

		/// <summary>
		/// Gets the range indices
		/// </summary>
		public IEnumerable<int> RangeIndices
		{
			get
			{
				// Integer division drops connectors that do not fill a whole range; 10 connectors
				// with 4 per range give two ranges, and the last two connectors belong to no
				// range.
				int numMadiPortRanges = madiIoRange.MadiConnectors.Count() / NumMadiPortsPerRange;
				return Enumerable.Range(0, numMadiPortRanges);
			}
		}

		/// <summary>
		/// Gets number of ports in one madi port range
		/// </summary>
		public abstract int NumMadiPortsPerRange { get; }

		/// <summary>
		/// Gets the madi connectors of a madi port range
		/// </summary>
		/// <param name="rangeIndex">
		/// Index of the port range
		/// </param>
		protected IEnumerable<MadiConnector> GetMadiConnectors(int rangeIndex)
		{
			// Ranges are consecutive blocks of connectors in their stored order; an index past the
			// last range yields an empty sequence rather than an error.
			return madiIoRange.MadiConnectors.Skip(rangeIndex * NumMadiPortsPerRange).Take(NumMadiPortsPerRange);
		}

		/// <summary>
		/// Gets madi port range controllers
		/// </summary>
		protected abstract MadiPortRangeController[] GetMadiPortRangeControllers(MadiPortRangeDriver[] madiPortRangeDrivers);

		/// <summary>
		/// Gets madi port range drivers
		/// </summary>
		protected abstract MadiPortRangeDriver[] GetMadiPortRangeDrivers();

		/// <summary>
		/// Initializes a new instance of the bulk IO control class
		/// </summary>
		/// <param name="madiIoRange">
		/// Io range of prirora domain audio engine
		/// </param>
		protected BulkIOFamilyController(MadiIoRange madiIoRange)
		{
			PriroraAssert.Assert(madiIoRange != null, "madiIoRange != null");
			this.madiIoRange = madiIoRange;
			// Subscribed for the lifetime of the range; the handler reads the range controllers,
			// so a rate change before initialization would meet a null array.
			this.madiIoRange.SampleRateStatus.SampleRateChanged += HandleSampleRateStatusChanged;
		}

		private readonly MadiIoRange madiIoRange;

		/// <summary> The backing field for the <see cref="MadiPortRangeControllers"/> property </summary>
		private MadiPortRangeController[] madiPortRangeControllers;

		/// <summary>
		/// Gets or sets madi port range controllers
		/// </summary>
		public MadiPortRangeController[] MadiPortRangeControllers
		{
			get { return madiPortRangeControllers; }
			private set { madiPortRangeControllers = value; }
		}

		/// <summary>
		/// Computes numerical port names for host
		/// </summary>
		private IEnumerable<int> NumericalPortNamesForHost(int host)
		{
			// Zero-based host times ports per range, plus one for one-based names.
			var firstPortIndex = host * NumMadiPortsPerRange + 1;

			var range = Enumerable.Range(firstPortIndex, NumMadiPortsPerRange);
			return range;
		}

		/// <summary>
		/// Passes the main dsp core ports to all imported configurators
		/// </summary>
		[Export, PartCreationPolicy(CreationPolicy.Shared)]
		private class ImportedControllersConfigurator : InitComponentImporter<IConfiguresImportedControllers>
		{
			public void ConfigureImportedControllers(MainDspCorePrimaryMadiPortDriver[] mainDspCorePrimaryMadiPortDrivers)
			{
				foreach (var configurator in Components)
				{
					configurator.ConfigureImportedControllers(mainDspCorePrimaryMadiPortDrivers);
				}
			}
		}

		[Import]
		private IEnvironment environment;

		[Import]
		private ImportedControllersConfigurator importedControllersConfigurator;

		[Import]
		private ILooksUpSubHost subHostLookup;

		private void ConfigureImportedControllers()
		{
			// Only primary port joins that are main DSP core drivers are passed on; other driver
			// types are dropped by the type filter.
			importedControllersConfigurator.ConfigureImportedControllers(MadiPortRangeControllers.SelectMany(madiPortController => madiPortController.PrimaryMadiPortControllers)
											 .Select(madiPortController => madiPortController.MadiPortDriver)
											 .OfType<MainDspCorePrimaryMadiPortDriver>()
											 .ToArray());
		}

		/// <summary> 
		/// Event queue for all listeners interested in SampleRateChanged events.
		/// </summary>
		public event EventHandler<SampleRateEventArgs> SampleRateChanged;

		private void HandleSampleRateStatusChanged(object sender, SampleRateEventArgs sampleRateEventArgs)
		{
			HandleIORangeSampleRateChanged(sampleRateEventArgs.SampleRate);
		}

		/// <summary>
		/// React on sample rate changed event
		/// </summary>
		/// <param name="sampleRate">
		/// The new sample rate
		/// </param>
		protected virtual void HandleIORangeSampleRateChanged(SampleRate sampleRate)
		{
			// Listeners are told first, then port names are rebuilt, because range-style names
			// embed the channel count that depends on the rate.
			OnSampleRateChanged(new SampleRateEventArgs(sampleRate));
			AssignPortNamesWithinRange();
		}

		private void AssignPortNamesWithinRange()
		{
			// Drivers and names are paired in order and the shorter sequence wins, so extra
			// drivers keep their previous names.
			foreach (var assignment in MadiPortRangeControllers.SelectMany(controller => controller.MadiPortRangeDriver.PrimaryMadiPortDrivers).Zip(GlobalPortNames, (driver, name) => new { port = driver, name }))
			{
				assignment.port.NameWithinRange = assignment.name;
			}
		}

		/// <summary>
		/// Configures the associations between ports and host or group ranges.
		/// </summary>
		/// <param name="associatePortsWithHostRange">
		/// If true associate ports with host ranges
		/// </param>
		/// <param name="associatePortsWithHostIndex">
		/// If true associate ports with one special host index
		/// </param>
		/// <param name="associateWithGroup">
		/// If true associate ports with group
		/// </param>
		public void ConfigureAssociationsBetweenPortsAndHostRanges(bool associatePortsWithHostRange
			, bool associatePortsWithHostIndex = false
			, bool associateWithGroup = false)
		{
			var madiPortRangeDrivers = MadiPortRangeControllers.Select(controller => controller.MadiPortRangeDriver)
															   .ToArray();

			// Reset names
			if (associatePortsWithHostIndex)
			{
				// Load names from configuration
				var assignments = madiPortRangeDrivers.Zip(RangeNames, (driver, name) => new { portRange = driver, newName = name });
				foreach (var assignment in assignments)
				{
					assignment.portRange.Name = assignment.newName;
				}
			}
			else
			{
				// Clear names
				foreach (var madiPortRangeDriver in madiPortRangeDrivers)
				{
					madiPortRangeDriver.Name = string.Empty;
				}
			}

			// Applied to every primary port of every range, overwriting any per-port setting.
			foreach (var madiPortDriver in madiPortRangeDrivers.SelectMany(range => range.PrimaryMadiPortDrivers))
			{
				// Set host and group association
				madiPortDriver.AssociateWithHost = associatePortsWithHostRange;
				madiPortDriver.AssociateWithGroup = associateWithGroup;
			}
		}

		/// <summary>
		/// Raised after the snapshotable data has been cleared
		/// </summary>
		public event EventHandler ClearedSnapshotData;

		/// <summary>
		/// React on cleared snapshotable data
		/// </summary>
		protected virtual void HandleClearedSnapshotData()
		{
			OnClearedSnapshotData();
		}

		private void OnClearedSnapshotData()
		{
			if (ClearedSnapshotData != null)
			{
				ClearedSnapshotData(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sets the connection status of a port range
		/// </summary>
		/// <param name="id">
		/// Id of port range
		/// </param>
		/// <param name="status">
		/// Connection status
		/// </param>
		public void SetConnectionStatus(int id, bool status)
		{
			// The id is a position in the controller array, not a card index.
			if (id < 0 || id >= MadiPortRangeControllers.Length)
			{
				throw new ArgumentOutOfRangeException("id", "Provided index does not correspond to any port range");
			}

			var madiPortRange = MadiPortRangeControllers[id].MadiPortRangeDriver;
			PriroraAssert.Assert(madiPortRange != null, "madiPortRange != null");
			madiPortRange.IsFitted = status;
		}

		/// <summary>
		/// Gets whether any port range controller has changed data
		/// </summary>
		public bool DataChanged
		{
			get { return MadiPortRangeControllers.Any(madiPortRangeController => madiPortRangeController.DataChanged); }
		}

		/// <summary>
		/// Resets the changed data flag of all port range controllers
		/// </summary>
		public void ResetDataChanged()
		{
			foreach (var controller in MadiPortRangeControllers)
				controller.ResetDataChanged();
		}

		/// <summary>
		/// Provide a snapshot for the current harware state (e.g. for saveing in preset)
		/// </summary>
		public CardConfiguration[] CurrentSnapshot
		{
			get { return MadiPortRangeControllers.Select(controller => controller.CurrentSnapshot).ToArray(); }
		}

		/// <summary>
		/// Set the configuration from a snapshot
		/// </summary>
		public bool LoadSnapshot(CardConfiguration[] snapshot)
		{
			// A null snapshot throws here. Entries past the end are skipped with a warning and
			// argument failures are logged, so one bad entry never stops the rest and the method
			// always reports success.
			foreach (var cardConfiguration in snapshot)
			{
				PriroraAssert.Assert(cardConfiguration != null, "cardConfiguration != null");
				var portRangeIndex = cardConfiguration.Index;
				// Negative indices are not filtered here and reach the array access.
				if (portRangeIndex >= MadiPortRangeControllers.Length)
				{
					Trace.TraceEvent(TraceEventType.Warning, 0, "Got configuration for out of range index {0}", portRangeIndex);
					continue;
				}

				try
				{
					MadiPortRangeControllers[portRangeIndex].LoadSnapshot(cardConfiguration);
				}
				catch (ArgumentException ex)
				{
					Trace.TraceEvent(TraceEventType.Error, 0, "Failed to load configuration for sub-range {0}: {1}", portRangeIndex, ex);
				}
			}

			return true;
		}

		/// <summary>
		/// Clear snapshotable data
		/// </summary>
		public void ClearSnapshotableData()
		{
			foreach (MadiPortRangeController madiPortRangeController in MadiPortRangeControllers)
			{
				madiPortRangeController.ClearSnapshotableData();
			}

			// The event fires only after every controller has cleared its data.
			HandleClearedSnapshotData();
		}

		/// <summary>
		/// Called after all other controller and devices have been created and configured. 
		/// </summary>
		public override void InitControl()
		{
			base.InitControl();

			// Base initialization runs first, then this family's setup, then the derived class
			// hook.
			BeginInitControl();
			FinishInit();
		}

		/// <summary>
		/// Configures all sub controllers, ports and devices.
		/// This method is called after all devices have been found.
		/// </summary>
		protected virtual void BeginInitControl()
		{
			// Drivers must exist before controllers are built from them, and controllers before
			// anything below uses the controller array.
			MadiPortRangeDriver[] madiPortRangeDrivers = GetMadiPortRangeDrivers();
			MadiPortRangeControllers = GetMadiPortRangeControllers(madiPortRangeDrivers);

			foreach (var controller in MadiPortRangeControllers)
			{
				controller.InitControl();
			}

			var subHost = SubHost;
			// Ports join the environment before being numbered, registered and named; naming and
			// imported configuration both read the controllers set above.
			IntegratePortsIntoEnvironment(subHost);

			AssignIndicesInRange(madiPortRangeDrivers.SelectMany(range => range.PrimaryMadiPortDrivers));

			MadiPortRangeDriversRegistry.Instance.RegisterMadiPortRangeDrivers(madiPortRangeDrivers, subHost);

			AssignPortNamesWithinRange();

			ConfigureImportedControllers();
		}

		/// <summary>
		/// Called after <see cref="BeginInitControl"/>
		/// </summary>
		protected virtual void FinishInit() { }

		/// <summary>
		/// Integrates all madi ports into the environment
		/// </summary>
		/// <param name="subHost">
		/// Subhost of the ports
		/// </param>
		private void IntegratePortsIntoEnvironment(SubHost subHost)
		{
			PriroraAssert.Assert(MadiPortRangeControllers != null, "MadiPortRangeControllers != null");
			foreach (MadiPortDriver madiPortDriver in MadiPortRangeControllers.SelectMany(controller => controller.MadiPortRangeDriver.MadiPorts))
			{
				madiPortDriver.IntegrateIntoEnvironment(environment, subHost);
			}
		}

		/// <summary>
		/// Numbers the ports consecutively within the range
		/// </summary>
		private static void AssignIndicesInRange(IEnumerable<PrimaryMadiPortDriver> madiPortDrivers)
		{
			// Numbering runs across all ranges, not restarting per range: with two ranges of three
			// primary ports the indices are 0 to 5.
			int madiPortIndex = 0;
			foreach (PrimaryMadiPortDriver primaryMadiPortDriver in madiPortDrivers)
			{
				primaryMadiPortDriver.IndexInRange = madiPortIndex++;
			}
		}

		private void OnSampleRateChanged(SampleRateEventArgs e)
		{
			if (SampleRateChanged != null)
			{
				SampleRateChanged(this, e);
			}
		}
	}
}
