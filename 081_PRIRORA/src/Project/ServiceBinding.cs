/*
 * Builds the two WCF bindings for the project service, TCP and named pipe, with the same message
 * size limits, reader quotas and timeouts. Buffer and message sizes are raised to Int32.MaxValue
 * and XML nesting is limited to depth 32. TCP also gets an ordered reliable session unless running
 * on Mono.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkUtils.Platform;
using System.Xml;

namespace Project
{
    public static class ServiceBinding
    {
        #region Private

        /// <summary>
        /// One minute, applied to open, close and send.
        /// </summary>
        private static readonly TimeSpan timeout = new TimeSpan(0, 1, 00);

        /// <summary>
        /// 24 days, 20 hours, 31 minutes and 23 seconds, used as the receive timeout, which is how
        /// long a session may go without receiving a message before WCF closes it.
        /// </summary>
        private static readonly TimeSpan serverSessionTimeout = new TimeSpan(24, 20, 31, 23);

        #endregion

        #region Public

        /// <summary>
        /// A new array is built on every call, TCP first and then named pipe.
        /// </summary>
        public static Binding[] GetBinding()
        {
            return new Binding[]
                       {
                           SetDefaultTcp(),
                           SetDefaultNetworkPipe()
                       };
        }

        private static NetNamedPipeBinding SetDefaultNetworkPipe()
        {
            // The cast throws InvalidCastException if the helper returns any other binding type.
            var binding = (NetNamedPipeBinding)DefaultBindings.MakeDefaultNetPipeBinding();

            binding.Name = "ProjPipe";

            // Raising the buffer and message limits to Int32.MaxValue removes any practical size
            // cap on showfile messages; the pipe and TCP bindings must keep matching values.
            binding.MaxBufferPoolSize = Int32.MaxValue;

            binding.MaxBufferSize = Int32.MaxValue;

            binding.MaxReceivedMessageSize = Int32.MaxValue;

            binding.ReaderQuotas = new XmlDictionaryReaderQuotas
                                       {
                                           MaxArrayLength = Int32.MaxValue,
                                           MaxDepth = 32,
                                           MaxStringContentLength = Int32.MaxValue,
                                           MaxBytesPerRead = Int32.MaxValue,
                                           MaxNameTableCharCount = Int32.MaxValue
                                       };

            SetTimeouts(binding);
            return binding;
        }


        private static NetTcpBinding SetDefaultTcp()
        {
            var binding = (NetTcpBinding)DefaultBindings.MakeDefaultTcpBinding();

            binding.Name = "ProjTcp";

            binding.MaxBufferPoolSize = Int32.MaxValue;

            binding.MaxBufferSize = Int32.MaxValue;

            binding.MaxReceivedMessageSize = Int32.MaxValue;
            // Ordered reliable session; a session idle for 10 minutes is dropped. Mono's WCF has no reliable sessions:
            // there the binding keeps its plain TCP session.
            if (Type.GetType("Mono.Runtime") == null)
            {
                SetReliableSession(binding);
            }

            binding.ReaderQuotas = new XmlDictionaryReaderQuotas
                                       {
                                           MaxArrayLength = Int32.MaxValue,
                                           MaxDepth = 32,
                                           MaxStringContentLength = Int32.MaxValue,
                                           MaxBytesPerRead = Int32.MaxValue,
                                           MaxNameTableCharCount = Int32.MaxValue
                                       };

            SetTimeouts(binding);
            return binding;
        }


        private static void SetReliableSession(NetTcpBinding binding)
        {
            binding.ReliableSession = new OptionalReliableSession
                                          {
                                              Enabled = true,
                                              Ordered = true,
                                              InactivityTimeout = TimeSpan.FromMinutes(10)
                                          };
        }

        /// <summary>
        /// Shared by both bindings so the timeouts stay the same on each transport.
        /// </summary>
        private static void SetTimeouts(Binding binding)
        {
            binding.CloseTimeout = timeout;
            binding.OpenTimeout = timeout;
            binding.SendTimeout = timeout;
            binding.ReceiveTimeout = serverSessionTimeout;
        }

        #endregion
    }
}
