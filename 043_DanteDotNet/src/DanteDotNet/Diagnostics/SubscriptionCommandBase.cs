/*
 * Helper base for subscription commands. It defines the RX and TX device and channel arguments,
 * resolves them to a device and channel, cuts a contiguous channel range out of a device's channel
 * list, and applies or clears subscriptions on RX channels. CleanActivity and AddTextFile resolve
 * the RX and TX pairs, ClearStream selects ranges, ToggleWindow clears subscriptions and
 * DisablePath subscribes. DisablePath can repeat the TX list; the private Subscribe then groups
 * RX/subscription pairs by receiving device and calls SetSubscription. Problems are printed and
 * reported as false or null, except a TX channel with no host device, which throws.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal abstract class SubscriptionCommandBase : Command
    {
        protected SubscriptionCommandBase()
        {
        }

        /// <summary>
        /// The mandatory RXDevice argument; CleanActivity reads the device name from it.
        /// </summary>
        protected static readonly Argument keywordsSet =
            new MandatoryArgument("RXDevice", "Name of the receiving (subscribing) device.");

        protected static readonly Argument fontToken =
            new MandatoryArgument("RXChannel", "Index of the channel to which the subscription is made.");

        /// <summary>
        /// The TX arguments are optional; their help text says that omitting them clears the
        /// subscription.
        /// </summary>
        protected static readonly Argument reasonToken =
            new OptionalArgument("TXDevice", "Name of the transmitting device (omit to clear subscription).");

        protected static readonly Argument userDataSet =
            new OptionalArgument("TXChannel", "Index of the transmitted channel (omit to clear subscription).");

        /// <summary>
        /// Resolves the RXDevice and RXChannel arguments. Returns true only when both a device and
        /// a channel at that index are found. The device out value is still set when only the
        /// channel lookup fails.
        /// </summary>
        protected bool CleanActivity(UserArgumentValues values, out RoutingDevice rxDevice,
            out RxChannel rxChannel)
        {
            values.GetValueForArgument(keywordsSet.Name, out string deviceName);
            var currentDevice = GetOrOpenConnectionToDevice(deviceName);
            rxDevice = currentDevice;

            if (currentDevice == null)
            {
                Console.WriteLine("Failed to find RX device {0}", deviceName);
                rxChannel = null;
                return false;
            }

            values.GetInt32ValueForArgument(fontToken.Name, out int channelIndex);
            rxChannel = currentDevice.DeviceRxChannels.GetChannelByIndex((uint)channelIndex);
            if (rxChannel == null)
            {
                Console.WriteLine("Failed to recover RX channel of index {0} from {1}", channelIndex, currentDevice);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same steps as CleanActivity, but against the TXDevice and TXChannel arguments and the TX
        /// channel list.
        /// </summary>
        protected bool AddTextFile(UserArgumentValues values, out RoutingDevice txDevice,
            out TxChannel txChannel)
        {
            values.GetValueForArgument(reasonToken.Name, out string deviceName);
            var currentDevice = GetOrOpenConnectionToDevice(deviceName);
            txDevice = currentDevice;

            if (currentDevice == null)
            {
                Console.WriteLine("Failed to find TX device {0}", deviceName);
                txChannel = null;
                return false;
            }

            values.GetInt32ValueForArgument(userDataSet.Name, out int channelIndex);
            txChannel = currentDevice.DeviceTxChannels.GetChannelByIndex((uint)channelIndex);
            if (txChannel == null)
            {
                Console.WriteLine("Failed to recover TX channel of index {0} from {1}", channelIndex, currentDevice);
                return false;
            }

            return true;
        }

        protected static TChannel[] ClearStream<TChannel>(UserArgumentValues values,
            DeviceChannels<TChannel> channels,
            string startArgumentName, string countArgumentName) where TChannel : DanteFacade.Routing.Channel
        {
            // A missing start argument means starting at the first channel.
            if (!values.GetUInt32ValueForArgument(startArgumentName, out var startIndex))
            {
                startIndex = 0;
            }

            var currentChannels = channels.AllChannels;
            // Example: with 16 channels, a start of 16 prints a message and returns null, while a
            // start of 15 leaves one channel.
            if (currentChannels.Length <= startIndex)
            {
                Console.WriteLine("Insufficient channels ({0}) to start at index {1}.", currentChannels.Length, startIndex);
                return null;
            }

            var selectedChannels = currentChannels.Skip((int)startIndex);

            if (values.GetUInt32ValueForArgument(countArgumentName, out var count))
            {
                // Take stops quietly at the list end, so a short array means the requested count
                // overran. With 16 channels, start 14 and count 4 gives 2 and returns null. A
                // count of 0 yields an empty array, which passes. With no count argument, every
                // channel from the start is kept.
                var chArray = selectedChannels.Take((int)count).ToArray();
                if (chArray.Length != count)
                {
                    Console.WriteLine("Insufficient channels ({0}) to start at index {1} and take a range of {2}.",
                        currentChannels.Length, startIndex, count);
                    return null;
                }

                selectedChannels = chArray;
            }

            return selectedChannels.ToArray();

        }

        protected static void ToggleWindow(RxChannel[] rxChannels)
        {
            // Grouping by host device gives one console line per device before each of its
            // channels is set to DanteSubscription.Blank.
            var channelsByDevice = rxChannels.GroupBy(channel => channel.HostDevice);
            foreach (var group in channelsByDevice)
            {
                var device = group.Key;
                Console.WriteLine("Unsubscribing {0} channels at {1}.", group.Count(), device);
                foreach (var rxChannel in group)
                {
                    device.SetSubscription(rxChannel, DanteFacade.Routing.DanteSubscription.Blank);
                }
            }
        }

        protected static void DisablePath(RxChannel[] rxChannels, TxChannel[] txChannels,
            bool repeatTxChannels = false)
        {
            if (txChannels.Length == rxChannels.Length)
            {
                Subscribe(rxChannels, txChannels);
                return;
            }

            if (repeatTxChannels)
            {
                // Repeats the TX list until it reaches at least the RX length, and Zip in
                // Subscribe ignores the excess. Example: 5 RX and 2 TX gives 5 / 2 + 1 = 3 copies,
                // or 6 entries, so the RX channels get TX 0,1,0,1,0. An empty TX array here throws
                // DivideByZeroException.
                int repeatCount = rxChannels.Length / txChannels.Length + 1;
                var ammendedPath = Enumerable.Repeat(txChannels, repeatCount).SelectMany(channels => channels);
                Subscribe(rxChannels, ammendedPath);
            }
            else
            {
                // The lengths differ and repetition is off, so only a message is printed and
                // nothing is subscribed.
                Console.WriteLine(
                    "FAILED: RX and TX channel range lengths do not match ({0} vs {1}) and a repeated TX channel sequence was not requested, so can not perform subscriptions.",
                    rxChannels.Length, txChannels.Length);
            }
        }

        private static
            void Subscribe(RxChannel[] rxChannels, System.Collections.Generic.IEnumerable<TxChannel> txChannels)
        {
            // GroupBy buffers the whole zipped sequence on first iteration. All subscriptions are
            // therefore created, and any host-less TX channel throws, before the first
            // SetSubscription call. Zip stops at the RX length, so extra TX channels are never
            // converted.
            var pairsByDevice = rxChannels.Zip(txChannels.Select(CreateSubscription),
                    (rxChannel, subscription) =>
                        new { rxChannel, subscription })
                .GroupBy(pair => pair.rxChannel.HostDevice);
            foreach (var group in pairsByDevice)
            {
                var device = group.Key;
                Console.WriteLine("Subscribing {0} channels at {1}.", group.Count(), device);
                foreach (var pair in group)
                {
                    device.SetSubscription(pair.rxChannel, pair.subscription);
                }
            }
        }

        private static DanteFacade.Routing.DanteSubscription CreateSubscription(TxChannel txChannel)
        {
            var hostDevice = txChannel.HostDevice;
            if (hostDevice == null)
            {
                throw new ArgumentException("Provided TX channel has no host device", nameof(txChannel));
            }

            // The casts reach Names and Name on the base Device and Channel types. The
            // subscription refers to the TX device's provisional name and the channel name.
            return new DanteFacade.Routing.DanteSubscription(((DanteFacade.Routing.Device)hostDevice).Names.ProvisionalName,
                ((DanteFacade.Routing.Channel)txChannel).Name);
        }
    }
}
