using System.Collections.Concurrent;
using System.Linq;

namespace PRIRORA.RoutingEngine
{
	/// <summary>
	/// A registry with generic key and two-way lookup.
	///
	/// Once a key has been set, it cannot be updated, as it would undermine the two-way lookup.
	/// </summary>
	public class Registry<TKey, TValue> where TKey : struct
	{
		/// <summary>
		/// Entries are never updated in place; the only way to change a key is Unregister followed
		/// by Register.
		/// </summary>
		private readonly ConcurrentDictionary<TKey, TValue> entries = new ConcurrentDictionary<TKey, TValue>();

		public Registry() { }

		/// <summary>
		/// Returns false for a null value or for a key that is already registered. The existing
		/// entry is kept.
		/// </summary>
		public bool Register(TKey key, TValue value)
		{
			return value != null
				&& (entries.TryAdd(key, value));
		}

		internal bool Unregister(TKey key)
		{
			TValue removedValue;
			return this.entries.TryRemove(key, out removedValue);
		}

		public bool IsRegistered(TKey key) => entries.ContainsKey(key);

		/// <summary>
		/// Linear scan using Equals. If the value is not found, this returns default(TKey), which
		/// cannot be told apart from a real default key.
		/// </summary>
		public TKey Resolve(TValue value)
		{ return entries.FirstOrDefault(pair => pair.Value.Equals(value)).Key; }

		/// <summary>
		/// Returns default(TValue) when the key is absent.
		/// </summary>
		public TValue Get(TKey key)
		{
			TValue value;
			if (!entries.TryGetValue(key, out value))
			{
				// Key not present
				return default(TValue);
			}
			return value;
		}
	}
}
