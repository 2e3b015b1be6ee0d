using PRIRORA.RoutingEngine.IO;
using System;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Defines a routable DSP destination.
	/// </summary>
	public interface IDspDest : IRoutable, IIndexed<int>, IHasLegs
	{
		/// <summary>
		/// Routes the signal of a DSP input slot to this destination.
		/// </summary>
		/// <param name="inputSlot">DSP slot supplying the signal.</param>
		/// <param name="leg">Optional. Leg to route. Default: 0.</param>
		/// <returns>
		/// true if the route was made.<para/>
		/// false if a parameter is invalid or the DSP request fails.
		/// </returns>
		bool MakeInputRoute(int inputSlot, int leg = 0);

		/// <summary>
		/// Disconnects this destination from any DSP input slot.
		/// </summary>
		/// <param name="leg">Optional. Leg to clear. Default: 0.</param>
		/// <returns>
		/// true   if the route was cleared.<para/>
		/// false  if a parameter is invalid or the DSP request fails.
		/// </returns>
		bool ClearInputRoute(int leg = 0);
	}


	/// <summary>
	/// Defines a routable DSP source.
	/// </summary>
	public interface IDspSource : IRoutable, IIndexed<int>, IHasLegs
	{
		/// <summary>
		/// Gets the DSP output slot that carries the signal of a leg.
		/// </summary>
		/// <param name="outputSlot">Receives the output slot.</param>
		/// <param name="leg">Optional. Leg to query. Default: 0.</param>
		/// <returns>
		/// true if the output slot was obtained.<para/>
		/// false if a parameter is invalid or the DSP query fails.
		/// </returns>
		bool GetDspOutputSlot(out int outputSlot, int leg = 0);
		
		/// <summary>
		/// Raised when the DSP output slot of a leg changes.
		/// </summary>
		event EventHandler<DspSlotEventArgs> OutputSlotChanged;
	}
}
