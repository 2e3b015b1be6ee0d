using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Helps to convert a <see cref="Subject"/> to the <see cref="Domain"/> it is associated with.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    sealed class RoutingSubjectToDomainConverter : ServerBootstrapComponent
    {
        #region Fields

        /// <summary>
        /// Set once by the MEF-created shared part and read through Instance by code that is not
        /// composed.
        /// </summary>
        private static RoutingSubjectToDomainConverter _instance;

        private readonly ConverterRegistry<AssignerRegularity> _sourceConverters =
            new ConverterRegistry<AssignerRegularity>();

        private readonly ConverterRegistry<AssignerRegularity> _destConverters = new ConverterRegistry<AssignerRegularity>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="RoutingSubjectToDomainConverter"/> instance using the given converter registrations.
        /// </summary>
        /// <param name="converters">The collection of subject/domain converter registration methods</param>
        [ImportingConstructor]
        RoutingSubjectToDomainConverter([ImportMany] IEnumerable<IRegistersSubjectToDomainConverters> converters)
        {
            // The creation policy is Shared, so a second construction means a second container,
            // which would replace the static instance.
            PriroraAssert.Assert(Instance == null, "Instance == null");
            Instance = this;
            // Each registrar adds converters to both registries, so a subject can be resolved by
            // IO style and regularity regardless of which registrar supplied the converter.
            foreach (var converter in converters)
            {
                converter.RegisterSourceConverters(_sourceConverters);
                converter.RegisterDestConverters(_destConverters);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static, so it can trace before and apart from any single instance.
        /// </summary>
        static readonly SeverityTraceSource _trace = new SeverityTraceSource("RoutingSubjectToDomainConverter");

        #endregion

        #region Properties

        /// <summary>
        /// A singleton instance for <see cref="RoutingSubjectToDomainConverter"/>.
        /// </summary>
        public static RoutingSubjectToDomainConverter Instance
        {
            get
            {
                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// A <see cref="DomainsManager"/> that is used for <see cref="Domain"/> resolution.
        /// </summary>
        public DomainsManager DomainsManager
        {
            // Read on each access, so the manager is whatever the importer holds when it is
            // called.
            get { return CoreComponentsImporter.DomainsManager; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts a <see cref="Subject"/> to the <see cref="Domain"/> it is associated with.<br />
        /// If no such domain is associated with the subject, or the subject is of an unsupported type, it will return "null".
        /// </summary>
        /// <param name="subject">Subject.</param>
        /// <returns>The domain associated with the given <see cref="Subject"/>.</returns>
        public Domain ConvertSubjectToDomain(Subject subject)
        {
            // Subject types other than routing and addressed return null rather than throwing.
            PriroraAssert.Assert(subject != null, "subject != null");

            if (subject is RoutingSubject routingSubject)
            {
                return ConvertRoutingSubject(routingSubject);
            }
            else if (subject is AddressedSubject addressedSubject)
            {
                return ConvertAddressedSubject(addressedSubject);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Converts a <see cref="RoutingSubject"/> to a <see cref="Domain"/>.
        /// </summary>
        private Domain ConvertRoutingSubject(RoutingSubject routingSubject)
        {
            PriroraAssert.Assert(routingSubject != null, "routingSubject != null");
            var convert = GetConverter(routingSubject.Regularity, routingSubject.IOStyle);
            // No converter can mean IO style Off or a regularity that no registrar covered; both
            // give a null domain.
            if (convert == null)
            {
                return null;
            }
            // The converter may itself return null; that value is traced and passed on as is.
            var domain = convert(routingSubject);
            _trace.TraceEvent(TraceEventType.Verbose,
                                       0,
                                       "Found domain \"{0}\" associated with \"{1}\"",
                                       domain,
                                       routingSubject);
            return domain;
        }

        /// <summary>
        /// Returns the converter registered for the given regularity, chosen by the <see cref="PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle"/>.
        /// </summary>
        private ConvertRoutingSubjectToDomain GetConverter(AssignerRegularity regularity, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
        {
            switch (ioStyle)
            {
                // Off never maps to a domain, whatever the regularity.
                case PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Off:
                    return null;
                case PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source:
                    return _sourceConverters.GetConverter(regularity);
                case PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Destination:
                    return _destConverters.GetConverter(regularity);
                default:
                    // An IO style outside the three known values throws instead of returning null,
                    // unlike a missing registration.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Converts an <see cref="AddressedSubject"/> to the <see cref="Domain"/> its address lies in.
        /// </summary>
        private Domain ConvertAddressedSubject(AddressedSubject addressedSubject)
        {
            PriroraAssert.Assert(addressedSubject != null, "addressedSubject != null");
            // Addressed subjects skip the registries and are looked up by address alone, so IO
            // style plays no part here.
            return DomainsManager.GetDomain(addressedSubject.Address);
        }
        #endregion
    }
}
