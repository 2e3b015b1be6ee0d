using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace UIFramework.Assigner
{
	/// <summary>
	/// Progress handler that does not support handling progress
	/// </summary>
	internal abstract class UnsupportedProgressHandler : IHandlesProgress
	{
		/// <summary>
		/// Protected so only subclasses can create it; every subclass throws NotSupportedException
		/// from HandleProgress.
		/// </summary>
		protected UnsupportedProgressHandler() { }

		/// <inheritdoc />
		public void HandleProgress(ProgressPopupValueEventArgs progressArgs) => throw new NotSupportedException();
	}
}
