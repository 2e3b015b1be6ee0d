using System;
using System.Runtime.Serialization;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Which domain the domain at <see cref="Subject"/> stands for (<see cref="Domain.Aliasing"/>);
    /// <see cref="Domain.NoAlias"/> when it stands for none.
    /// </summary>
    [DataContract]
    public sealed class AliasingConfiguration
    {
        public AliasingConfiguration(Address subject, Address aliasing)
        {
            Subject = subject;
            Aliasing = aliasing;
        }

        [DataMember]
        public Address Subject { get; private set; }

        [DataMember]
        public Address Aliasing { get; private set; }
    }

    public class AliasingConfigurationEventArgs : EventArgs
    {
        public AliasingConfigurationEventArgs(AliasingConfiguration aliasingConfiguration)
        {
            AliasingConfiguration = aliasingConfiguration;
        }

        public AliasingConfiguration AliasingConfiguration { get; }
    }

    public static class AliasingConfigurationExtensions
    {
        /// <summary>
        /// The domain takes the aliasing of <paramref name="configuration"/>.
        /// </summary>
        public static void UpdateAliasingConfiguration(this Domain domain, AliasingConfiguration configuration)
        {
            domain.Aliasing = configuration.Aliasing;
        }
    }
}
