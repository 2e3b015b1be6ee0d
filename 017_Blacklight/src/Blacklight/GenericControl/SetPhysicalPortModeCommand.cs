/*
 * Adds a "Set" command to a supplied command level that changes the PhysicalPortMode of one
 * primary port controller picked by index. ExecuteSetCommand calls ResolveTreeNode inside a
 * catch-all that prints the exception message. ResolveTreeNode parses the index and mode, resolves
 * the controller through GetControllerAtIndex and refuses modes missing from the helper's valid
 * physical list. It then assigns the mode through the controller's save add-in. Each call
 * enumerates the stored controller sequence again.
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
    internal class SetPhysicalPortModeCommand
    {
        /// <summary>
        /// The caller's sequence is held by reference and filtered afresh on every lookup.
        /// </summary>
        private readonly IEnumerable<BlacklightPortControllerBase> portControllers;

        public SetPhysicalPortModeCommand(CmdLevel parentCmdLevel, IEnumerable<BlacklightPortControllerBase> blacklightPortControllers)
        {
            // AddCmd below dereferences this level, hence the assert.
            PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
            portControllers = blacklightPortControllers;

            // This text is fixed at construction, while ResolveTreeNode checks against a freshly
            // fetched valid list.
            string validPhysicalPortModesAsString = BlacklightPortModeHelper.DisplayValidPhysicalPortModes();

            Argument[] args = new Argument[]
                                        {
                                            new MandatoryArgument("index", "BlacklightPortController index in collection of all available BlacklightPortControllers."),
                                            new MandatoryArgument("mode",
                                                                  "Configured PhysicalPortMode to set from one of the following valid PhysicalPortModes: " + validPhysicalPortModesAsString +
                                                                  "."),
                                        };

            // Constructing the object is what registers the command, and no reference to it is
            // kept here.
            parentCmdLevel.AddCmd(new Cmd("Set", "Set the Configured PhysicalPortMode for the BlacklightPortController at specified index.", ExecuteSetCommand, args));
        }

        private void ExecuteSetCommand(UserArgumentValues parsedArgs)
        {
            try
            {
                // Exceptions from parsing, the cast or the assignment are reported here instead of
                // propagating.
                ResolveTreeNode(parsedArgs);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error setting Configured PhysicalPortMode: {0}", e.Message);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "PRIRORA.CmdInterp.UserArgumentValues.GetInt32ValueForArgument(System.String,System.Int32@)", Justification = "Calls in use, but suppressing StyleCop's 'right thing' requirements to do so.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "PRIRORA.CmdInterp.UserArgumentValues.GetEnumValueForArgument0``1(System.String,``0@)", Justification = "Calls in use, but suppressing StyleCop's 'right thing' requirements to do so.")]
        public void ResolveTreeNode(UserArgumentValues optionalArgs)
        {
            int index;
            // The parse result is ignored, so bad values are caught only by the index lookup and
            // the mode check.
            optionalArgs.GetInt32ValueForArgument("index", out index);

            PhysicalPortMode requestedMode;
            optionalArgs.GetEnumValueForArgument("mode", out requestedMode);

            // Null means no primary controller exists at that position, and the message is already
            // printed.
            BlacklightPortControllerBase blacklightPortControllerToUpdate = GetControllerAtIndex(index);

            if (blacklightPortControllerToUpdate == null)
            {
                return;
            }

            // A value that parses as a PhysicalPortMode but is not in the valid list is rejected
            // without any change.
            if (!BlacklightPortModeHelper.ValidPhysicalPortModes().Contains(requestedMode))
            {
                Console.WriteLine(string.Format("PhysicalPortMode: {0} is not currently valid.", requestedMode));
                return;
            }

            // Only PrimaryPortController controllers are updated; others fall through silently. Writing the
            // mode goes through the PrimaryBlacklightPortDriver add-in.
            PrimaryPortController updateDevice = blacklightPortControllerToUpdate as PrimaryPortController;

            if (updateDevice != null)
            {
                ((PrimaryBlacklightPortDriver)updateDevice.SaveAddin).PhysicalPortMode.PhysicalPortMode = requestedMode;
                // This line runs only when the cast and assignment have both succeeded.
                Console.WriteLine(string.Format("Updating BlacklightPortController at index {0} to PhysicalPortMode.{1}", index, requestedMode));
            }
        }

        /// <summary>
        /// The position is counted among primary controllers in the sequence's enumeration order,
        /// as the LiSt command counts them.
        /// </summary>
        private BlacklightPortControllerBase GetControllerAtIndex(int i)
        {
            BlacklightPortControllerBase controllerToUpdate;

            try
            {
                // The index counts only primary controllers. With two of them, index 2 throws
                // ArgumentOutOfRangeException from ElementAt, which is caught below.
                controllerToUpdate = portControllers.Where(c => c is PrimaryPortController).ElementAt(i);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Returning null makes ResolveTreeNode exit without printing anything further.
                controllerToUpdate = null;
                Console.WriteLine(string.Format("BlacklightPortController at index {0} does not exist.", i));
            }

            return controllerToUpdate;
        }
    }
}
