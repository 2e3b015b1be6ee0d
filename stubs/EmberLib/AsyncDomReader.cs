// Stand-in for EmberLib.AsyncDomReader, the Ember+ library's reader events (not served by NuGet): only the member that
// the Ember+ provider (068) calls, written from that caller.
using System;
using EmberLib.Glow;

namespace EmberLib.AsyncDomReader
{
    /// <summary>A whole decoded message: its root element.</summary>
    public class RootReadyArgs : EventArgs
    {
        public RootReadyArgs(GlowElement root)
        {
            Root = root;
        }

        public GlowElement Root { get; }
    }
}
