/*
 * Serves as an abstract base for updaters and passes a version cache to the base Updater. It
 * offers two helpers to subclasses. One builds a DoUpdate assigner control that reports through
 * the base ProgressHandler and optionally watches input validity. The other wraps a name and
 * location defaults into a NetworkFunctionId.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace PRIRORA.ViewModel.Versioning
{
    public abstract class ConsoleUpdater : Updater
    {
        #region Constructors (1) 

        protected ConsoleUpdater(VersionDataCache versionDataCache)
            : base(versionDataCache)
        {
        }

        #endregion Constructors 

        #region Methods (2) 

        // Protected Methods (2) 

        protected DoUpdateAssignerControl BuildDoUpdateControl(string name, int index = 0, EventHandler handler = null)
        {
            // Every control built here reports progress through the same updater's
            // ProgressHandler.
            var control = new DoUpdateAssignerControl(name, index, ProgressHandler);
            // With a null handler no validity subscription is made.
            if (handler != null)
            {
                control.InputValidityChanged += handler;
            }
            return control;
        }

        /// <summary>
        /// With only a name, the result is Singular, regular 0, index 0 at ProcessorCard.
        /// </summary>
        protected static NetworkFunctionId BuildNetworkFunctionId(string name,
                                                                  AssignerRegularity regularity = AssignerRegularity.Singular,
                                                                  int regular = 0,
                                                                  int index = 0,
                                                                  AssignerFunctionLocation location = AssignerFunctionLocation.ProcessorCard)
        {
            return new NetworkFunctionId(new FunctionId(name, regularity, regular, index), location);
        }

        #endregion Methods 
    }
}
