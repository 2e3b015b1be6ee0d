/*
 * Maps patch data format versions to their row reader/writer. The only entry is keyed by the
 * current version, 1.0.0.0.
 */
using System;
using System.Collections.Generic;

namespace PatchRouting
{
	internal static class AspectInvokerPaneEditor
	{
		private static readonly Dictionary<Version, MenuItemOptionsPaneEditor> readers;

		static AspectInvokerPaneEditor ()
		{
			readers = new Dictionary<Version, MenuItemOptionsPaneEditor> ();
			readers.Add (ImageTokenPaneEditor.CurrentVersion, new MenuItemOptionsPaneEditor ());
		}

		internal static MenuItemOptionsPaneEditor SplitFunction (Version version)
		{
			if (readers.TryGetValue (version, out MenuItemOptionsPaneEditor reader))
			{
				return reader;
			}
			// Any version that is not registered gets null, including one with a nonzero build or
			// revision.
			return null;
		}
	}
}
