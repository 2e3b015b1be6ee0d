using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    // The controls and functions of a group, added under the names the main screen's group builders (026) give the
    // parts of their ids. Each name means the regular, the index or the location of the id; any part left out is
    // taken from the group's own id (and its default location), as ControlGroup.AddControl and
    // FunctionGroup.AddFunction take it. Each naming is a class of its own, so that the namings that give the same
    // parts do not clash.

    /// <summary>A control at an index (index) and a location (acQualifier), as 026's tile groups name them.</summary>
    public static class ControlQualifierArguments
    {
        public static ControlGroup AddControl(this ControlGroup group, string controlName, AssignerControlLocation acQualifier, int? index = null)
        {
            return group.AddControl(controlName, null, null, index, acQualifier);
        }
    }

    /// <summary>A control at an index (controlIndex) and a location (controlLocation), as 026's tile groups name them.</summary>
    public static class ControlIndexArguments
    {
        public static ControlGroup AddControl(this ControlGroup group, string controlName, AssignerControlLocation controlLocation, int? controlIndex = null)
        {
            return group.AddControl(controlName, null, null, controlIndex, controlLocation);
        }
    }

    /// <summary>A control at a regular (functionRegular) and a location (location), as 026's strip groups name them.</summary>
    public static class ControlFunctionRegularArguments
    {
        public static ControlGroup AddControl(this ControlGroup group, string controlName, int functionRegular, AssignerControlLocation? location = null)
        {
            return group.AddControl(controlName, null, functionRegular, null, location);
        }
    }

    /// <summary>A control at a location (locality) and an index (l1Offset), as 026's master tile groups name them.</summary>
    public static class ControlLocalityArguments
    {
        public static ControlGroup AddControl(this ControlGroup group, string controlName, AssignerControlLocation locality, int? l1Offset = null)
        {
            return group.AddControl(controlName, null, null, l1Offset, locality);
        }
    }

    /// <summary>A control at a location (locationOverride), as 026's TCR power tile groups name it.</summary>
    public static class ControlLocationOverrideArguments
    {
        public static ControlGroup AddControl(this ControlGroup group, string controlName, AssignerControlLocation locationOverride)
        {
            return group.AddControl(controlName, null, null, null, locationOverride);
        }
    }

    /// <summary>A control at an index, as 026's groups name it: the instance offset, option index, port or screen index.</summary>
    public static class ControlIndexNameArguments
    {
        public static ControlGroup AddControl(this ControlGroup group, string controlName, int? instanceOffset = null, int? optionIndex = null, int? port = null, int? screenIndex = null)
        {
            return group.AddControl(controlName, null, null, instanceOffset ?? optionIndex ?? port ?? screenIndex, null);
        }
    }

    /// <summary>A function at a location (functionLocation) with its regularity, regular and index given before it.</summary>
    public static class FunctionLocationArguments
    {
        public static FunctionGroup AddFunction(this FunctionGroup group, string functionName, AssignerRegularity? regularity, int? regular, AssignerFunctionLocation functionLocation)
        {
            return group.AddFunction(functionName, regularity, regular, null, functionLocation);
        }

        public static FunctionGroup AddFunction(this FunctionGroup group, string functionName, AssignerRegularity? regularity, int? regular, int? index, AssignerFunctionLocation functionLocation)
        {
            return group.AddFunction(functionName, regularity, regular, index, functionLocation);
        }
    }

    /// <summary>A function at a location (asc) and an index (child), as 026's strip function panel groups name them.</summary>
    public static class FunctionAscArguments
    {
        public static FunctionGroup AddFunction(this FunctionGroup group, string functionName, AssignerRegularity? regularity = null, int? regular = null, int? child = null, AssignerFunctionLocation asc = AssignerFunctionLocation.Internal)
        {
            return group.AddFunction(functionName, regularity, regular, child, asc);
        }
    }

    /// <summary>A function at a regular (regular) and a location (loc), as the setup menu's groups (078) name them.</summary>
    public static class FunctionLocArguments
    {
        public static FunctionGroup AddFunction(this FunctionGroup group, string functionName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerFunctionLocation loc = AssignerFunctionLocation.Internal)
        {
            return group.AddFunction(functionName, regularity, regular, index, loc);
        }
    }

    /// <summary>
    /// A function at a regular (channel) and an index (destinationIndex), at a location (functionLocation), as 026's
    /// monitor setup groups name them.
    /// </summary>
    public static class FunctionDestinationArguments
    {
        public static FunctionGroup AddFunction(this FunctionGroup group, string functionName, AssignerRegularity? regularity = null, int? destinationIndex = null, int? channel = null, AssignerFunctionLocation? functionLocation = null)
        {
            return group.AddFunction(functionName, regularity, channel, destinationIndex, functionLocation ?? AssignerFunctionLocation.Internal);
        }
    }

    /// <summary>
    /// A function at an index and a location, as 026's groups name them: the index as argument1, dbIndex, port,
    /// instanceOffset, optionIndex, subtype or variant, the location as location, funcLoc, locationOverride,
    /// assignerFunctionLocation or displayAs.
    /// </summary>
    public static class FunctionIndexNameArguments
    {
        public static FunctionGroup AddFunction(this FunctionGroup group, string functionName, AssignerRegularity? regularity = null, int? regular = null,
            int? argument1 = null, int? dbIndex = null, int? port = null, int? instanceOffset = null, int? optionIndex = null, int? subtype = null, int? variant = null,
            AssignerFunctionLocation? location = null, AssignerFunctionLocation? funcLoc = null, AssignerFunctionLocation? locationOverride = null,
            AssignerFunctionLocation? assignerFunctionLocation = null, AssignerFunctionLocation? displayAs = null)
        {
            return group.AddFunction(functionName, regularity, regular,
                argument1 ?? dbIndex ?? port ?? instanceOffset ?? optionIndex ?? subtype ?? variant,
                location ?? funcLoc ?? locationOverride ?? assignerFunctionLocation ?? displayAs ?? AssignerFunctionLocation.Internal);
        }
    }

    /// <summary>A contained group at a swap point, as 026's connectivity groups name it (aliasGroup).</summary>
    public static class FunctionGroupAliasArguments
    {
        public static FunctionGroup AddFunctionGroup(this FunctionGroup group, FunctionGroup functionGroup, string aliasGroup)
        {
            return group.AddFunctionGroup(functionGroup, aliasGroup);
        }

        /// <summary>The group of a name at this group's regularity, regular and index, at a swap point (aliasGroup).</summary>
        public static FunctionGroup AddFunctionGroup(this FunctionGroup group, string functionGroupName, string aliasGroup)
        {
            return group.AddFunctionGroup(functionGroupName, null, null, null, aliasGroup);
        }
    }

    /// <summary>
    /// A function at the index of a mode value, as 026's channel tile groups add the dynamics meters (at
    /// DeEsserMeterMode.Off).
    /// </summary>
    public static class FunctionModeIndexArguments
    {
        public static FunctionGroup AddFunction(this FunctionGroup group, string functionName, uint modeIndex)
        {
            return group.AddFunction(functionName, null, null, (int)modeIndex);
        }
    }
}
