using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Participant in a chain of functions to be assigned to surface layouts.
    /// Function will pass a message down the list of functions (via TextControl)
    /// subject to a length limit.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class TextLengthLimit
    {
        // ReSharper disable InconsistentNaming
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(
            "TextLengthLimit", System.Diagnostics.SourceLevels.Warning);
        // ReSharper restore InconsistentNaming

        public ControlId            IncomingTextControl       => textControl.Id;
        public FunctionId           LengthLimitedFunctionId   => lengthLimitedFunctionCopy.Id;
        readonly TextControl textControl;
        readonly LengthLimitedFunction lengthLimitedFunctionCopy;
        readonly int maxCharacters;

        /// <summary>
        /// Construct an instance of this class.  
        /// Will automatically assigned to the supplied function (and surfaces that that function is automatically assigned to).
        /// Places	logic	to be applied to	text	string	between that	function	and	subsequent functions.
        /// 
        /// Should only be used if upstream string crafting function can't limit the length of the string itself.
        /// </summary>
        /// <param name="originalFunctionId">ID of the function to work on.</param>
        /// <param name="limitedTextFunctionName">Name to associate with controls in this adaptor.</param>
        /// <param name="originalFunctionLocation">Slot location of function to work on.</param>
        /// <param name="maxCharacters">Maximum number of characters in a string to be accepted.  Shortened (truncated) strings are downstreamed.</param>
        public TextLengthLimit(FunctionId originalFunctionId, string limitedTextFunctionName, int maxCharacters, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.ThisSlot)
            : this(
                  new FunctionId(limitedTextFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index),
                  new ControlId(limitedTextFunctionName + ".TextLengthLimitCtrl", originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index),
                  maxCharacters
            )
        {
            Assigner.TheAssigner.AssignById (textControl, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// Construct an instance of this class, create a function with the supplied ID, but let the caller assign it.
        /// </summary>
        /// <param name="functionId">Name to associate new function with.</param>
        /// <param name="controlId">Name to associate new control with.</param>
        /// <param name="maxCharacters">Maximum number of characters in a string to be accepted.  Shortened (truncated) strings are downstreamed.</param>
        public TextLengthLimit(FunctionId functionId, ControlId controlId, int maxCharacters)
        {
            this.maxCharacters = maxCharacters;

            textControl = new TextControl(controlId, this);
            lengthLimitedFunctionCopy = new LengthLimitedFunction(functionId);
        }

        /// <summary>
        /// Legends and regular pass straight through to the limited function; only the text value
        /// is changed on the way.
        /// </summary>
        private void PassOnPrepare (PrepareEventArgs context)
        {
            HelperFunctions.PassOnPrepareData (
                from:                      context,
                to:                        lengthLimitedFunctionCopy,
                passOnLegends:             true,
                passOnRegular:             true,
                setValidityToUndetermined: true,
                setValidityToInvalid:      false);
        }

        /// <summary>
        /// Both text types, and any unsupported type, end in a single text value sent downstream.
        /// An unsupported type sends an empty string after the error is logged.
        /// </summary>
        void PassOnValue (ValueEventArgs value)
        {
            var stringValue = string.Empty;
            if (value is TextValueEventArgs textValue)
            {
                // Null text becomes empty, so Compact never receives null from this branch.
                stringValue = textValue.TxtValue ?? string.Empty;
            }
            else if (value is StringListValueEventArgs stringListValue)
            {
                // look for the first longest string in allowed range.
                var strFound = false;
                var longStr = 0;
                var shortStr = int.MaxValue;
                foreach (var testStr in stringListValue.StringListValue)
                {
                    var len = testStr.Length;
                    if (len <= maxCharacters)
                    {
                        if (len > longStr)
                        {
                            stringValue = testStr;
                            longStr = len;
                            // record that we found something we can handle
                            strFound = true;
                        }
                    }
                    // otherwise fall back to the shortest overflowing string.
                    else if (!strFound  &&  len < shortStr)
                    {
                        stringValue = testStr;
                        shortStr = len;
                    }
                }
            }
            else
            {
                s_trace.TraceEvent (System.Diagnostics.TraceEventType.Error,
                    "Received unsupported value type from control {0}: {1}",
                    textControl.Id, value);
            }

            // Every path goes through Compact, so an overflowing fallback string is still limited
            // to maxCharacters.
            var resultStr = CompactText (stringValue);

            lengthLimitedFunctionCopy.SendToDisplays (new TextValueEventArgs (resultStr));
        }

        string CompactText(string text)
        {
            return StringHelperFunctions.Compact(text, maxCharacters);
        }

        // Control for TextLengthLimit.
        private class TextControl : AssignerControl
        {
            private readonly TextLengthLimit parent;
            public TextControl (ControlId id, TextLengthLimit parent) : base (id)
            {
                this.parent = parent;
            }

            public override void Prepare (PrepareEventArgs e)
            {
                parent.PassOnPrepare(e);
            }

            public override void Display (ValueEventArgs e)
            {
                parent.PassOnValue(e);
            }
        }

        // Function for TextLengthLimit - will generate single text item and display to all displays.
        private class LengthLimitedFunction : AssignerFunction
        {
            /// <summary>
            /// This function's input is ignored; its text comes only from PassOnValue by way of
            /// SendToDisplays.
            /// </summary>
            public LengthLimitedFunction (FunctionId id) : base (id, DisplayAs.Text, null, InputValidity.Undetermined, OutputValidity.Undetermined, DisplayUnits.U0, LedColourType.ColourNone, true)
            {
            }

            protected override internal void Input (ValueEventArgs e)
            {
                // don't care
            }
        }
    }
}
