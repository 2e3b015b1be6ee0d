/*
 * Maps each CommandArgument value to a fixed name and help text, and builds mandatory, optional or
 * switch-value argument objects from that pair, so commands share consistent argument names and
 * help. The table is filled once in the static initializer and every method indexes it directly. A
 * CommandArgument value with no entry throws KeyNotFoundException rather than falling back to a
 * default.
 */
using System;
using System.Collections.Generic;

using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public static class CommandArgumentExtensions
    {
        /// <summary>
        /// Name and help pair for one argument. The setters are internal, so only this assembly can
        /// fill them in.
        /// </summary>
        public struct CommandStrings
        {
            public string Name { get; internal set; }
            public string Help { get; internal set; }
        };


        /// <summary>
        /// The ioStyle help text is computed when the type initializes, from the member names of
        /// DeviceIOCollection.IoSlotId passed through AsString, so it follows whatever members that
        /// enum has.
        /// </summary>
        private static readonly Dictionary<CommandArgument, CommandStrings> s_commandStrings = new Dictionary<CommandArgument, CommandStrings>()
        {
            {CommandArgument.DeviceIoName, new CommandStrings(){Name = "deviceIOName", Help = "Name of the family of I/O within which the parameter is located."}},
            {CommandArgument.IoStyle, new CommandStrings(){Name = "ioStyle", Help = Enum.GetNames(typeof(DeviceIOCollection.IoSlotId)).AsString(false, true, " ", null, null)}},
            {CommandArgument.IoNumber, new CommandStrings(){Name = "ioNumber", Help = "1-based number of the device I/O."}},
            {CommandArgument.ParamName, new CommandStrings(){Name = "paramName", Help = "Name of the parameter."}},
            {CommandArgument.Value, new CommandStrings(){Name = "value", Help = "Value to set the identified parameter to."}}
        };

        /// <summary>
        /// Get the canonical name for a command argument
        /// </summary>
        public static string NameString(this CommandArgument commandArgument)
        {
            // Returns only the name part, for commands that refer to an argument without building
            // an argument object.
            return s_commandStrings[commandArgument].Name;
        }

        /// <summary>
        /// Helper method to create a standard mandatory argument
        /// </summary>

        public static MandatoryArgument BuildMandatoryArgument(this CommandArgument commandArgument)
        {
            CommandStrings commandStrings = s_commandStrings[commandArgument];
            return new MandatoryArgument(commandStrings.Name, commandStrings.Help);
        }

        /// <summary>
        /// Helper method to create a standard optional argument
        /// </summary>
        public static OptionalArgument BuildOptionalArgument(this CommandArgument commandArgument)
        {
            CommandStrings commandStrings = s_commandStrings[commandArgument];
            return new OptionalArgument(commandStrings.Name, commandStrings.Help);
        }

        /// <summary>
        /// Helper method to create a standard switch value argument
        /// </summary>
        public static SwitchValueArgument BuildSwitchValueArgument(this CommandArgument commandArgument, char switchChar)
        {
            CommandStrings commandStrings = s_commandStrings[commandArgument];
            // Unlike the mandatory and optional builders, the caller supplies the switch character
            // here, and only the name and help come from the table.
            return new SwitchValueArgument(switchChar, commandStrings.Name, commandStrings.Help);
        }
    }
}
