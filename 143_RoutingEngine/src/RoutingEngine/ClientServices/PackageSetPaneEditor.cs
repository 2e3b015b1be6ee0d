using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    ///   <para>
    ///     Converts a <see cref="Subject" /> to a <see cref="Domain" /> matching the subject, or null
    ///     if no such match can be found. The conversion is carried out by means of a set of registered
    ///     subject conversion methods.
    ///   </para>
    ///   <para>
    ///     Conversion methods are registered by exporting parts that expose any number of
    ///     <see cref="IRegistersSubjectToDomainConverters" /> which are consumed by the importing
    ///     <see cref="RoutingSubjectToDomainConverter" /> constructor.
    ///   </para>
    /// </summary>
    /// <example>
    ///   <para>
    ///     A method, <c> Converter</c>, that converts subjects of type X, Y or Z is intended to
    ///     be registered with a subject type checker delegate D. To achieve registration, one could
    ///     export a type
    ///   </para>
    ///   <code>
    /// public class MyOwnRegistrar : IRegistersSubjectToDomainConverters
    /// {
    ///     public void RegisterSourceConverters(ConverterRegistry{AssignerRegularity} domainsConvert)
    ///     {
    ///          domainsConvert.RegisterConverter(concreteRegularity, D, Converter);
    ///      }
    /// 
    ///     public void RegisterDestConverters(ConverterRegistry{AssignerRegularity} domainsConvert)
    ///      {
    ///      }
    /// }
    /// </code>
    /// </example>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class RoutingSubjectToDomainConverter : ServerBootstrapComponent
    {
        /// <summary>
        ///   The single instance, or the last instance if the class was constructed more than once
        /// </summary>
        private static RoutingSubjectToDomainConverter instance;

        /// <summary>
        ///   A set of registered converters for source subjects.
        /// </summary>
        private readonly ConverterRegistry<AssignerRegularity> sourceConverters =
            new ConverterRegistry<AssignerRegularity>();

        /// <summary>
        ///   A set of registered converters for destination subjects.
        /// </summary>
        private readonly ConverterRegistry<AssignerRegularity> destConverters =
            new ConverterRegistry<AssignerRegularity>();

        /// <summary>
        ///   A static trace source instance used for trace output on the class.
        /// </summary>
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("RoutingSubjectToDomainConverter");

        /// <summary>
        ///   Constructs the <see cref="RoutingSubjectToDomainConverter" /> singleton.
        /// </summary>
        /// <remarks>
        ///   Each imported <see cref="IRegistersSubjectToDomainConverters" /> receives one call to
        ///   <c>RegisterSourceConverters</c> and one call to <c>RegisterDestConverters</c>.
        /// </remarks>
        [ImportingConstructor]
        private RoutingSubjectToDomainConverter([ImportMany]
            IEnumerable<IRegistersSubjectToDomainConverters>
                registrars)
        {
            // Only the first construction is asserted; if it is constructed again, the later
            // instance still replaces the static one.
            PriroraAssert.Assert(Instance == null, "Instance == null");

            Instance = this;

            // Every registrar registers into both registries, source first and then destination.
            foreach (var subjectToDomainConverter in registrars)
            {
                subjectToDomainConverter.RegisterSourceConverters(this.sourceConverters);
                subjectToDomainConverter.RegisterDestConverters(this.destConverters);
            }
        }

        /// <summary>
        ///   Gets the single <see cref="RoutingSubjectToDomainConverter" /> instance.
        /// </summary>
        /// <remarks>
        ///   If <see cref="RoutingSubjectToDomainConverter" /> has not yet been initialized then
        ///   <see cref="Instance" /> returns null.
        /// </remarks>
        public static RoutingSubjectToDomainConverter Instance
        {
            get => instance;
            private set => instance = value;
        }

        public DomainsManager DomainsManager => CoreComponentsImporter.DomainsManager;

        /// <summary>
        ///   Converts a <see cref="Subject" /> to a <see cref="Domain" />.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     If the subject's run-time type is not <see cref="AddressedSubject" />
        ///     or <see cref="RoutingSubject" /> then the match fails, and null is returned.
        ///   </para>
        ///   <para>
        ///     For <see cref="RoutingSubject" /> instances, the converter registered for the
        ///     subject's regularity and IO style is applied.
        ///   </para>
        /// </remarks>
        /// <param name="subject">The subject needing conversion.</param>
        /// <returns>
        ///   A corresponding <see cref="Domain" />, or null if no
        ///   corresponding <see cref="Domain" /> can be determined.
        /// </returns>
        public Domain ConvertSubjectToDomain(Subject subject)
        {
            PriroraAssert.Assert(subject != null, "subject != null");

            // RoutingSubject is tested first, so a subject matching both types is converted by
            // regularity rather than by address.
            if (subject is RoutingSubject rs)
                return this.ConvertRoutingSubject(rs);

            if (subject is AddressedSubject vs)
                return this.ConvertAddressedSubject(vs);

            return null;
        }

        /// <summary>
        ///   Applies the registered <see cref="ConvertRoutingSubjectToDomain" /> method to the provided
        ///   <see cref="RoutingSubject" />.
        /// </summary>
        /// <param name="routingSubject">A <see cref="Subject" /> needing to be converted.</param>
        /// <returns> <see cref="Domain" />, or null if no corresponding <see cref="Domain" /> can be determined.</returns>
        private Domain ConvertRoutingSubject(RoutingSubject routingSubject)
        {
            PriroraAssert.Assert(routingSubject != null, "routingSubject != null");

            // The subject's IO style chooses the registry: Input uses the source converters and
            // Output the destination converters.
            var converter = GetConverter(routingSubject.Regularity, routingSubject.IOStyle);
            if (converter == null)
                return null;

            // A registered converter may still return null; that result is traced and returned as
            // it is.
            var domain = converter(routingSubject);
            trace.TraceEvent(
                TraceEventType.Verbose, 0, "Found domain \"{0}\" associated with \"{1}\"", domain, routingSubject);
            return domain;
        }

        private ConvertRoutingSubjectToDomain GetConverter
            (AssignerRegularity regularity, RoutingAssignerArgs.IoStyle ioStyle)
        {
            switch (ioStyle)
            {
                case RoutingAssignerArgs.IoStyle.None:
                    return null;

                case RoutingAssignerArgs.IoStyle.Input:
                    return this.sourceConverters.GetConverter(regularity);

                case RoutingAssignerArgs.IoStyle.Output:
                    return this.destConverters.GetConverter(regularity);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private Domain ConvertAddressedSubject(AddressedSubject addressedSubject)
        {
            PriroraAssert.Assert(addressedSubject != null, "addressedSubject != null");

            // Depends on CoreComponentsImporter having supplied a domains manager.
            var domain = this.DomainsManager.GetDomain(addressedSubject.Address);

            return domain;
        }
    }
}
