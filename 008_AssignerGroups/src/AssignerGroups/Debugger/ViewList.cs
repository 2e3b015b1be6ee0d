using System;

namespace AssignerGroups.Debugger
{
    /// <summary>
    /// Exposes an event plus a query and an action.
    /// </summary>
    internal interface ViewList
    {
        event EventHandler firstManager;
        bool DetachMethod();
        void UncheckDeployment();
    }
}
