using System.Collections.Generic;

namespace PRIRORA.GUIUtils.Collections
{
	/// <summary>
	/// Helper so we can index dictionaries in WPF binding expressions without needing exceptions for KeyNotFound cases.
	/// </summary>
	public class SafeDictionaryIndexer<TKey, TValue>
	{
		public SafeDictionaryIndexer(Dictionary<TKey, TValue> wrappedDictionary)
		{
			mWrappedDictionary = wrappedDictionary;
		}

		/// <summary>
		/// A missing key yields the type's default, such as null or zero, with no way to tell it
		/// from a stored default.
		/// </summary>
		public TValue this[TKey key]
		{
			get
			{
				TValue result;
				// A null key still throws, as Dictionary rejects null keys.
				if (!mWrappedDictionary.TryGetValue(key, out result))
				{
					result = default(TValue);
				}

				return result;
			}
		}

		private readonly Dictionary<TKey, TValue> mWrappedDictionary;
	}
}
