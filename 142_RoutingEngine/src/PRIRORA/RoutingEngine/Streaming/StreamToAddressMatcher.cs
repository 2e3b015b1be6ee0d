using System.Collections.Generic;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>
    /// Matches <see cref="Stream"/>s to <see cref="Address"/>es through the registered matchers.
    /// </summary>
    public static class StreamToAddressMatcher
    {
        private static readonly HashSet<IMatchesStreamsToAddresses> Matchers = new();

        /// <summary>
        /// Determines whether the specified <see cref="Stream"/> uses the given <see cref="Address"/>.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> to examine.</param>
        /// <param name="address">The <see cref="Address"/> whose usage is requested.</param>
        /// <returns>A value indicating whether the specified <see cref="Stream"/> uses the given <see cref="Address"/>.</returns>
        public static bool UsesAddress(this Stream stream, Address address) {
            // The same lock guards both reads and registration, so iteration never sees the set
            // change.
            lock (Matchers) {
                foreach (IMatchesStreamsToAddresses handler in Matchers) {
                    if (handler.IsStreamUsingAddress(stream, address)) {
                        // Any single matcher claiming the address is enough; with no matchers
                        // registered, no stream uses any address.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Registers the stream to address matcher.
        /// </summary>
        /// <param name="matcher">The stream to <see cref="Address"/> matcher.</param>
        public static void RegisterStreamToAddressMatcher(IMatchesStreamsToAddresses matcher) {
            lock (Matchers) {
                // Registering the same matcher again does nothing, since the set already holds it.
                if (Matchers.Contains(matcher)) {
                    return;
                }

                Matchers.Add(matcher);
            }
        }
    }
}
