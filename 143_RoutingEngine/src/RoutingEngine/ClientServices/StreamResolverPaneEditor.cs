/*
 * Per-session WCF service for route queries, built on ActionSetPaneEditor with one
 * MenuSettingsPaneEditor aspect type. RegisterAspect creates an aspect from this service, the
 * session id and the value that ComponentEditorPaneEditor.ListDomain gives for the subject style.
 * A nested descriptor, exported through MEF, pairs this class with the IRoutesQueryService
 * contract.
 */
using System.ComponentModel.Composition;
using System.ServiceModel;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RemotingFramework;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.Severity;


namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Implementation of the service contract(s) for querying 
    /// address results information in the router.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class StreamResolverPaneEditor : ActionSetPaneEditor<MenuSettingsPaneEditor>, IRoutesQueryService
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RoutesQueryService");
        public StreamResolverPaneEditor()
            : base("RoutesQueryService", traceSource)
        { }



        /// <summary>
        /// Each call builds a new aspect; nothing is cached here.
        /// </summary>
        protected override MenuSettingsPaneEditor RegisterAspect(SubjectStyle subjectStyle, int sessionId)
        {
            return new MenuSettingsPaneEditor(this, sessionId, ComponentEditorPaneEditor.ListDomain(subjectStyle, this));
        }


        /// <summary>
        /// Exported as IDescribesService so MEF composition can discover this service and its
        /// contract.
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<StreamResolverPaneEditor, IRoutesQueryService>
        {
            public Descriptor()
            { }
        }
    }
}
