/*
 * Event arguments that carry an Arguments instance, given at construction and exposed read-only
 * through SplitFunction.
 */
using System;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Device
{
    sealed class EditorServicePaneEditor : EventArgs
    {
        readonly Arguments arguments;

        public EditorServicePaneEditor(Arguments arguments)
        {
            this.arguments = arguments;
        }

        public Arguments SplitFunction => arguments;
    }

}
