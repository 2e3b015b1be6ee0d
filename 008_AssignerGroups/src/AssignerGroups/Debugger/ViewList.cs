/*
 * Declares an internal contract with one event, one boolean-returning method and one void method.
 */
using System;

namespace AssignerGroups.Debugger
{
    internal interface ViewTree
    {
        event EventHandler managerInitialized;
        bool SearchDevice();
        void RemoveVector();
    }
}
