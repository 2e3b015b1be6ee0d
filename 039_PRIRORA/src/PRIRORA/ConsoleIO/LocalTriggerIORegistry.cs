#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.GpiIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.MidiIO;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
#endregion

namespace PRIRORA.ConsoleIO
	{
	/// <summary>
	/// Registers local GPI and MIDI trigger I/O with the network I/O domains and with the GPI and MIDI I/O registries.
	/// </summary>
	[Export(typeof(IServerBootstrapComponent))]
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public sealed class LocalTriggerIORegistry : LocalIORegistry, IServerBootstrapComponent
		{
		#region Singleton Members

		/// <summary>
		/// The system-wide, singleton instance of this registry.
		/// </summary>
		public static LocalTriggerIORegistry Instance { get; private set; }

		#endregion Singleton Members

		private readonly GpiIoRegistry _gpiRegistry;
	    private readonly MidiIoRegistry _midiRegistry;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks>
		/// Records the construction in the trace log and makes this the singleton <see cref="Instance"/>.
		/// </remarks>
		private LocalTriggerIORegistry()
			{
			// Only one instance may exist, since the constructor overwrites the static Instance.
			PriroraAssert.Assert(Instance == null);
			_gpiRegistry = GpiIoRegistry.Instance;
		    _midiRegistry = MidiIoRegistry.Instance;

			TraceConstruction();

            // Instance is set last, so it is published only after the registries have been
            // captured.
            Instance = this;
			}

		private GpiIoRegistry GpiIoRegistry
			{
			get { return _gpiRegistry; }
			}

	    private MidiIoRegistry MidiIoRegistry
	        {
            get { return _midiRegistry; }
	        } 

		public void TraceConstruction()
			{
			this.TraceConstructionExtension();
			}

		public void RegisterRange(TriggerSlotIORange triggerSlotIORange)
			{
			PriroraAssert.Assert(triggerSlotIORange != null);

			// This call registers I/O domains and routables with the global Domains but does not register 
			// the routables in any grok-specific domains, these need to be handled explicilty below.
			var domainsFactory = BuildAndRegisterDomains(triggerSlotIORange, triggerSlotIORange.SignalType, int.MaxValue);
			Dictionary<ITriggerSignalSource, Io> sourceDomains = domainsFactory.SourcesByRoutable;
			// The dictionaries that will be built here will link the trigger devices to the relevant grok-specific domains (Gpi, Midi) as
			// well as keep the I/O domains the specific routables are mapped to, to facilitate deregistration later.
			if(sourceDomains != null)
				foreach (var sourceToDomainPair in sourceDomains)
					RegisterSource(sourceToDomainPair.Key, sourceToDomainPair.Value);
							
			Dictionary<ITriggerSignalDest, Io> destDomains = domainsFactory.DestsByRoutable;
			if (destDomains != null)
				foreach (var destToDomainPair in destDomains)
					RegisterDest(destToDomainPair.Key, destToDomainPair.Value);
			}

		private void RegisterSource(ITriggerSignalSource source, Io ioDomain)
			{
			PriroraAssert.Assert(source != null, "source != null");
			PriroraAssert.Assert(ioDomain != null, "ioDomain != null");
			
			if (source is IGpiSource)
				{
				if (GpiIoRegistry.Sources.Register(source as IGpiSource, ioDomain) == false)
					throw new ApplicationException(string.Format("Failed to register {0} with the GPI I/O registry.", (object) source));
				}
			else if (source is IMidiSource)
				{
				if (MidiIoRegistry.Sources.Register(source as IMidiSource, ioDomain) == false)
					throw new ApplicationException(string.Format("Failed to register {0} with the MIDI I/O registry.", (object) source));
				} 
			else
				{
				// Only GPI and MIDI routables are supported; any other trigger type throws.
				throw new NotSupportedException();
				}
			
			// Component domains are added only after the routable has been registered with its GPI
			// or MIDI registry.
			ReIndex(source as IHasLegs, ioDomain);
			}

		private void RegisterDest(ITriggerSignalDest dest, Io ioDomain)
			{
			PriroraAssert.Assert(dest != null, "dest != null");
			PriroraAssert.Assert(ioDomain != null, "ioDomain != null");

			if (dest is IGpiDest)
				{
				if (GpiIoRegistry.Dests.Register(dest as IGpiDest, ioDomain) == false)
					throw new ApplicationException(string.Format("Failed to register {0} with the GPI I/O registry.", (object) dest));
				}
            else if (dest is IMidiDest)
                {
                if (MidiIoRegistry.Dests.Register(dest as IMidiDest, ioDomain) == false)
                    throw new ApplicationException(string.Format("Failed to register {0} with the MIDI I/O registry.", (object)dest));
                }
			else
				{
				throw new NotSupportedException();
				}
			

			ReIndex(dest as IHasLegs, ioDomain);
			}

		private void ReIndex(IHasLegs hasLegs, Io ioDomain)
			{
			PriroraAssert.Assert(ioDomain != null, "ioDomain != null");
			// A routable that does not implement IHasLegs gets no components.
			if (hasLegs == null)
				{
				// This is Ok.
				return;
				}

			int numComponents/*legs*/ = hasLegs.NumLegs();
			// One component is added for each leg, indexed from 1.
			if (!AddComponentDomains(ioDomain, 1, numComponents))
				{
				throw new ApplicationException(string.Format("Failed to add {0} components to {1}.", numComponents, ioDomain));
				}
			}

		public void DeregisterRange(RoutableIORange<ITriggerSignalSource, ITriggerSignalDest> triggerIORange)
			{
			PriroraAssert.Assert(triggerIORange != null, "triggerIORange != null");

			IEnumerable<ITriggerSignalSource> sources = triggerIORange.Sources;
			if (sources != null)
				foreach (ITriggerSignalSource source in sources)
					DeregisterSource(source);

			IEnumerable<ITriggerSignalDest> dests = triggerIORange.Dests;
			if (dests != null)
				foreach (ITriggerSignalDest dest in dests)
					DeregisterDest(dest);
			}

		private void DeregisterSource(ITriggerSignalSource source)
			{
			PriroraAssert.Assert(source != null, "source != null");

			if (source is IGpiSource)
				{
				DeregisterRoutable(source as IGpiSource, GpiIoRegistry.Sources);
				return;
				}
			if (source is IMidiSource)
				{
                DeregisterRoutable(source as IMidiSource, MidiIoRegistry.Sources);
				return;
				}

			throw new NotSupportedException();
			}

		private void DeregisterDest(ITriggerSignalDest dest)
			{
			PriroraAssert.Assert(dest != null, "dest != null");

			if (dest is IGpiDest)
			    {
				DeregisterRoutable(dest as IGpiDest, GpiIoRegistry.Dests);
				return;
				}
            if (dest is IMidiDest)
				{
				DeregisterRoutable(dest as IMidiDest, MidiIoRegistry.Dests);
				return;
				}

		    throw new NotSupportedException();
			}

		/// <summary>
		/// Looks up the I/O domain that <paramref name="source"/> is registered with in the MIDI or GPI I/O registry.
		/// Returns null if there is none.
		/// </summary>
		public Domain Lookup(ITriggerSignalSource source)
			{
			// MIDI is checked before GPI, so a routable that implements both resolves through the
			// MIDI registry.
			return (source as IMidiSource != null) ? MidiIoRegistry.Sources.GetDomain(source as IMidiSource) :
				(source as IGpiSource != null) ? GpiIoRegistry.Sources.GetDomain(source as IGpiSource) : null;
			}

		/// <summary>
		/// Looks up the I/O domain that <paramref name="dest"/> is registered with in the MIDI or GPI I/O registry.
		/// Returns null if there is none.
		/// </summary>
		public Domain Lookup(ITriggerSignalDest dest)
			{
			return (dest as IMidiDest != null) ? MidiIoRegistry.Dests.GetDomain(dest as IMidiDest) :
				(dest as IGpiDest != null) ? GpiIoRegistry.Dests.GetDomain(dest as IGpiDest) : null;
			}
		}
	}
