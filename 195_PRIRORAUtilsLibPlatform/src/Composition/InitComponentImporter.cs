using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace PRIRORA.UtilsLib.Platform.Composition
{
    /// <summary>
    /// This InitComponentImporter is subscribed using MEF to an export with a callback of OnImportsSatisfied().
    /// </summary>
    /// <typeparam name="TExport">The export of the dll.</typeparam>
    public class InitComponentImporter<TExport> : IDisposable, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// MEF sets this private field through reflection; it is empty, not null, when no exports
        /// are found.
        /// </summary>
        [ImportMany]
        private IEnumerable<TExport> m_InitComponentImportedExports;

        /// <summary>
        /// Gets the components exported from a given module. These components are the MEF imports for a type exported from a module.
        /// </summary>
        public IEnumerable<TExport> Components
        {
            get { return m_InitComponentImportedExports; }
        }

        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// OnImportsSatisfied method is called when the MEF composition system has composed all the imports for the given part.
        /// The subclass implements this method to do any work that requires the imports to be resolved first.
        /// </summary>
        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // MEF calls this only after all imports are set, so Components is populated when
            // HandleImportsSatisfied runs.
            HandleImportsSatisfied();
        }

        /// <summary>
        /// This HandleImportsSatisfied implementation is called after the m_InitComponentImportedExports have been set. So all subclasses will
        /// be able to process the exported <TInit> generic parameter.
        /// </summary>
        protected virtual void HandleImportsSatisfied() { }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Assumes the derived class doesn't have any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose semantics. Cleans up the imported component.
        /// </summary>
        /// <param name="canDisposeManagedResources">whether this can dispose of managed resources</param>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Only the reference is dropped; the imported components themselves are not
                // disposed here.
                m_InitComponentImportedExports = null;
            }
        }

        #endregion
    }
}
