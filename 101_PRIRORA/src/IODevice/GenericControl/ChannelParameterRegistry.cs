/*
 * Tracks the net parameters of each added channel and keeps a range controller connected to
 * exactly those. One lock guards both the dictionary and the controller calls, so adds and removes
 * running at the same time stay consistent.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
    sealed class ChannelParameterRegistry
    {
        readonly ParameterRangeController rangeController;
        readonly object syncRoot = new object();
        readonly Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>> channelParameters = new Dictionary<DeviceIO, ReadOnlyDistinctCollection<Parameter>>();

        public ChannelParameterRegistry(FunctionIdFactory functionIdFactory) => rangeController = new ParameterRangeController(functionIdFactory);

        public void AddChannel(DeviceIO channel) {
            // Extraction runs before the lock is taken, which keeps the locked section short. A
            // duplicate channel still pays for extraction before it is rejected.
            var parameters = channel.ExtractNetParameters();
            lock (syncRoot) {
                if (channelParameters.ContainsKey(channel))
                    throw new ArgumentException("Channel has previously been added already.", nameof(channel));
                channelParameters[channel] = parameters;
                rangeController.ConnectParameters(channel.ParameterisedNetDomain, parameters);
            }
        }

        public bool RemoveChannel(DeviceIO channel) {
            lock (syncRoot)
                if (!channelParameters.TryGetValue(channel, out var parameters))
                    return false;
                else {
                    // The stored collection is released, not a fresh extraction, so exactly the
                    // parameters that were connected get disconnected.
                    rangeController.DisconnectParameters(parameters);
                    channelParameters.Remove(channel);
                }
            return true;
        }
    }
}
