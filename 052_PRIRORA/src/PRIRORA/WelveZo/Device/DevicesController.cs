using System;
using System.Diagnostics;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
    /// <summary>
    /// Contains an interface to a ConMon channel on a Dante device to get and control status exposed by that device.
    /// </summary>
    public sealed class DevicesController
    {
        /// <summary>
        /// The ConMon client.
        /// </summary>
        private readonly DanteDotNet.ConMon.Client client;

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesController"/> class.
        /// </summary>
        /// <param name="conMonClient">The ConMon client.</param>
        public DevicesController(DanteDotNet.ConMon.Client conMonClient)
        {
            // The client is the only transport; every request in this class goes through it.
            PriroraAssert.Assert(conMonClient != null, "conMonClient != null");

            client = conMonClient;
        }

        /// <summary>
        /// The random number generator.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DevicesController");

        /// <summary>
        /// Generates a randomised request delay within specified constraints.
        /// </summary>
        /// <param name="minDelayMilliseconds">The minimum delay in milliseconds inclusive. May not be below 1.</param>
        /// <param name="maxDelayMilliseconds">The maximum delay in milliseconds exclusive. Must be above <paramref name="minDelayMilliseconds"/>.</param>
        /// <returns>
        /// A randomised request delay within the specified constraints.
        /// </returns>
        public static double GenerateRandomisedRequestDelayMilliseconds(int minDelayMilliseconds, int maxDelayMilliseconds)
        {
            PriroraAssert.Assert(minDelayMilliseconds >= 1, "minDelayMilliseconds >= 1");
            PriroraAssert.Assert(minDelayMilliseconds < maxDelayMilliseconds, "minDelayMilliseconds < maxDelayMilliseconds");

            // Random.Next treats the upper bound as exclusive, so with 5 and 10 the result is one
            // of 5 to 9, and it is returned as a whole number.
            var returnValue = random.Next(minDelayMilliseconds, maxDelayMilliseconds);

            PriroraAssert.Assert(returnValue >= 1, "returnValue >= 1");

            return returnValue;
        }

        /// <summary>
        /// Creates an empty set of parameters.
        /// </summary>
        /// <param name="commsContract">The Device Contract against which the device will be interrogated. May not be null.</param>
        /// <returns>An empty set of parameters attached to the specified Device Contract.</returns>
        private static Arguments CreateEmptyArguments(CommsContract commsContract)
        {
            PriroraAssert.Assert(commsContract != null);

            // NoResult and NoParameterId name no specific parameter, which is what lets the
            // composer build a request for everything.
            return new Arguments(Result.NoResult, ParameterId.NoParameterId) { CommsContract = commsContract };
        }

        /// <summary>
        /// Requests all status for the device.
        /// </summary>
        /// <param name="deviceName">The name of the device to query.</param>
        /// <param name="commsContract">The Device Contract to use. May not be null.</param>
        public void RequestBulkStatus(string deviceName, CommsContract commsContract)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(commsContract != null, "commsContract != null");

            var parameters = CreateEmptyArguments(commsContract);

            var messages = ComposeMessages<RequestParameterOperation>(parameters, nameof(RequestBulkStatus), deviceName).ToArray();

            // One message is expected for a bulk request; if the composer returns zero or several,
            // nothing is sent.
            if (messages.Length != 1)
            {
                throw new InvalidOperationException("Bulk status must be defined in one message.");
            }

            // Sending is asynchronous; failures only show up through the callback attached in
            // CreateRequest.
            client.RequestSendControlMessage(CreateRequest(messages[0]), false);
        }

        /// <summary>
        /// Sets the values of the parameters.
        /// </summary>
        /// <param name="deviceName">The name of the device to control.</param>
        /// <param name="arguments">The parameters. One or more of these must be non-empty.</param>
        public void SetParameterStates(string deviceName, Arguments arguments)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(arguments != null, "arguments != null");

            // Messages are sent in the order the composer yields them, each as its own request,
            // and nothing rolls back the earlier ones if a later one fails.
            foreach (var message in ComposeMessages<SetParameterOperation>(arguments, nameof(SetParameterStates), deviceName))
            {
                client.RequestSendControlMessage(CreateRequest(message), false);
            }
        }

        /// <summary>
        /// Composes the ConMon messages carrying the operation on the specified parameters.
        /// </summary>
        /// <typeparam name="TOperation">The operation to perform.</typeparam>
        /// <param name="arguments">The parameters. May not be null.</param>
        /// <param name="context">The name of the calling operation.</param>
        /// <param name="deviceName">The name of the device to address.</param>
        /// <returns>The composed messages.</returns>
        private System.Collections.Generic.IEnumerable<TxMessage> ComposeMessages<TOperation>(Arguments arguments, string context, string deviceName) where TOperation : Operation
        {            
            PriroraAssert.Assert(arguments != null);
            // The true argument and the device name are passed straight to the shared composer;
            // context is the caller's method name.
            var sendQueueMessages = MessageComposer.Instance.ComposeMessages<TOperation>(arguments, context, true, deviceName);
            PriroraAssert.Assert(sendQueueMessages != null);
            return sendQueueMessages;
        }

        /// <summary>
        /// Creates a TxMessageRequest equivalent to the specified ConMon message.
        /// </summary>
        /// <param name="message">The ConMon message.</param>
        /// <returns>The TxMessageRequest.</returns>
        private TxMessageRequest CreateRequest(TxMessage message)
        {
            var request = new TxMessageRequest(message)
            {
                Callback = completedRequest =>
                {
                    // Only failures are logged; success is silent and the failure is not raised to
                    // the caller.
                    if (completedRequest.WasSuccessful == false)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, $"TxMessageRequest {completedRequest} failed with {completedRequest.ResultString}");
                    }
                },
            };

            return request;
        }
    }
}
