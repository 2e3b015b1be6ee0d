using PRIRORA.EmberPlus;
using PRIRORA.TempestEmberPlus.GPIO;
using System.Collections.Generic;

namespace TempestEmberPlus
{
    /// <summary>
    /// Root Ember+ node holding the GPIO node
    /// </summary>
    internal class ServerEditorRegistryStream : EmberPlusNode
    {
        /// <summary>
        /// Ember+ root node named "PRIRORA"; its only child is the GPIO node, built with 256, 256 and
        /// 64 as its sizes.
        /// </summary>
        public ServerEditorRegistryStream() : base("PRIRORA")
        {
            ChildElements = new List<EmberPlusElement>()
            {
                new GpioEmberPlusNode(16 * 16, 16 * 16, 64)
            };
        }
    }
}
