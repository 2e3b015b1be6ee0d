using System;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using System.ServiceModel;

namespace RoutingEngine.ClientServices
{
#region RoutingQueryService class

	/// <summary>
	/// Implementation of the routing query service
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
	internal sealed class RoutingQueryService
	:
		QueryServiceBase<RoutingQuerySession>,
		IRoutingQueryService,
		IKeepAlive,
		ISubscribesServiceCallbacks
	{
		#region Static data members

		/// <summary>
		/// This field is static and is set by the MEF-created descriptor, so every session shares
		/// the provider. It stays null until composition has run.
		/// </summary>
		private static GroupNamesSpecifierProvider _groupNamesProvider;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public RoutingQueryService()
		:
			base(nameof(RoutingQueryService), _logger)
		{}

		#region Service descriptor class

		[Export(typeof(IDescribesService))] // need not specify key - key for descriptors is of this class type
			private class RoutingQueryServiceDescriptor
		:
			ServiceDescriptor<RoutingQueryService, IRoutingQueryService>
		{
			/// <summary>
			/// MEF supplies the shared provider here, and this is the only place where the static
			/// field is assigned.
			/// </summary>
			[ImportingConstructor]
			private RoutingQueryServiceDescriptor(GroupNamesSpecifierProvider provider)
			{
				_groupNamesProvider = provider;
			}
		}

		#endregion

		#region GroupNamesSpecifierProvider class

        /// <summary>
        /// The Shared creation policy means one provider instance, holding one specifier, for the
        /// whole container.
        /// </summary>
        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export]
		private class GroupNamesSpecifierProvider
		{
			private readonly ISpecifiesGroupNames _specifier;

			/// <summary>
			/// AllowDefault lets composition succeed without an ISpecifiesGroupNames export, in
			/// which case the specifier is null.
			/// </summary>
			[ImportingConstructor]
			private GroupNamesSpecifierProvider([Import(AllowDefault = true)] ISpecifiesGroupNames specifier)
			{
				_specifier = specifier;
			}

			public ISpecifiesGroupNames GroupNamesSpecifier
			{
				get { return _specifier; }
			}
		}
		#endregion

        #endregion

        #region IRoutingQueryService interface members

        Address IRoutingQueryService.GetSubjectDomainAddress(Subject subject)
        {
            try
            {
                // The debug name is always cleared in the finally block, even when an error is
                // logged.
                ThreadManager.AddAndSetDebugName("RoutingQueryService.GetSubjectDomainAddress");
                // get the domain that corresponds to the specified subject
                var domain = ConvertSubjectToDomain(subject);
                
                // A null domain and an exception both give FullyMasked, so callers must treat that
                // value as "not resolved".
                return domain?.Address ?? Address.FullyMasked;
            }
            catch (Exception ex)
            {
                _logger.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    $"GetSubjectDomainAddress: Encountered exception: {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return Address.FullyMasked;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Creates and returns the service call back object for the specified subject style,
        /// passing on the imported group names specifier.
        /// </summary>
        /// <returns>the object that implements the service call backs</returns>
        protected override RoutingQuerySession CreateSession(SubjectStyle style, int id)
        {
            // The specifier may be null when no implementation was exported, and it is passed on
            // as null in that case.
            return new RoutingQuerySession(this, id,
                SubjectStyleExtensions.CreateSubjectsToDomainsMapper(style, this),
                _groupNamesProvider.GroupNamesSpecifier);
        }

		#endregion

		#region Private fields

		/// <summary>
		/// Trace source for this class
		/// </summary>
		private static readonly SeverityTraceSource _logger = new SeverityTraceSource(typeof(RoutingQueryService).Name);

		#endregion
	}

#endregion
}
