/*
 * Defines two small immutable generic pair types with value equality, an attribute that only takes
 * a string, and the MADI port-range control layer. In that layer, a MEF-driven bootstrap calls
 * each global controller's InitControl and then its finishing step. A lazily built, register-once
 * provider of MADI resources is also kept there. MadiPortRangeController wraps one range driver
 * and builds one port controller per primary and per secondary port. It registers the range's
 * functions in InitControl and tracks configuration snapshots by comparing a baseline against the
 * last configuration it read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace BulkIO.GenericControl {
    /// <summary>
    /// Immutable pair of a port and a name that compares, hashes and prints by value. Equality
    /// needs the other object to be the same closed generic type.
    /// </summary>
    internal sealed class MemoryService<T0,T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 m_port;
        
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 m_name;
        
        [System.Diagnostics.DebuggerHidden()]
        public MemoryService(T0 port, T1 name)
        {
            this.m_port = port;
            this.m_name = name;
        }
        
        public T0 port
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return this.m_port;
            }
        }
        
        public T1 name
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return this.m_name;
            }
        }
        
        [System.Diagnostics.DebuggerHidden()]
        public override bool Equals(object value)
        {
            MemoryService<T0,T1> other = (value as MemoryService<T0,T1>);
            // Null or a different type yields false; otherwise both fields must match under their
            // default comparers.
            return ((other != null) 
                        && (EqualityComparer<T0>.Default.Equals(this.m_port, other.m_port) && EqualityComparer<T1>.Default.Equals(this.m_name, other.m_name)));
        }
        
        [System.Diagnostics.DebuggerHidden()]
        public override int GetHashCode()
        {
            // Mixes the two field hashes in field order, so swapping which value sits in port and
            // name usually changes the hash.
            return (unchecked(-1629290530 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.m_port)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.m_name);
        }
        
        [System.Diagnostics.DebuggerHidden()]
        public override string ToString()
        {
            // A null field is passed to the formatter as null and so prints as empty text.
            object portText = (object)this.m_port != null ? this.m_port.ToString() : null;
            object nameText = (object)this.m_name != null ? this.m_name.ToString() : null;
            // Doubled braces print as literal braces, so port 5 and name "A" give "{ port = 5,
            // name = A }".
            return string.Format(null, "{{ port = {0}, name = {1} }}", new object[] { portText, nameText });
        }
    }
    
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The string argument is accepted but not stored, so nothing can read it back from the
        /// attribute.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
    
    /// <summary>
    /// Same shape as MemoryService, pairing a port range with a new name; the two types never
    /// compare equal to each other.
    /// </summary>
    internal sealed class DeploymentScope<T0,T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 m_portRange;
        
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 m_newName;
        
        [System.Diagnostics.DebuggerHidden()]
        public DeploymentScope(T0 portRange, T1 newName)
        {
            this.m_portRange = portRange;
            this.m_newName = newName;
        }
        
        public T0 portRange
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return this.m_portRange;
            }
        }
        
        public T1 newName
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return this.m_newName;
            }
        }
        
        [System.Diagnostics.DebuggerHidden()]
        public override bool Equals(object value)
        {
            DeploymentScope<T0,T1> other = (value as DeploymentScope<T0,T1>);
            return ((other != null) 
                        && (EqualityComparer<T0>.Default.Equals(this.m_portRange, other.m_portRange) && EqualityComparer<T1>.Default.Equals(this.m_newName, other.m_newName)));
        }
        
        [System.Diagnostics.DebuggerHidden()]
        public override int GetHashCode()
        {
            return (unchecked(-617921513 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.m_portRange)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.m_newName);
        }
        
        [System.Diagnostics.DebuggerHidden()]
        public override string ToString()
        {
            object portRangeText = (object)this.m_portRange != null ? this.m_portRange.ToString() : null;
            object newNameText = (object)this.m_newName != null ? this.m_newName.ToString() : null;
            return string.Format(null, "{{ portRange = {0}, newName = {1} }}", new object[] { portRangeText, newNameText });
        }
    }
}

namespace PRIRORA.BulkIO.GenericControl
{
	using global::PRIRORA.UtilsLib; using global::PRIRORA.IONet; using global::Options; using global::PRIRORA.BulkIO; using global::PRIRORA.IODevice; using global::PRIRORA.IONet.GenericControl; using global::PRIRORA.DspIO; using global::PRIRORA.NetworkTypes; using global::PRIRORA.NetworkTypes.IODevice; using global::PRIRORA.IODevice.GenericControl; using global::PRIRORA.Severity; using global::PRIRORA.UtilsLib.Platform; using global::PRIRORA.UtilsLib.Platform.Composition; using global::System.ComponentModel.Composition;
	using global::PRIRORA.BulkIO.GenericControl.Functions;
	
	/// <summary>
	/// Base for controllers; InitControl is a no-op unless overridden.
	/// </summary>
	public abstract class Controller
	{
		protected Controller()
		{
		}
		
		public virtual void InitControl()
		{
		}
	}
	
	/// <summary>
	/// Holds one provider of Dante expansion MADI resources. RegisterBuilderFunc must run once
	/// before the first Instance call.
	/// </summary>
	public static class DanteExpansionMadiResourcesBuilder
	{
		private static Func<IProvidesDanteExpansionMadiResources> s_builderFunc;
		
		private static IProvidesDanteExpansionMadiResources s_instance;
		
		public static void RegisterBuilderFunc(Func<IProvidesDanteExpansionMadiResources> builderFunc)
		{
			// A second registration trips this assert.
			PriroraAssert.Assert(s_builderFunc == null, "s_builderFunc == null");
			s_builderFunc = builderFunc;
		}
		
		public static IProvidesDanteExpansionMadiResources Instance()
		{
			PriroraAssert.Assert(s_builderFunc != null);
			// The provider is built on the first Instance call and the same object is returned
			// afterwards.
			if (s_instance == null)
			{
				s_instance = s_builderFunc();
			}
			PriroraAssert.Assert(s_instance != null);
			return s_instance;
		}
	}
	
	/// <summary>
	/// Controllers composed by MEF; InitControl runs as soon as MEF reports the part's imports are
	/// satisfied.
	/// </summary>
	public abstract class GlobalController : Controller, IPartImportsSatisfiedNotification
	{
		
		void IPartImportsSatisfiedNotification.OnImportsSatisfied()
		{
			this.InitControl();
		}
		
		protected internal virtual void FinishGlobalControllerInit()
		{
		}
		
		/// <summary>
		/// Shared part, so one importer exists per container; it is exported both as itself and as
		/// a bootstrap component.
		/// </summary>
		[PartCreationPolicy(CreationPolicy.Shared)]
		[Export()]
		[Export(typeof(IServerBootstrapComponent))]
		public class Importer : InitComponentImporter<GlobalController>, IServerBootstrapComponent
		{
			[global::System.ComponentModel.Composition.ImportingConstructorAttribute()]
			private Importer()
			{
				this.TraceConstruction();
			}
			
			public void TraceConstruction()
			{
				((IServerBootstrapComponent)(this)).TraceConstructionExtension();
			}
			
			/// <summary>
			/// Base handling runs first. Each collected controller then gets
			/// FinishGlobalControllerInit, by which point all of their own InitControl calls have
			/// already run through OnImportsSatisfied.
			/// </summary>
			protected override void HandleImportsSatisfied()
			{
				base.HandleImportsSatisfied();
				foreach (GlobalController component in this.Components)
				{
					component.FinishGlobalControllerInit();
				}
			}
		}
	}
	
	/// <summary>
	/// Controls one MADI port range and exposes its card configuration for snapshotting.
	/// </summary>
	public class MadiPortRangeController : Controller, ISnapshotable<CardConfiguration>
	{
		/// <summary>
		/// Configuration as last read by CurrentSnapshot; compared against m_snapshotReference to
		/// decide DataChanged.
		/// </summary>
		private CardConfiguration m_previousCurrentSnapshot;
		
		private CardConfiguration m_snapshotReference;
		
		private readonly MadiPortRangeDriver m_madiPortRangeDriver;
		
		private readonly MadiPortController[] m_primaryMadiPortControllers;
		
		private readonly MadiPortController[] m_secondaryMadiPortControllers;
		
		public MadiPortRangeController(MadiPortRangeDriver madiPortRangeDriver, DeviceManager deviceManager = null)
		{
			PriroraAssert.Assert(madiPortRangeDriver != null, "madiPortRangeDriver != null");
			this.m_madiPortRangeDriver = madiPortRangeDriver;
			// The driver field must be assigned first, because both factory methods read it
			// through the MadiPortRangeDriver property.
			this.m_primaryMadiPortControllers = this.CreatePrimaryMadiPortControllers(deviceManager);
			this.m_secondaryMadiPortControllers = this.CreateSecondaryMadiPortControllers();
		}
		
		private MadiPortController[] CreatePrimaryMadiPortControllers(DeviceManager deviceManager)
		{
			// One controller per primary driver, in driver order, so array position matches the
			// port's index used by LoadSnapshot.
			return this.MadiPortRangeDriver.PrimaryMadiPortDrivers.Select<PrimaryMadiPortDriver, MadiPortController>(delegate (PrimaryMadiPortDriver primaryDriver)
			{
				return new MadiPortController(primaryDriver, deviceManager);
			}).ToArray<MadiPortController>();
		}
		
		private MadiPortController[] CreateSecondaryMadiPortControllers()
		{
			return this.MadiPortRangeDriver.SecondaryMadiPorts.Select<SecondaryMadiPortDriver, MadiPortController>(delegate (SecondaryMadiPortDriver secondaryDriver)
			{
				// Secondary ports get no device manager.
				return new MadiPortController(secondaryDriver, null);
			}).ToArray<MadiPortController>();
		}
		
		public override void InitControl()
		{
			var FunctionNamePrefix = this.MadiPortRangeDriver.BuildFunctionNamePrefix();
			AssignerRegularity regularity = this.MadiPortRangeDriver.Regularity;
			// Function indices are one-based: a driver Index of 0 gives functions numbered 1.
			var index = this.MadiPortRangeDriver.Index + 1;
			// The function objects are created but not kept here.
			new HardwareComponentNameAssignerFunction(new FunctionId(FunctionNamePrefix + "CardName", regularity, index, 0), this.MadiPortRangeDriver);
			new HardwareIsFittedAssignerFunction(new FunctionId(FunctionNamePrefix + "CardIsFitted", regularity, index, 0), this.MadiPortRangeDriver);
			foreach (RedundantMadiPortPairDriver redundantMadiPortPairDriver in this.MadiPortRangeDriver.RedundantMadiPortPairs)
			{
				new global::BulkIO.GenericControl.RedundantPairStatusFunction(regularity, index, redundantMadiPortPairDriver, FunctionNamePrefix);
			}
			foreach (MadiPortController madiPortController in this.AllMadiPortControllers)
			{
				madiPortController.MakeRootsSetable();
			}
			MadiPortController[] allMadiPortControllers = this.AllMadiPortControllers.ToArray<MadiPortController>();
			// Main/backup linking needs pairs: with 4 controllers it runs, with 3 it is skipped
			// entirely.
			if (allMadiPortControllers.Length % 2 == 0)
			{
				global::BulkIO.GenericControl.RedundancyEnabledStateFunctionFactory.LinkMainAndBackupFunctions(allMadiPortControllers);
			}
			// Baseline and last-read values start equal, so DataChanged is false right after init.
			m_snapshotReference = m_previousCurrentSnapshot = this.MadiPortRangeDriver.Configuration;
		}
		
		public MadiPortRangeDriver MadiPortRangeDriver
		{
			get
			{
				return this.m_madiPortRangeDriver;
			}
		}
		
		public MadiPortController[] PrimaryMadiPortControllers
		{
			get
			{
				return this.m_primaryMadiPortControllers;
			}
		}
		
		public MadiPortController[] SecondaryMadiPortControllers
		{
			get
			{
				return this.m_secondaryMadiPortControllers;
			}
		}
		
		/// <summary>
		/// Both arrays are combined through Flatten on each access; the result is not cached.
		/// </summary>
		public IEnumerable<MadiPortController> AllMadiPortControllers
		{
			get
			{
				return new IEnumerable<MadiPortController>[]
				{
					this.PrimaryMadiPortControllers,
					this.SecondaryMadiPortControllers
				}.Flatten<MadiPortController>();
			}
		}
		
		protected void DisableAllMadiPortStatusReporting()
		{
			foreach (MadiPortController madiPortController in this.AllMadiPortControllers)
			{
				madiPortController.DisableStatusReporting();
			}
		}
		
		#region ISnapshotable
		public bool DataChanged
		{
			get
			{
				// Only changes after CurrentSnapshot has been read with a configuration differing
				// from the baseline, and stays true until ResetDataChanged.
				return !m_snapshotReference.Equals(m_previousCurrentSnapshot);
			}
		}
		/// <summary>
		/// Accepts the last-read configuration as the new baseline without reading the driver
		/// again.
		/// </summary>
		public void ResetDataChanged()
		{
			m_snapshotReference = m_previousCurrentSnapshot;
		}
		
		public CardConfiguration CurrentSnapshot
		{
			get
			{
				// Reading this property updates the stored last-read configuration as a side
				// effect.
				return m_previousCurrentSnapshot = this.MadiPortRangeDriver.Configuration;
			}
		}
		
		public bool LoadSnapshot(CardConfiguration snapshot)
		{
			// A null port list applies nothing and still returns true.
			PortConfiguration[] portConfigurations = snapshot.PortConfigurations;
			if (portConfigurations != null)
			{
				// Duplicates are rejected before any port is loaded: indexes {0, 1, 1} give 2
				// distinct against 3 entries and throw.
				if (portConfigurations.Select(configuration => configuration.IndexInRange).Distinct().Count() != portConfigurations.Length)
				{
					throw new ArgumentException("MADI port configurations contain multiple configurations referring to the same port", "snapshot");
				}
				foreach (PortConfiguration portConfiguration in portConfigurations)
				{
					int indexInRange = portConfiguration.IndexInRange;
					// Entries beyond the primary controllers are skipped: with 2 primaries, index
					// 2 is ignored; secondaries are never loaded from a snapshot.
					if (indexInRange < this.PrimaryMadiPortControllers.Length)
					{
						this.PrimaryMadiPortControllers[indexInRange].LoadSnapshot(portConfiguration);
					}
				}
			}
			return true;
		}
		
		public void ClearSnapshotableData()
		{
			foreach (MadiPortController madiPortController in this.PrimaryMadiPortControllers)
			{
				madiPortController.ClearSnapshotableData();
			}
			foreach (MadiPortController madiPortController2 in this.SecondaryMadiPortControllers)
			{
				madiPortController2.ClearSnapshotableData();
			}
			// After clearing, the configuration is read again and becomes both the baseline and
			// the last-read value, so DataChanged is false.
			m_snapshotReference = m_previousCurrentSnapshot = this.MadiPortRangeDriver.Configuration;
		}
		#endregion
	}
}
