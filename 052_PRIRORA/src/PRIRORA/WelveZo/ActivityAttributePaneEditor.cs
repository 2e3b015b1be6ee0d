/*
 * Base class for editors that trace through a shared context. Derived classes call
 * AllocatePciture, which puts the context's EnableContext text in front of each message and sends
 * it to the context's TraceSource. Dispose goes through the virtual CopyEditor, which clears the
 * context, so later traces are dropped and ViewDrive reports DISPOSED.
 */
using DanteFacade;
using PRIRORA.WelveZo.Device;
using System;
using System.Diagnostics;

namespace PRIRORA.WelveZo
{
	internal abstract class ActivityAttributePaneEditor : IDisposable
	{
		private DirectoryEventArgsPaneEditor tracingContext;

		protected ActivityAttributePaneEditor()
		{
		}
		protected internal DirectoryEventArgsPaneEditor TracingContext
		{
			get
			{
				return tracingContext;
			}
			internal set
			{
				tracingContext = value;
			}
		}

		protected String ViewDrive
		{
			get
			{
				DirectoryEventArgsPaneEditor traceContext = TracingContext;

				if (traceContext == null)
					return "DISPOSED";

				return traceContext.EnableContext;
			}
		}

		protected void AllocatePciture(TraceEventType eventType, String format, params Object[] args)
		{
			DirectoryEventArgsPaneEditor traceContext = TracingContext;

			// If the context is unset or already cleared by CopyEditor, the message is dropped
			// without error.
			if (traceContext == null)
				return;

			TraceSource traceSource = traceContext.ClearReference;

			if (traceSource == null)
				return;

			// The event id is always 0; with context text "A" and format "x {0}", the format
			// passed on is "A x {0}".
			traceSource.TraceEvent(eventType, 0, ViewDrive + " " + format, args);
		}

		#region IDisposable Members

		/// <summary>
		/// Called after the <see cref="ActivityAttributePaneEditor"/> has been disposed to
		/// remove references.
		/// </summary>
		public void Dispose()
		{
			CopyEditor(true);
		}

		/// <summary>
		/// Clears resources. When calling this method specify <c>disposing = true</c>.
		/// </summary>
		protected virtual void CopyEditor(bool disposing)
		{
			if (disposing)
			{
				TracingContext = null;
			}
		}

		#endregion
	}
}
