/*
 * Declares two settable Action callbacks, for double and single touch-up.
 */
using System;

namespace GUIUtils
{
    internal interface QueueDesignerPluginEventArgs
    {
        Action ActionToPerformOnDoubleTouchUp { get; set; }
        Action ActionToPerformOnSingleTouchUp { get; set; }
    }
}
