using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    /// <summary>
    /// Finds the domain a routing subject of one regularity stands for, or null.
    /// </summary>
    public delegate Domain ConvertRoutingSubjectToDomain(RoutingSubject subject);

    /// <summary>
    /// A MEF part that registers, per regularity, how routing subjects are turned into domains:
    /// RoutingSubjectToDomainConverter imports every one and asks each to fill its source and
    /// destination registries.
    /// </summary>
    public interface IRegistersSubjectToDomainConverters
    {
        void RegisterSourceConverters(ConverterRegistry<AssignerRegularity> sourceConverters);

        void RegisterDestConverters(ConverterRegistry<AssignerRegularity> destConverters);
    }
}
