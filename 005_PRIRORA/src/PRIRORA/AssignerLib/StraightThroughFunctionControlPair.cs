#nullable enable

using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;

namespace PRIRORA.AssignerLib
{
    /// <summary>Combines a StraightThroughFunction and an EventAssignerControl together in a
    /// straight-through pair.
    /// </summary>
    public class StraightThroughFunctionControlPair
    {
        /// <summary>
        /// Owned by this pair and handed to the function at construction; it is never replaced
        /// afterwards, so both always refer to the same control.
        /// </summary>
        private readonly EventAssignerControl control;

        /// <summary>The function to use with this pair</summary>
        protected StraightThroughFunction Function { get; private set; }

        /// <summary>Create</summary>
        /// <param name="functionId">The function ID</param>
        /// <param name="controlId">The control ID</param>
        /// <param name="overrideColour">The colour of the control - null => colour from function</param>
        /// <param name="overrideLegends">The legends on the control - null => copy legend from the function</param>
        /// <param name="preserveBlankLegends">If true, copy only non-blank legends from the original</param>
        public StraightThroughFunctionControlPair(FunctionId functionId, ControlId controlId, LedColourType? overrideColour = default(LedColourType?), string[]? overrideLegends = null, bool preserveBlankLegends = true)
        {
            // The control is built first because the function takes it as a constructor argument;
            // swapping these two lines would not compile, as the function needs a live control to
            // bind to.
            control = new EventAssignerControl(controlId);
            // Colour and legends pass straight to the function; a null override means the value is
            // taken from the function rather than left empty.
            Function = new StraightThroughFunction(functionId, control, overrideColour, overrideLegends, preserveBlankLegends);
        }

        /// <summary>Create</summary>
        /// <param name="functionId">The function ID</param>
        /// <param name="originalFunctionId">The function to use as the basis for the control</param>
        /// <param name="originalFunctionLocation">The location of the original function to use as the basis for the control</param>
        /// <param name="overrideColour">The colour of the control - null => colour from function</param>
        /// <param name="overrideLegends">The legends on the control - null => copy legend from the function</param>
        /// <param name="preserveBlankLegends">If true, copy only non-blank legends from the original</param>
        public StraightThroughFunctionControlPair(
            FunctionId functionId, 
            FunctionId originalFunctionId, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.UserArea,
            LedColourType? overrideColour = default(LedColourType?), string[]? overrideLegends = null, bool preserveBlankLegends = true)
            : this(functionId, new ControlId($"{functionId.Name}_control", functionId.Regularity, functionId.Regular, functionId.Index), overrideColour, overrideLegends, preserveBlankLegends)
        {
            // Runs only after the chained constructor has built both control and function, so the
            // assignment always has a control to act on.
            AssignToFunction(originalFunctionId, originalFunctionLocation);
        }

        /// <summary>Create</summary>
        /// <param name="functionId">The function ID</param>
        /// <param name="originalFunctionId">The function to use as the basis for the control</param>
        /// <param name="overrideColour">The colour of the control - null => colour from function</param>
        /// <param name="overrideLegends">The legends on the control - null => copy legend from the function</param>
        /// <param name="preserveBlankLegends">If true, copy only non-blank legends from the original</param>
        public StraightThroughFunctionControlPair(
            FunctionId functionId,
            NetworkFunctionId originalFunctionId,
            LedColourType? overrideColour = default(LedColourType?), string[]? overrideLegends = null, bool preserveBlankLegends = true)
            : this(functionId, originalFunctionId, originalFunctionId.Location, overrideColour, overrideLegends, preserveBlankLegends)
        {
        }

        /// <summary>Helper functions to make it easier to access the properties of function and control (free cast)</summary>
        public FunctionId FunctionId => Function.Id;

        /// <summary>Helper functions to make it easier to access the properties of function and control (free cast)</summary>
        public ControlId ControlId => control.Id;

        /// <summary>Assign this control and function pair to the specified function</summary>
        /// <param name="functionId">The function to be assigned to</param>
        /// <param name="functionLocation">The location of the function, if known (default: assume it is in the user area)</param>
        public void AssignToFunction(FunctionId functionId, AssignerFunctionLocation functionLocation = AssignerFunctionLocation.UserArea)
        {
            // The pair is assigned through its control, so every call rebinds the same control
            // object; repeated calls target whichever function was named last.
            Assigner.TheAssigner.AssignById(control, functionId, functionLocation);
        }
    }
}
