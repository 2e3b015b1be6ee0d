/*
 * Builds a boolean function that starts False and sets its value through a switch assigner known
 * by three names. It stores that value in the "NucleusProfiles.Misc" memento file storage on
 * control-room core family systems, or in console storage otherwise, and it uses no grouping.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace RalneRen
{
    internal class FormLoaderPaneEditor : BoolGenericFunction
    {
        public FormLoaderPaneEditor(string initialValue, AssignerRegularity regularity, int windowsStateDelay, int maxParameterLength)
            : base(BoolValueEventArgs.False, false)
        {
            GenericStorage storage;

            if (Options.Options.IsControlRoomCoreFamily)
            {
                storage = new MementoFileStorageGenericStorage(this, @"NucleusProfiles.Misc");
            }
            else
            {
                storage = new ConsoleStorageGenericStorage(this);
            }

            // The assigner, the chosen storage and the grouping all receive this function as their
            // owner.
            base.SetFunctions(new SwitchGenericAssignerFunction(initialValue, regularity, windowsStateDelay, maxParameterLength, new string[] { "HibS", "HibScr", "Hibernate screens" }, this)
                , storage
                , new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }

}
