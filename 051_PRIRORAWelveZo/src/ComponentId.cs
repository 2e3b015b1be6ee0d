/*
 * Identifies one component of a parameter: a ParameterId plus either a channel number or an
 * ownership domain with an index, depending on how that ID is flagged. Build picks the constructor
 * from ParameterIdHelpers' per-channel and ownership-domain flags, and each constructor asserts
 * the flags it expects. Fields that a constructor leaves unset keep their defaults. Equality and
 * hashing cover all three fields, so separately built IDs with equal parts match as dictionary
 * keys.
 */
using System;

using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.WelveZo {
	public class ComponentId : IEquatable<ComponentId> {
		public static ComponentId Build(ParameterId parameterId, uint channelOrIndex = 0, DomainId? ownershipDomainId = null) {
			// The channel check comes first, and channelOrIndex then serves as the channel.
			if(parameterId.IsDereferencedByChannel()) {
				return new ComponentId(parameterId, channelOrIndex);
			}
			if(parameterId.IsDereferencedByOwnershipDomain()) {
				// If no ownershipDomainId is supplied, return null because we don't know which component ID the caller is asking for.
				if(ownershipDomainId == null) {
					return null;
				}
				return new ComponentId(parameterId, ownershipDomainId.Value, channelOrIndex);
			}
			// Neither flag is set, so channelOrIndex and ownershipDomainId are ignored.
			return new ComponentId(parameterId);
		}


		public bool OwnershipDomainIdApplies {
			get {
				return ParameterId.IsDereferencedByOwnershipDomain();
			}
		}
		// The Equals and GetHashCode method is overridden so that ComponentId are value types
		// This allows comparison of ComponentId between two different ComponentId objects
		public override bool Equals(object obj) {
			return Equals(obj as ComponentId);
		}
		public override int GetHashCode() {
			// Mixes the three parts with multiply-by-397 and XOR. For example, if they cast to 1,
			// 0 and 2, the hash is ((1*397)^0)*397^2 = 157609^2 = 157611.
			return ((((int)ParameterId * 397) ^ (int)OwnershipDomainId) * 397) ^ (int)Channel;
		}

		public bool Equals(ComponentId other) {
			if(other == null) {
				return false;
			}
			if(ReferenceEquals(this, other)) {
				return true;
			}
			// All three fields are compared even when one does not apply, which relies on unused
			// fields staying at their defaults.
			return (ParameterId == other.ParameterId) && (Channel == other.Channel) && (OwnershipDomainId == other.OwnershipDomainId);
		}

		public override string ToString() {
			if(ParameterId.IsDereferencedByChannel()) {
				return string.Format("{0} [{1}]", ParameterId, Channel);
			}
			if(OwnershipDomainIdApplies) {
				return string.Format("{0} [{1}][{2}]", ParameterId, OwnershipDomainId, Channel);
			}
			return ParameterId.ToString();
		}

		public readonly ParameterId ParameterId;
		public readonly DomainId OwnershipDomainId;
		public readonly uint Channel;
		/// <summary>
		/// Channel and OwnershipDomainId stay at their defaults, and Equals and GetHashCode still
		/// compare them.
		/// </summary>
		public ComponentId(ParameterId parameterId) {
			PriroraAssert.Assert(!parameterId.IsDereferencedByOwnershipDomain());
			ParameterId = parameterId;
		}
		public ComponentId(ParameterId parameterId, uint channel) {
			PriroraAssert.Assert(parameterId.IsDereferencedByChannel(), "IsDereferencedByChannel");
			PriroraAssert.Assert(!parameterId.IsDereferencedByOwnershipDomain(), "!IsDereferencedByOwnershipDomain");
			ParameterId = parameterId;
			Channel = channel;
		}
		/// <summary>
		/// Here the channel field holds the index within the domain, and ToString prints it after
		/// the domain.
		/// </summary>
		public ComponentId(ParameterId parameterId, DomainId ownershipDomainId, uint index) {
			PriroraAssert.Assert(parameterId.IsDereferencedByOwnershipDomain());
			ParameterId = parameterId;
			OwnershipDomainId = ownershipDomainId;
			Channel = index;
		}
	}
}
