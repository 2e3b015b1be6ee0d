using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// An abstract class used to implement a datastore for <see cref="GenericFunction"/>s.  The derived classes will use this to load
	/// and store the values of the related objects to and from some external source.
	/// 
	/// The external source will likely contain a collection of key-value pairs that are unique between objects.
	/// </summary>
	public abstract class GenericStorage
	{
		/// <summary>
		/// Receives the ungrouped value, not the grouped display value.
		/// </summary>
		public abstract void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin);

		/// <summary>
		/// Set only by derived classes, so they can mark a load that is in progress.
		/// </summary>
		private bool loading;

		protected GenericStorage() { }

		public bool Loading
		{
			get { return loading; }
			protected set { loading = value; }
		}
	}
}
