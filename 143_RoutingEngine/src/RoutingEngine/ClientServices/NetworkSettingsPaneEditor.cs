/*
 * A per-session routing query service that resolves a subject to its domain address and creates a
 * TreeNodeTablePaneEditor for each aspect it registers. Group names reach those editors through
 * MEF: BitmapHelperPaneEditor is a shared export that takes an optional ISpecifiesGroupNames, and
 * PackageDictionaryPaneEditor, exported as IDescribesService, receives that holder and stores it
 * in the static groupNamesHolder. That descriptor must be composed before RegisterAspect runs,
 * because RegisterAspect reads the holder without checking it for null.
 */
using System;
using System.ComponentModel.Composition;
using System.ServiceModel;

using PRIRORA.IONet;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.RemotingFramework.Channels;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    // PerSession: To avoid collisions, each client gets its own instance of this type.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class NetworkSettingsPaneEditor : 
        ActionSetPaneEditor<TreeNodeTablePaneEditor>,
        IRoutingQueryService
    {
        //  Class Object(s)...
        static private BitmapHelperPaneEditor groupNamesHolder = null;

        /************************************************************************************************
         *      Methods:                                                                                        *
         ***********************************************************************************************/
        public NetworkSettingsPaneEditor() : base("RoutingQueryService", traceSource)
        {
        }

        /// <summary>
        /// Being static, it is initialised before any instance constructor passes it to the base
        /// class, and every session shares it.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RoutingQueryService");

        #region IRoutingQueryService Members

        Address IRoutingQueryService.GetSubjectDomainAddress(Subject subject)
        {
            // A subject whose domain cannot be resolved, so that the conversion yields null, is
            // reported as Address.FullyMasked instead of failing.
            return ConvertSubjectToDomain(subject)?.Address ?? Address.FullyMasked;
        }

        #endregion

        protected override TreeNodeTablePaneEditor RegisterAspect(SubjectStyle subjectStyle, int id)
        {
            // Each aspect gets this service as its session context, the domain mapper from
            // ComponentEditorPaneEditor.ListDomain for the subject style, and the group names held
            // by the shared holder.
            return new TreeNodeTablePaneEditor(this, id,
                                         ComponentEditorPaneEditor.ListDomain(subjectStyle, this), groupNamesHolder.GroupNamesSpecifier);
        }

        /********************************************** BitmapHelperPaneEditor class  ********************************/
        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export]
        private class BitmapHelperPaneEditor
        {
            /**********************************************************************************
             *      State:                                                          *
             *      **********/
            private readonly ISpecifiesGroupNames groupNamesSpecifier;
            /******************************************* End State ************************************/
            [ImportingConstructor]
            private BitmapHelperPaneEditor([Import(AllowDefault = true)]ISpecifiesGroupNames groupNamesSpecifier)
            {
                // With AllowDefault set, this is null when no ISpecifiesGroupNames is exported, so
                // later consumers may receive no group names.
                this.groupNamesSpecifier = groupNamesSpecifier;
            }
            /***************************************** Property-Only Methods ************************************/
            public ISpecifiesGroupNames GroupNamesSpecifier
            {
                get { return groupNamesSpecifier; }
            }
        }

        /********************************************** PackageDictionaryPaneEditor class  ********************************/
        [Export(typeof(IDescribesService))]
        private class PackageDictionaryPaneEditor : ServiceDescriptor<NetworkSettingsPaneEditor, IRoutingQueryService>
        {
            [ImportingConstructor]
            private PackageDictionaryPaneEditor(BitmapHelperPaneEditor holder)
            {
                // Writes the static field that every session reads; composing another descriptor
                // replaces the holder for all later RegisterAspect calls.
                groupNamesHolder = holder;
            }
        }
    }
}
