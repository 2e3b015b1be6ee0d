/*
 * Shared helpers for routing commands that set or clear subscriptions. Subclasses read a receiving
 * device and channel, and an optional transmitting pair, from parsed arguments, or slice a
 * contiguous range out of a device's channel list. They then pass the resulting RX and TX arrays
 * to Subscribe or Unsubscribe. Subscribe pairs RX and TX channels by position, optionally
 * repeating the TX list, and ApplySubscriptions groups the pairs by receiving device before
 * calling SetSubscription. Failures are printed and signalled by false or null, except for a TX
 * channel with no host device, which throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Base class for commands that deal with subscriptions and take two device / channel argument pairs.
    /// </summary>
    internal abstract class SubscriptionCommandBase : Command
    {
        protected SubscriptionCommandBase()
        {
        }

        protected static readonly Argument InputRxDevice = new MandatoryArgument("RXDevice", "Name of the receiving (subscribing) device.");
        protected static readonly Argument InputRxChannel = new MandatoryArgument("RXChannel", "Index of the channel to which the subscription is made.");

        /// <summary>
        /// Both TX arguments are optional, which lets the same argument set describe clearing a
        /// subscription as well as making one.
        /// </summary>
        protected static readonly Argument InputTxDevice = new OptionalArgument("TXDevice", "Name of the transmitting device (omit to clear subscription).");
        protected static readonly Argument InputTxChannel = new OptionalArgument("TXChannel", "Index of the transmitted channel (omit to clear subscription).");

        /// <summary>
        /// Utility function to extract the Rx device named in <paramref name="arguments"/>,
        /// and the specified Rx channel at that device.
        /// </summary>
        /// <returns><c>true</c> iff successful</returns>
        protected bool TryGetRxDeviceAndChannel(UserArgumentValues arguments, out RoutingDevice rxDevice, out RxChannel rxChannel)
        {
            string deviceName;
            // The returned flag is ignored; the null check on the resolved device is the only
            // failure test for this step.
            arguments.GetValueForArgument(InputRxDevice.Name, out deviceName);
            rxDevice = GetOrOpenConnectionToDevice(deviceName);

            if (rxDevice == null)
            {
                Console.WriteLine("Failed to find RX device {0}", deviceName);
                rxChannel = null;
                return false;
            }

            int rxChannelIndex;
            arguments.GetInt32ValueForArgument(InputRxChannel.Name, out rxChannelIndex);
            // The parsed int is cast to uint for the lookup, and a null result means the device
            // has no channel at that index.
            rxChannel = rxDevice.DeviceRxChannels.GetChannelByIndex((uint)rxChannelIndex);

            if (rxChannel == null)
            {
                Console.WriteLine("Failed to recover RX channel of index {0} from {1}", rxChannelIndex, rxDevice);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility function to extract the Tx device named in <paramref name="arguments"/>,
        /// and the specified Tx channel at that device.
        /// </summary>
        /// <returns><c>true</c> iff successful</returns>
        protected bool TryGetTxDeviceAndChannel(UserArgumentValues arguments, out RoutingDevice txDevice, out TxChannel txChannel)
        {
            string deviceName;
            // Same steps as the RX version, but against the optional TX arguments and the device's
            // TX channel list.
            arguments.GetValueForArgument(InputTxDevice.Name, out deviceName);
            txDevice = GetOrOpenConnectionToDevice(deviceName);

            if (txDevice == null)
            {
                Console.WriteLine("Failed to find TX device {0}", deviceName);
                txChannel = null;
                return false;
            }

            int txChannelIndex;
            arguments.GetInt32ValueForArgument(InputTxChannel.Name, out txChannelIndex);
            txChannel = txDevice.DeviceTxChannels.GetChannelByIndex((uint)txChannelIndex);

            if (txChannel == null)
            {
                Console.WriteLine("Failed to recover TX channel of index {0} from {1}", txChannelIndex, txDevice);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility function to extract channels from <paramref name="channels"/> array starting from index as provided by
        /// <paramref name="startArgName"/>, taking as many as specified via argument with name provided by <paramref name="rangeArgName"/>.
        /// </summary>
        /// <returns><c>null</c> if unsuccessful.</returns>
        protected static TChannel[] GetChannelRange<TChannel>(UserArgumentValues arguments, DeviceChannels<TChannel> channels, string startArgName,
                                                                   string rangeArgName)
            where TChannel : DanteFacade.Routing.Channel
        {
            uint firstChannelIndex;

            // A missing start argument means the range begins at the first channel.
            if (!arguments.GetUInt32ValueForArgument(startArgName, out firstChannelIndex))
            {
                firstChannelIndex = 0;
            }

            var allChannels = channels.AllChannels;

            // Example: with 8 channels, a start of 8 or more returns null here, while a start of 7
            // continues.
            if (allChannels.Length <= firstChannelIndex)
            {
                Console.WriteLine("Insufficient channels ({0}) to start at index {1}.", allChannels.Length, firstChannelIndex);
                return null;
            }

            IEnumerable<TChannel> selectedChannels = allChannels.Skip((int)firstChannelIndex);

            uint numberOfChannelsToUnregister;

            // Without a range argument, every channel from the start onward is returned.
            if (arguments.GetUInt32ValueForArgument(rangeArgName, out numberOfChannelsToUnregister))
            {
                var channelsToTake = selectedChannels.Take((int)numberOfChannelsToUnregister).ToArray();

                // Take stops quietly at the end of the list, so a shorter array means the range
                // overran. Example: with 8 channels, start 6 and range 4 gives 2 channels and
                // returns null. Range 0 gives an empty array, which passes.
                if (channelsToTake.Length != numberOfChannelsToUnregister)
                {
                    Console.WriteLine("Insufficient channels ({0}) to start at index {1} and take a range of {2}.", allChannels.Length, firstChannelIndex,
                                      numberOfChannelsToUnregister);
                    return null;
                }

                selectedChannels = channelsToTake;
            }
            return selectedChannels.ToArray();
        }

        protected static void Unsubscribe(RxChannel[] rxChannels)
        {
            // Grouping by host device gives one console count per device before each channel is
            // given DanteSubscription.Blank.
            foreach (var channelsAtDevice in rxChannels.GroupBy(x => x.HostDevice))
            {
                var device = channelsAtDevice.Key;
                Console.WriteLine("Unsubscribing {0} channels at {1}.", channelsAtDevice.Count(), device);

                foreach (var rxChannel in channelsAtDevice)
                {
                    device.SetSubscription(rxChannel, DanteFacade.Routing.DanteSubscription.Blank);
                }
            }
        }

        protected static void Subscribe(RxChannel[] rxChannels, TxChannel[] txChannels, bool repeatTxSequenceToMatchRxLength = false)
        {
            var allRxChannels = rxChannels;

            if (txChannels.Length == allRxChannels.Length)
            {
                ApplySubscriptions(rxChannels, txChannels);
            }
            else if (repeatTxSequenceToMatchRxLength)
            {
                // Makes enough copies of the TX list to cover every RX channel, and Zip in
                // ApplySubscriptions drops the surplus. Example: 8 RX and 3 TX gives 8 / 3 + 1 = 3
                // copies, or 9 TX entries. The RX channels then take TX 0,1,2,0,1,2,0,1. An empty
                // TX array here makes the division throw DivideByZeroException.
                var replicas = allRxChannels.Length / txChannels.Length + 1;
                var txChannelSequence = Enumerable.Repeat(txChannels, replicas).SelectMany(x => x);
                ApplySubscriptions(rxChannels, txChannelSequence);
            }
            else
            {
                // Mismatched lengths without repetition only print a message; no subscription is
                // changed.
                Console.WriteLine("FAILED: RX and TX channel range lengths do not match ({0} vs {1}) and a repeated TX channel sequence was not requested, so can not perform subscriptions.", allRxChannels.Length, txChannels.Length);
            }
        }

        private static void ApplySubscriptions(RxChannel[] rxChannels, IEnumerable<TxChannel> txChannels)
        {
            var allRxChannels = rxChannels;

            // Select is lazy, but GroupBy reads the whole zipped sequence on first iteration.
            // Every subscription is therefore built, and any ArgumentException from
            // CreateSubscription is thrown, before any device is changed. Zip stops at the RX
            // length, so surplus TX entries are never turned into subscriptions.
            foreach (var channelsAtDevice in allRxChannels.Zip(txChannels.Select(CreateSubscription), (original, subscription) => new { rxChannel = original, subscription }).GroupBy(
                x => x.rxChannel.HostDevice))
            {
                var device = channelsAtDevice.Key;
                Console.WriteLine("Subscribing {0} channels at {1}.", channelsAtDevice.Count(), device);

                foreach (var pair in channelsAtDevice)
                {
                    // Within a device, the channels keep their original order.
                    device.SetSubscription(pair.rxChannel, pair.subscription);
                }
            }
        }

        private static DanteFacade.Routing.DanteSubscription CreateSubscription(TxChannel txChannel)
        {
            var device = txChannel.HostDevice;

            if (device == null)
            {
                throw new ArgumentException("Provided TX channel has no host device", "txChannel");
            }

            // A subscription names the transmitter by its device's ProvisionalName and the
            // channel's Name, not by index.
            return new DanteFacade.Routing.DanteSubscription(device.Names.ProvisionalName, txChannel.Name);
        }
    }
}
