using System;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using PRIRORA.IONet.Domains;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Contains generic references to and information about DSP objects with Domains names
	/// </summary>
	internal class NamedDsp<T0> : IEquatable<NamedDsp<T0>> where T0 : class, IRoutable
	{
		#region properties

		/// <summary>
		/// Gets the domain name.
		/// </summary>
		public DomainName DomainName { get; private set; }

		/// <summary>
		/// Gets the DSP object and its leg.
		/// </summary>
		public RoutableLeg<T0> DspObject { get; private set; }

		#endregion

		#region Object implementation

		/// <summary>
		/// Equality compares the wrapped object with its leg and the domain name, never reference
		/// identity alone, which lets Distinct merge entries built separately for the same domain.
		/// </summary>
		public override bool Equals(object obj)
		{
			return Equals(obj as NamedDsp<T0>);
		}

		public bool Equals(NamedDsp<T0> other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;

			return Equals(DspObject, other.DspObject) &&
				   Equals(DomainName, other.DomainName);
		}

		public override int GetHashCode()
		{
			// Multiplying by 397 before the XOR keeps swapped values from hashing alike; a null
			// part counts as 0, in line with Equals.
			return (DspObject != null ? DspObject.GetHashCode() : 0) * 397 ^ (DomainName != null ? DomainName.GetHashCode() : 0);
		}

		public override string ToString()
		{
			// Assumes DspObject is set, which both Create overloads always do.
			return string.Format("{0} ({1} [leg {2}])", DomainName, DspObject.Routable, DspObject.Leg);
		}

		#endregion

		public class Factory
		{
			private readonly Registry<T0> registry;

			#region construct/destruct

			public Factory(Registry<T0> registry)
			{
				PriroraAssert.Assert(registry != null, "registry != null");
				this.registry = registry;
			}

			#endregion

			#region methods

			public DomainsManager SplitFunction => registry.DomainsManager;

			/// <summary>
			/// Creates a NamedDsp from a domain.
			/// </summary>
			public NamedDsp<T0> Create(Domain domain)
			{
				PriroraAssert.Assert(domain != null, "domain != null");

				int leg;
				// Returns null for a domain with no registered routable; callers filter these out.
				T0 pane = registry.GetByAddress(domain.Address, out leg);
				if (pane == null)
					return null;

				return new NamedDsp<T0>
				{
					DomainName = SplitFunction.Lookup(domain.Address),
					DspObject = new RoutableLeg<T0>(pane, leg)
				};
			}

			/// <summary>
			/// Creates a NamedDsp from a RoutableLeg.
			/// </summary>
			public NamedDsp<T0> Create(RoutableLeg<T0> dspLeg)
			{
				// A fully masked address means the routable is not registered, so no entry is
				// made.
				Address address = registry.GetAddress(dspLeg.Routable);
				if (address.IsFullyMasked)
					return null;

				// A routable-level address gets extended by the leg number, so the name lookup
				// uses the address of that one leg.
				if (!address.IsComponent)
					address = address.CreateNested((ushort)dspLeg.Leg, default(RoutingAssignerArgs.IoStyle));

				DomainName name = SplitFunction.Lookup(address);
				return new NamedDsp<T0>
				{
					DomainName = name,
					DspObject = dspLeg
				};
			}

			#endregion
		}
	}
}
