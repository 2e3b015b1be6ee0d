/*
 * Exposes the configured ownership name, sharing support, sharing state and active-owner state,
 * with change events for the name, sharing and active owner.
 */
namespace PRIRORA.DraneNo.Ownership
{
	using System;

	public interface IProvidesConfiguredOwnership
	{
		bool IsSharedOwnershipSupported { get; }
		string OwnershipName { get; }
		bool IsOwnershipShared { get; }
		bool IsActiveOwner { get; }

		event EventHandler OwnershipNameChanged;
		event EventHandler IsOwnershipSharedChanged;
		event EventHandler IsActiveOwnerChanged;
	}
}
