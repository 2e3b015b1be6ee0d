/*
 * Turns network domain addresses into readable names for console I/O. DomainDisplayNameGenerator
 * looks a domain up in the NetManager and follows the redirector back to the original domain. It
 * then pairs that domain's DomainName with metadata saying which fields to hide, whether the host
 * is local and whether to abbreviate. DomainDisplayName joins the visible fields with spaces,
 * optionally shortened by DomainNameDisplayModifier. Logical and inherited label names come from
 * the domain that aliases the address or its nester. DspRouteNamesChangeNotifier batches name and
 * label changes for registered handlers, and DomainDisplayNames carries the three results
 * together.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Labelling;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using Options;
using PRIRORA.NetworkTypes.IODevice;
using System.Runtime.Serialization;

namespace PRIRORA.ConsoleIO
{
	/// <summary>
	/// Pairs a domain name with the metadata that controls how it is rendered; both properties are
	/// settable, so rendering uses whatever is set at call time.
	/// </summary>
	public class DomainDisplayName
	{
		public DomainDisplayName(DomainName domainName, DomainDisplayNameMetaData metaData)
		{
			DomainName = domainName;
			MetaData = metaData;
		}
		
		public string DisplayDomainName()
		{
			StringBuilder displayString = new StringBuilder();
			// Walks the fields from Stage1 up to the name's own QualifiedTo field, skipping hidden
			// ones. For example, visible fields "Analogue" and "Input 1" become "An In 1" when
			// abbreviated.
			for (int i = (int)DomainField.Stage1; i <= (int)DomainName.QualifiedTo; ++i)
			{
				var f = (DomainField)i;
				if (MetaData.HiddenFields.Contains(f))
					continue;
				// The space is added only once something has been written, so hidden leading
				// fields leave no leading space.
				if (displayString.Length > 0)
					displayString.Append( ' ' );
				var n = DomainName.GetDomainFieldAsString(f);
				if (MetaData.IsAbbreviated)
				{
					// Abbreviation is applied per field, so each field's words are matched on
					// their own.
					n = DomainNameDisplayModifier.TryAbbreviate(n);
				}
				displayString.Append(n);
			}

			return displayString.ToString();
		}
		
		public DomainName DomainName { get; set; }
		
		public DomainDisplayNameMetaData MetaData { get; set; }
	}

	public static class DomainDisplayNameGenerator
	{
    #region Static Members
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("PRIRORA.ConsoleIO.DomainDisplayNameGenerator");
		
		/// <summary>
		/// Classification of the local host, captured once in the static constructor; physical
		/// names hide Stage3 for hosts whose classification differs from it.
		/// </summary>
		private static readonly PRIRORA.NetworkTypes.IODevice.Classification localClassification;

		/// <summary>
		/// Logical names always hide these four fields, whatever the domain.
		/// </summary>
		private static readonly HashSet<DomainField> logicalHiddenFields = new HashSet<DomainField>()
		                                                                  {DomainField.Stage1, DomainField.Stage3, DomainField.Channel5, DomainField.Channel6 };

		
		private const bool logicalIsLocal = true;
		
		/// <summary>
		/// One metadata instance shared by every logical name: it counts as local, uses sub-host
		/// Analogue and never abbreviates, so edits to its HiddenFields set would show in all of
		/// them.
		/// </summary>
		private static readonly DomainDisplayNameMetaData logicalMetaData = new DomainDisplayNameMetaData(logicalHiddenFields, logicalIsLocal, SubHostID.Analogue, false );
		static DomainDisplayNameGenerator()
		{
      // Requires NetManager to already know the local host's domain when this class is first
      // touched.
      PRIRORA.IONet.Domains.Host h = TheNetManager.Domains.GetDomain(new PRIRORA.IONet.Address(TheNetManager.LocalId)) as PRIRORA.IONet.Domains.Host;
      PriroraAssert.Assert(h != null);
			localClassification = h.Classification;
		}

    /// <summary>
    /// The instance of the net manager.
    /// </summary>
    private static NetManager TheNetManager
    {
      get { return NetManager.Instance; }
    }
    #endregion
    #region API
    /// <summary>
    /// Returns null when the address has no domain; CreatePhysicalDomainName adds further null
    /// cases.
    /// </summary>
    public static DomainDisplayName BuildPhysicalDomainName(Address address, bool abbreviate = false)
		{
			return CreatePhysicalDomainName(TheNetManager.Domains.GetDomain(address), abbreviate);
		}
		
		public static DomainDisplayName BuildLogicalDomainName(Address address)
		{
			// Tries the address's own alias first, then the alias of address.CreateNester(); null
			// when neither has one.
			var domain = GetAliasingDomain( address ) ?? GetAliasingDomain( address.CreateNester() );
			if (domain == null)
				return null;
      return BuildLogicalDomainName(domain);
		}

    /// <summary>
    /// Uses the same alias lookup as BuildLogicalDomainName, but yields the builtin label name of
    /// the logical slot instead of a domain name.
    /// </summary>
    public static string BuildInheritedLabelName(Address address)
		{
			var domain = GetAliasingDomain( address ) ?? GetAliasingDomain( address.CreateNester() );
			if (domain == null)
				return null;
			return BuildInheritedLabelName(domain);
		}

    private static PRIRORA.IONet.Domains.Domain GetAliasingDomain(PRIRORA.IONet.Address address)
    {
      var domain = TheNetManager.Domains.GetDomain(address);
      // A missing domain, or one whose AliasedBy equals NoAlias, yields null so the caller can
      // fall back to the nester.
      if(domain == null || domain.AliasedBy == PRIRORA.IONet.Domains.Domain.NoAlias)
        return null;

      // The alias target may itself be missing; then null is returned and nothing is traced.
      var aliasedDomain = TheNetManager.Domains.GetDomain(domain.AliasedBy);
      TraceAlias(aliasedDomain, address);
      return aliasedDomain;
    }

    private static void TraceAlias(PRIRORA.IONet.Domains.Domain aliasedDomain, Address address)
    {
      if(aliasedDomain != null)
      {
        traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                           string.Format("Using domain AliasedBy [{0}] as logical name for address [{1}]", aliasedDomain.Address,
                                         address));
      }
    }

    //
    // Constructs a display domain name for a given endpoint.
    // returns null if the domain is not mapped.
    //
    private static DomainDisplayName CreatePhysicalDomainName(PRIRORA.IONet.Domains.Domain domain, bool abbreviate)
    {
      if (domain == null)
      {
        return null;
      }

      // Names are built from the redirector's original domain, not the domain passed in; with no
      // original domain there is no name.
      PRIRORA.IONet.Domains.Domain originalDomain = TheNetManager.Domains.Redirector.GetOriginalDomain(domain.Address);
      if (originalDomain == null)
      {
        return null;
      }

      // Local means the original domain sits on the NetManager's local host id.
      bool isLocal = originalDomain.Address.HostID == TheNetManager.LocalId;

      HashSet<DomainField> hiddenFields = new HashSet<DomainField>();

      DomainName domainName = GetDomainName(originalDomain.Address);
      if (domainName == null)
      {
        return null;
      }

      PRIRORA.IONet.Domains.Host domainHost = TheNetManager.Domains.GetDomain(new PRIRORA.IONet.Address(originalDomain.Address.HostID)) as PRIRORA.IONet.Domains.Host;
      if (domainHost == null)
      {
        return null;
      }
      // Stage3 is hidden when the owning host's classification differs from the local host's.
      if (!localClassification.Equals(domainHost.Classification))
      {
        hiddenFields.Add(DomainField.Stage3);
      }

      if (isLocal)
      {
        // For local domains Stage1 is hidden; the assertion requires such an address not to be a
        // bare host address.
        PRIRORA.UtilsLib.PriroraAssert.Assert(!originalDomain.Address.IsHostID);
        hiddenFields.Add(DomainField.Stage1);
      }
      // The sub-host id is taken from the original address and cast straight to SubHostID.
      return new DomainDisplayName(
        domainName,
        new DomainDisplayNameMetaData(hiddenFields, isLocal,
          (SubHostID)originalDomain.Address.SubHost, abbreviate));
    }

    public static DomainDisplayName BuildLogicalDomainName(PRIRORA.IONet.Domains.Domain domain)
    {
      // domain must not be null, since its Address is read at once; the address overload only
      // calls this with a non-null domain.
      PRIRORA.IONet.Domains.Domain originalDomain = TheNetManager.Domains.Redirector.GetOriginalDomain(domain.Address);
      if(originalDomain == null)
      {
        return null;
      }

      DomainName domainName = GetDomainName(originalDomain.Address);
      if(domainName == null)
      {
        return null;
      }

      return new DomainDisplayName(domainName, logicalMetaData);
    }

    public static string BuildInheritedLabelName(PRIRORA.IONet.Domains.Domain domain)
    {
      PRIRORA.IONet.Domains.Domain originalDomain = TheNetManager.Domains.Redirector.GetOriginalDomain(domain.Address);
      if(originalDomain == null)
      {
        return null;
      }

      // The label comes from the logical slot containing the original address. Each missing step
      // returns null: no slot, no builtin association, no label, or an empty name.
      PRIRORA.IONet.Domains.Slot slot = LogicalDevicesRegistry.Instance.GetLogicalDeviceContainingAddress(originalDomain.Address);
      if(slot == null)
      {
        //No Logical Slot
        return null;
      }

#pragma warning disable 612, 618
      // Obsolete-member warnings 612 and 618 are silenced only around these two builtin labelling
      // calls.
      if (!LabellingManager.Instance.TryGetLabelAssociationByAddress(LabellingSystemId.Builtin, slot.Address, out var labelAssociation))
      {
        // No association for the logical slot.
        return null;
      }

      if (!LabellingManager.Instance.TryGetLabel(LabellingSystemId.Builtin, labelAssociation.LabelId, out var label))
      {
        // No label for the association.
        return null;
      }
#pragma warning restore 612, 618

      if (string.IsNullOrEmpty(label?.Name))
      {
        // Empty label name.
        return null;
      }

      return label.Name;
    }

		public static DomainName GetDomainName(Address address)
		{
			if (address.IsComponent)
			{
				Address parentAddress = address.CreateNester();
				// A component whose nester has exactly one sub-domain is named by the nester's
				// lookup instead of its own.
				if (TheNetManager.Domains.GetSubDomains(parentAddress).Length == 1)
				{
					// Only 1 sub-domain
					return TheNetManager.Domains.Lookup(parentAddress);
				}
			}

			return TheNetManager.Domains.Lookup(address);
		}
    #endregion
	}
	
	public class DomainDisplayNameMetaData
	{
		private HashSet<DomainField> hiddenFields;

		public DomainDisplayNameMetaData(bool isLocal, SubHostID subHostId, bool isAbbreviated = false)
		{
			IsLocal = isLocal;
			SubHostId = subHostId;
			IsAbbreviated = isAbbreviated;
			// This constructor starts with no hidden fields.
			hiddenFields = new HashSet<DomainField>();
		}
		
		public DomainDisplayNameMetaData(HashSet<DomainField> hiddenFields, bool isLocal, SubHostID subHostId, bool isAbbreviated = false)
		{
			// Copies the given set, so later changes to the caller's set leave this metadata
			// unchanged.
			this.hiddenFields = new HashSet<DomainField>(hiddenFields);
			IsLocal = isLocal;
			SubHostId = subHostId;
			IsAbbreviated = isAbbreviated;
		}

		public bool IsLocal { get; private set; }
		public SubHostID SubHostId { get; private set; }
		public bool IsAbbreviated { get; private set; }
		public HashSet<DomainField> HiddenFields
		{
			get { return hiddenFields; }
			private set { hiddenFields = value; }
		}
	}

	public static class DomainNameDisplayModifier
	{
		/// <summary>
		/// Keys match whole words, case-sensitively: "Input" becomes "In", but "input" or "Inputs"
		/// stays as it is.
		/// </summary>
		private static readonly Dictionary<string, string> ABBREVIATION_MAP = new Dictionary<string, string>()
		{
			{"Analogue", "An"},
			{"Input", "In"},
			{"Output", "Out"},
			{"Channel", "Ch"},
			{"Talkback", "TB"},
			{"Record", "Rec."},
		};

		/// <summary>
		/// Applied as substring replacements on the joined string after word abbreviation, so
		/// phrases spanning words can match: "Effects Rack 2" becomes "FX 2".
		/// </summary>
		private static readonly Dictionary<string, string> DISPLAY_OVERRIDE_MAP = new Dictionary<string, string>()
		{
			{"Effects Rack", "FX"}
		};
		public static string TryAbbreviate(string domainName)
		{
			int i = 0;
			// Splitting on single spaces keeps empty parts for repeated spaces, and each part is
			// rejoined with one space, so the original spacing survives.
			var parts = domainName.Split(' ');
			int wordCount = parts.Length;

			StringBuilder builder = new StringBuilder();
			foreach (var part in parts)
			{
				int cachedIterator = i++;
				builder.Append(Abbreviate(part));

				// Add whitespace if required.
				if (wordCount > 1 && i > 0 && cachedIterator < wordCount - 1)
				{
					builder.Append(" ");
				}
			}

			var iterationString = builder.ToString();
			foreach (var iteration in DISPLAY_OVERRIDE_MAP.Keys)
			{
				if (iterationString.Contains(iteration))
				{
					iterationString = iterationString.Replace(iteration, DISPLAY_OVERRIDE_MAP[iteration]);
				}
			}
			return iterationString;
		}
		
		private static string Abbreviate(string word)
		{
			string abbreviation;
			if (!ABBREVIATION_MAP.TryGetValue(word, out abbreviation))
				return word;
			return abbreviation;
		}
	}
	
  public static class DspRouteNamesChangeNotifier
      {
        #region Static Members
        private static readonly SeverityTraceSource traceSource;

        private static readonly List<IHandlesDspRouteNameChanges> handlers = new List<IHandlesDspRouteNameChanges>();
        private static Batcher<Address> batcher;

        /// <summary>
        /// Runs on first use of the class, so the first AddHandler call also starts listening for
        /// name changes.
        /// </summary>
        static DspRouteNamesChangeNotifier()
        {
          traceSource = new SeverityTraceSource("ConsoleIO.DspRouteNamesChangeNotifier");
          SubscribeToNameChanges();
        }
        #endregion

        #region API
        public static void AddHandler(IHandlesDspRouteNameChanges dspRouteNameChangesHandler)
        {
          PriroraAssert.Assert(dspRouteNameChangesHandler != null, "dspRouteNameChangesHandler != null");
          lock (handlers)
            handlers.Add(dspRouteNameChangesHandler);
        }

        #endregion
        #region Helpers

        private static void SubscribeToNameChanges()
        {
          DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;
          PriroraAssert.Assert(domainsManager != null, "domainsManager != null");

          // Changed addresses are queued in a Batcher that is given RefreshHandlers as its
          // callback, instead of notifying handlers on each event.
          batcher = new Batcher<Address>("DspRouteNamesUpdateBatcher", traceSource, RefreshHandlers, 1000);

          domainsManager.DomainNameChanged += (sender, args) => batcher.AddData(args.Id);

          // Label association events feed the same batcher only when labelling integration is
          // enabled; deregistration reports args.Item as the address.
          if (Options.Options.HasLabellingSystemIntegration)
          {
            LabellingManager.Instance.LabelAssociationRegistered += (sender, args) => batcher.AddData(args.LabelAssociation.Address);
            LabellingManager.Instance.LabelAssociationChanged += (sender, args) => batcher.AddData(args.LabelAssociation.Address);
            LabellingManager.Instance.LabelAssociationDeregistered += (sender, args) => batcher.AddData(args.Item);
            LabellingManager.Instance.LabelWithAssociationChanged += (sender, args) => batcher.AddData(args.LabelAssociation.Address);
          }
        }

        private static void RefreshHandlers(Address[] addresses)
        {
          // Handlers run while the list lock is held, so AddHandler waits for a refresh to finish;
          // a handler that throws stops the later handlers in that refresh.
          lock (handlers)
          {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("Refreshing {0} dsp route name reporters.", handlers.Count));
            foreach (var reporter in handlers)
              reporter.HandleDspRouteNameChanges(addresses);
          }
        }
        #endregion
      }

	/// <summary>
	/// Read-only holder for one endpoint's physical name, logical name and inherited label; any of
	/// them may be null, since the generator returns null when a lookup fails.
	/// </summary>
	public class DomainDisplayNames
	{
		private readonly DomainDisplayName physical;
		private readonly DomainDisplayName logical;
		private readonly string inheritedLabelName;

		public DomainDisplayNames(DomainDisplayName physical, DomainDisplayName logical, string inheritedLabel)
		{
			this.physical = physical;
			this.logical = logical;
			inheritedLabelName = inheritedLabel;
		}
		
		public DomainDisplayName Physical
		{
			get
			{
				return physical;
			}
		}
		
		public DomainDisplayName Logical
		{
			get
			{
				return logical;
			}
		}
		
		public string InheritedLabel
		{
			get
			{
				return inheritedLabelName;
			}
		}
	}

	[DataContract]
  public class DomainNamesValueEventArgs : ValueEventArgs
  {
    public DomainNamesValueEventArgs(IEnumerable<DomainDisplayNames> domainNameList)
    {
      // Copies the sequence into a new list; a null sequence throws.
      DomainNames = new List<DomainDisplayNames>(domainNameList);
    }

    /// <summary>
    /// Represents a parameterless contructor,
    /// intended for use in .NET serialization.
    /// </summary>
    public DomainNamesValueEventArgs()
    {
      // The parameterless form leaves DomainNames null, and Clone keeps it null.
      DomainNames = null;
    }

    [DataMember]
    public List<DomainDisplayNames> DomainNames { get; private set; }

    public override object Clone()
    {
      DomainNamesValueEventArgs cloned = (DomainNamesValueEventArgs)base.Clone();

      if (DomainNames != null)
      {
        // The clone gets its own list, but its DomainDisplayNames entries are the same objects as
        // the original's.
        cloned.DomainNames = new List<DomainDisplayNames>(DomainNames.Count);
        DomainNames.ForEach(d => cloned.DomainNames.Add(d));
      }

      return cloned;
    }
  }
}
