/*
 * Keeps a list of WCF OperationContext objects that is created on the first Add. Before that,
 * Remove, Clear and enumeration act as on an empty list. Dispose only empties the list, and the
 * object stays usable afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using PRIRORA.UtilsLib;

namespace RemotingFramework
{
	internal sealed class OperationContextList: IEnumerable<OperationContext>, IDisposable
	{
		public OperationContextList() {}

		public void Add(OperationContext operationContext)
		{
			PriroraAssert.Assert(operationContext != null, "operationContext is null");

			if (this.operationContexts == null)
				this.operationContexts = new List<OperationContext>{ operationContext };
			else
				this.operationContexts.Add(operationContext);
		}

		/// <summary>
		/// List.Remove removes only the first matching entry; if a context was added twice, one
		/// copy remains.
		/// </summary>
		public void Remove(OperationContext operationContext)
		{
			PriroraAssert.Assert(operationContext != null, "operationContext is null");
			if (this.operationContexts != null)
				this.operationContexts.Remove(operationContext);
		}

		public void Clear()
		{
			if (operationContexts != null)
				operationContexts.Clear();
		}

		public IEnumerator<OperationContext> GetEnumerator()
		{
			if (operationContexts == null)
				return Enumerable.Empty<OperationContext>().GetEnumerator();

			// This is the list's own enumerator, so calling Add, Remove or Clear during
			// enumeration makes the next MoveNext throw.
			IEnumerator<OperationContext> enumerator = operationContexts.GetEnumerator();
			return enumerator;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
			Dispose(true /* always */);
		}

		/// <summary>
		/// Clearing drops references to the contexts but does not dispose them.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing && this.operationContexts != null)
				this.operationContexts.Clear();
		}

		private List<OperationContext> operationContexts;
	}
}
