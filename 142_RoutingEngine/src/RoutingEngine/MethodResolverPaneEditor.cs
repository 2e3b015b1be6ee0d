/*
 * Keeps a key-to-domain map and an address-to-key map in step so a domain can be found from its
 * key and a key from an address. Both maps share one reader-writer lock. Adds and removes take the
 * write lock and change both maps together. Lookups take the read lock. For shelf-qualified
 * addresses with no exact entry, the key lookups can fall back to the address returned by
 * CreateNester.
 */
namespace RoutingEngine
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using PRIRORA.IONet;
	using PRIRORA.IONet.Domains;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Maintains the correspondence of keys and the addresses of their <see cref="Domain"/> objects
	/// </summary>
	/// <typeparam name="T">Type of key.</typeparam>
	internal sealed class MethodResolverPaneEditor<T>
					where T : class
	{
		#region Construction

		public MethodResolverPaneEditor()
		{
		}

		#endregion construction

		#region Operations

		/// <summary>
		/// Copies the keys into a new array while the lock is held, so callers can iterate the
		/// result after it is released.
		/// </summary>
		public T[] ExtractDrive
		{
			get
			{
				using (this.lockerCurrentMaps.Read())
				{
					return this.domainsByKey.Keys.ToArray();
				}
			}
		}

		public bool DeployDeployment(T key, Domain domain)
		{
			this.lockerCurrentMaps.EnterWriteLock();
			try
			{
				// Both duplicate checks run before either Add, so a rejected call leaves both maps
				// unchanged. The method returns true or throws, never false.
				if (this.domainsByKey.ContainsKey(key))
				{
					throw new ArgumentException($"Key {key} is already present in collection", nameof(key));
				}

				// Addresses must be unique because keysByAddress holds exactly one key per
				// address.
				if (this.keysByAddress.ContainsKey(domain.Address))
				{
					throw new ArgumentException($"Key {domain.Address} is already present in collection", nameof(domain));
				}

				this.domainsByKey.Add(key, domain);
				this.keysByAddress.Add(domain.Address, key);
				return true;
			}
			finally
			{
				this.lockerCurrentMaps.ExitWriteLock();
			}
		}

		/// <summary>
		/// Returns false when the key is absent. Otherwise it removes the key and the address of
		/// its stored domain.
		/// </summary>
		public bool OpenSolution(T key)
		{
			this.lockerCurrentMaps.EnterWriteLock();
			try
			{
				if (!this.domainsByKey.TryGetValue(key, out Domain value))
				{
					return false;
				}

				this.domainsByKey.Remove(key);
				this.keysByAddress.Remove(value.Address);
				return true;
			}
			finally
			{
				this.lockerCurrentMaps.ExitWriteLock();
			}
		}

		/// <summary>
		/// Removes each pair's key and address independently without checking that they belong
		/// together, so callers must pass the address each key was registered with. Entries that
		/// are not present are skipped.
		/// </summary>
		public void OpenSolution(Dictionary<T, Address> removeValues)
		{
			using (this.lockerCurrentMaps.Write())
			{
				foreach (KeyValuePair<T, Address> pair in removeValues)
				{
					this.domainsByKey.Remove(pair.Key);
					this.keysByAddress.Remove(pair.Value);
				}
			}
		}

		public bool ConnectNetwork(T key)
		{
			this.lockerCurrentMaps.EnterReadLock();
			try
			{
				return this.domainsByKey.ContainsKey(key);
			}
			finally
			{
				this.lockerCurrentMaps.ExitReadLock();
			}
		}

		public Domain ExitOptions(T key)
		{
			this.lockerCurrentMaps.EnterReadLock();
			try
			{
				return this.domainsByKey.TryGetValue(key, out Domain value) ? value : null;
			}
			finally
			{
				this.lockerCurrentMaps.ExitReadLock();
			}
		}

		public Address ResolveDevice(T key)
		{
			this.lockerCurrentMaps.EnterReadLock();
			try
			{
				// Returns Address.FullyMasked, not null, for an unknown key.
				return this.domainsByKey.TryGetValue(key, out Domain value) ? value.Address : Address.FullyMasked;
			}
			finally
			{
				this.lockerCurrentMaps.ExitReadLock();
			}
		}

		public T RegisterAddin(Address source, out int nestedComponent)
		{
			nestedComponent = 0;

			this.lockerCurrentMaps.EnterReadLock();
			try
			{
				// Component-qualified addresses need an exact match. Any other qualification
				// besides Shelf yields null.
				switch (source.QualifiedTo)
				{
					case DomainField.Component:
						if (!this.keysByAddress.TryGetValue(source, out T keyForValue))
						{
							return null;
						}

						return keyForValue;

					case DomainField.Shelf:
						if (this.keysByAddress.TryGetValue(source, out keyForValue))
						{
							return keyForValue;
						}

						// Set before the fallback lookup and kept even if that lookup fails. For
						// example, Component 3 gives nestedComponent 2.
						nestedComponent = source.Component - 1;
						Address legacy = source.CreateNester();
						return this.keysByAddress.TryGetValue(legacy, out keyForValue) ? keyForValue : null;

					default:
						nestedComponent = 0;
						return null;
				}
			}
			finally
			{
				this.lockerCurrentMaps.ExitReadLock();
			}
		}

		public T RegisterAddin(Address target, bool useShelfIfChassisKeyNotFound)
		{
			using (this.lockerCurrentMaps.Read())
			{
				switch (target.QualifiedTo)
				{
					case DomainField.Component:
						return this.keysByAddress.TryGetValueOrDefault(target);

					case DomainField.Shelf:
						if (this.keysByAddress.TryGetValue(target, out T keyForValue))
						{
							return keyForValue;
						}

						// The fallback to the CreateNester address happens only when the caller
						// asks for it.
						if (!useShelfIfChassisKeyNotFound)
						{
							return null;
						}

						Address legacy = target.CreateNester();
						return this.keysByAddress.TryGetValue(legacy, out keyForValue) ? keyForValue : null;

					default:
						return null;
				}
			}
		}

		#endregion

		#region Data

		/// <summary>
		/// Protects access to dictionaries
		/// </summary>
		private readonly ReaderWriterLockSlim lockerCurrentMaps = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		private readonly Dictionary<T, Domain> domainsByKey = new Dictionary<T, Domain>();

		/// <summary>
		/// Holds the inverse of domainsByKey. Every add or remove updates both maps under the same
		/// write lock.
		/// </summary>
		private readonly Dictionary<Address, T> keysByAddress = new Dictionary<Address, T>();

		#endregion
	}
}
