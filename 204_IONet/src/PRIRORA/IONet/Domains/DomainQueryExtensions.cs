using System.Linq;
using PRIRORA.IONet.Tagging;

namespace PRIRORA.IONet.Domains
{
    public static class DomainQueryExtensions
    {
        /// <summary>
        /// Whether the domain carries <paramref name="signalType"/>; a domain that carries no
        /// signals (a host, sub host or slot) does when a domain below it does.
        /// </summary>
        public static bool RecursivelyCheckForSignalType(this Domain domain, Signals signalType)
        {
            if (domain is ICarriesSignals carriesSignals)
                return carriesSignals.CarriedSignals.HasBitFlag(signalType);

            return domain.SubDomains.Any(subDomain => subDomain.RecursivelyCheckForSignalType(signalType));
        }

        /// <summary>
        /// The value of the entity's tag <paramref name="name"/> (a plain tag written
        /// "name=value", e.g. "Format=Stereo"), or null when it carries none.
        /// </summary>
        public static string GetTagValue(this NetEntity entity, string name)
        {
            var prefix = name + "=";
            var tag = (entity.Tags ?? new ITag[0]).OfType<Tag>().FirstOrDefault(t => t.Name != null && t.Name.StartsWith(prefix));
            return tag?.Name.Substring(prefix.Length);
        }
    }
}
