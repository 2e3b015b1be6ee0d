/*
 * Declares two settable Action properties, one for a single and one for a double touch-up.
 */
using System;

namespace GUIUtils
{
    interface ITouchUpActions
    {
        Action ActionToPerformOnDoubleTouchUp { get; set; }
        Action ActionToPerformOnSingleTouchUp { get; set; }
    }
}
