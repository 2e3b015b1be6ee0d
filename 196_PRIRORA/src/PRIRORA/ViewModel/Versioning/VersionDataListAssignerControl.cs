/*
 * Implements an assigner control tied to one versioned component. When Display receives version
 * list arguments, it forwards them to the shared version cache, which decides whether anything
 * changed. Other argument types are ignored, and Prepare does nothing.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.Versioning
{
    public class VersionDataListAssignerControl : AssignerLib.AssignerControl
    {
        #region Fields (2) 

        private readonly ConsoleVersionDataCache m_versionDataCache;
        private readonly VersionedComponent m_versionedComponent;

        #endregion Fields 

        #region Constructors (1) 

        public VersionDataListAssignerControl(VersionedComponent versionedComponent, string controlName, ConsoleVersionDataCache versionDataCache, int index = 0)
            : base(controlName, AssignerRegularity.Singular, 0, index)
        {
            m_versionedComponent = versionedComponent;
            m_versionDataCache = versionDataCache;
        }

        #endregion Constructors 

        #region Methods (2) 
        // Public Methods (2) 

        public override void Display(ValueEventArgs e)
        {
            // The as-cast yields null for any other argument type, and such arguments are silently
            // dropped.
            var versionedEventArgs = e as VersionListValueEventArgs;
            if (versionedEventArgs != null)
            {
                // The cache throws ArgumentException here if this component is not registered in
                // its dictionary.
                m_versionDataCache.ProcessReceivedVersions(
                    m_versionedComponent,
                    versionedEventArgs.Versions);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        #endregion Methods 
    }
}
