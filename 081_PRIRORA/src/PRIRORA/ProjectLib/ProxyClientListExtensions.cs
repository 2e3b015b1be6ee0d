using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    /// <summary> List extension methods. </summary>
    public static class ProxyClientListExtensions
    {
        /// <summary> A List&lt;ProxyClient&gt; extension method that orders by audio servers first. </summary>
        /// <param name="clients"> List of clients. </param>
        /// <returns> A List&lt;ProxyClient&gt; (already a new list). </returns>
        public static List<ProxyClient> OrderByAudioServersFirst(this List<ProxyClient> clients)
        {
            // Builds a new list and leaves the caller's list as it is; each group keeps its
            // original relative order.
            var orderedList = new List<ProxyClient>();
            // The input is walked twice, once per group, and every client lands in exactly one of
            // the two groups.
            orderedList.AddRange(clients.Where(client => IsAudioServer(client)));
            orderedList.AddRange(clients.Where(client => !IsAudioServer(client)));
            return orderedList;
        }

        /// <summary> A List&lt;ProxyClient&gt; extension method that orders by front panels first. </summary>
        /// <param name="clients"> The clients. </param>
        /// <returns> A List&lt;ProxyClient&gt; (already a new list). </returns>
        public static List<ProxyClient> OrderByFrontPanelsFirst(this List<ProxyClient> clients)
        {
            var orderedList = new List<ProxyClient>();
            orderedList.AddRange(clients.Where(client => IsPanelUi(client)));
            orderedList.AddRange(clients.Where(client => !IsPanelUi(client)));
            return orderedList;
        }

        /// <summary>
        /// Both helpers read Details without a null check, so every client must have Details set.
        /// </summary>
        private static bool IsAudioServer(ProxyClient component)
        { return component.Details.Type == ComponentType.AudioServer; }
        private static bool IsPanelUi(ProxyClient component)
        { return component.Details.Type == ComponentType.FrontPanel; }
    }
}
