namespace PRIRORA.RoutingEngine.IO
{
	using System;
	using System.Collections.Generic;
	using global::PRIRORA.IONet;
	using global::PRIRORA.UtilsLib;

	/// <summary>
	/// Allows items to be identified by a device number and signal flows
	/// </summary>
	/// <typeparam name="T">Type of item to be identified</typeparam>
	public sealed class LookupByIndexAndSignalFlows<T>
					where T : class
	{
		/// <summary>
		/// Construction
		/// </summary>
		public LookupByIndexAndSignalFlows()
		{
			this.signalFlowsDictionaryDictionary = new Dictionary<int, Dictionary<SignalFlows, T>>();
		}

		/// <summary>
		/// Adds a new producer or consumer
		/// </summary>
		/// <param name="item">The producer or consumer to be added</param>
		/// <param name="index">Index of the device with which the producer or consumer is associated</param>
		/// <param name="signalFlows">Direction of flow for this producer or consumer. Current only Producer and Consumer are valid values</param>
		public bool Add(T item, int index, SignalFlows signalFlows)
		{
			// Check that the item isn't already in the collection
			if (!this.signalFlowsDictionaryDictionary.ContainsKey(index))
			{
				this.signalFlowsDictionaryDictionary[index] = new Dictionary<SignalFlows, T>();
			}

			// Each index may hold at most one item per signal flow; in builds where the assertion
			// is inactive a duplicate overwrites the earlier item.
			PriroraAssert.Assert(!this.signalFlowsDictionaryDictionary[index].ContainsKey(signalFlows), String.Format("Collection already contains key {0}", signalFlows));

			// ...if it isn't, add it
			this.signalFlowsDictionaryDictionary[index][signalFlows] = item;

			// Always returns true; duplicates are caught by the assertion only.
			return true;
		}

		/// <summary>
		/// Returns producer or consumer of a given index and direction, or NULL if one hasn't bee added that matches these conditions
		/// </summary>
		public T TryGetItem(int index, SignalFlows signalFlows)
		{
			T item;

			// Returns null both for an unknown index and for a known index without that flow.
			if (!this.signalFlowsDictionaryDictionary.TryGetValue(index, out Dictionary<SignalFlows, T> signalFlowsDictionary))
			{
				return null;
			}

			if (!signalFlowsDictionary.TryGetValue(signalFlows, out item))
			{
				return null;
			}

			return item;
		}

		#region Attributes

		/// <summary>
		/// Gets collections, for all indices, of collections that store producers and consumers, indexed by direction of flow
		/// </summary>
		private readonly Dictionary<int, Dictionary<SignalFlows, T>> signalFlowsDictionaryDictionary;

		#endregion
	}
}
