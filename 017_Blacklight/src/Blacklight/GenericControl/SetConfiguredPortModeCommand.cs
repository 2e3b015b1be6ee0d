/*
 * Adds a "Set" command to a supplied command level that changes the configured BlacklightPortMode
 * of one primary port controller picked by index. ExecuteSetCommand wraps ResolveTreeNode and
 * prints any exception's message. ResolveTreeNode reads the arguments, resolves the controller
 * through GetControllerAtIndex and checks the mode against the helper's valid list. It then writes
 * the mode through the controller's save add-in. The stored controller sequence is enumerated
 * again on every call, so later changes to it affect which controller an index selects.
 */
using PRIRORA.CmdInterp;

namespace Blacklight.GenericControl
{
    #region Using directives.

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using PRIRORA.Blacklight;
    using PRIRORA.Blacklight.GenericControl;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.UtilsLib;

    #endregion

    [ExcludeFromCodeCoverage]
    internal class SetConfiguredPortModeCommand
    {
        /// <summary>
        /// This is kept as the caller's sequence, not copied, and is re-filtered on each lookup.
        /// </summary>
        private readonly IEnumerable<BlacklightPortControllerBase> portControllers;

        public SetConfiguredPortModeCommand(CmdLevel parentCmdLevel, IEnumerable<BlacklightPortControllerBase> blacklightPortControllers)
        {
            // The assert guards the AddCmd call at the end of the constructor, which needs a
            // level.
            PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
            portControllers = blacklightPortControllers;

            // The valid modes are read once here for the help text, while ResolveTreeNode asks the
            // helper again on each call.
            string validConfiguredBlacklightPortModesAsString = BlacklightPortModeHelper.DisplayValidConfiguredBlacklightPortModes();

            Argument[] args = new Argument[]
                                        {
                                            new MandatoryArgument("index", "BlacklightPortController index in collection of all available BlacklightPortControllers."),
                                            new MandatoryArgument("mode",
                                                                  "Configured BlacklightPortMode to set from one of the following valid BlacklightPortModes: " + validConfiguredBlacklightPortModesAsString +
                                                                  "."),
                                        };

            // Registration is a side effect of construction, so creating the object is what makes
            // the command available.
            parentCmdLevel.AddCmd(new Cmd("Set", "Set the Configured BlacklightPortMode for the BlacklightPortController at specified index.", ExecuteSetCommand, args));
        }

        private void ExecuteSetCommand(UserArgumentValues parsedArgs)
        {
            try
            {
                // Any exception from argument lookup, the cast or the assignment ends here as a
                // console message.
                ResolveTreeNode(parsedArgs);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error setting Configured BlacklightPortMode: {0}", e.Message);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "PRIRORA.CmdInterp.UserArgumentValues.GetInt32ValueForArgument(System.String,System.Int32@)", Justification = "Calls in use, but suppressing StyleCop's 'right thing' requirements to do so.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "PRIRORA.CmdInterp.UserArgumentValues.GetEnumValueForArgument0``1(System.String,``0@)", Justification = "Calls in use, but suppressing StyleCop's 'right thing' requirements to do so.")]
        public void ResolveTreeNode(UserArgumentValues optionalArgs)
        {
            int index;
            // The success flag is discarded, so bad input is rejected only by the index lookup and
            // the mode check below.
            optionalArgs.GetInt32ValueForArgument("index", out index);

            BlacklightPortMode requestedMode;
            optionalArgs.GetEnumValueForArgument("mode", out requestedMode);

            // A null result means the index was out of range, and GetControllerAtIndex has already
            // printed why.
            BlacklightPortControllerBase blacklightPortControllerToUpdate = GetControllerAtIndex(index);

            if (blacklightPortControllerToUpdate == null)
            {
                return;
            }

            // Modes that parse as enum values but are not in the helper's valid list are refused
            // before anything is written.
            if (!BlacklightPortModeHelper.ValidConfiguredBlacklightPortModes().Contains(requestedMode))
            {
                Console.WriteLine(string.Format("BlacklightPortMode: {0} is not currently valid.", requestedMode));
                return;
            }

            // Controllers that are not a PrimaryPortController are skipped with no message. A SaveAddin that
            // is not a PrimaryBlacklightPortDriver throws an InvalidCastException, which
            // ExecuteSetCommand reports.
            PrimaryPortController updateDevice = blacklightPortControllerToUpdate as PrimaryPortController;

            if (updateDevice != null)
            {
                ((PrimaryBlacklightPortDriver)updateDevice.SaveAddin).ConfiguredBlacklightPortMode.BlacklightPortMode = requestedMode;
                // The confirmation is printed only after the assignment succeeded, so a failed
                // cast never reports an update.
                Console.WriteLine(string.Format("Updating BlacklightPortController at index {0} to BlacklightPortMode.{1}", index, requestedMode));
            }
        }

        /// <summary>
        /// The index is a position among primary controllers in enumeration order, so it is only
        /// meaningful while that order stays the same.
        /// </summary>
        private BlacklightPortControllerBase GetControllerAtIndex(int i)
        {
            BlacklightPortControllerBase controllerToUpdate;

            try
            {
                // Only PrimaryPortController entries are counted. With three of them, index 3 or
                // -1 makes ElementAt throw ArgumentOutOfRangeException, which is caught below.
                controllerToUpdate = portControllers.Where(c => c is PrimaryPortController).ElementAt(i);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Null tells ResolveTreeNode to stop without printing a second message.
                controllerToUpdate = null;
                Console.WriteLine(string.Format("BlacklightPortController at index {0} does not exist.", i));
            }

            return controllerToUpdate;
        }
    }
}
