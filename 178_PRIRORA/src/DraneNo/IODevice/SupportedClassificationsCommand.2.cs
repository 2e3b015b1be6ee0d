/*
 * Exports a device command that prints each supported Dante device classification from the global
 * drivers factory.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DraneNo.IODevice
{
    [Export(typeof(IDeviceCommand))]
    internal sealed class SupportedClassificationsCommand : IDeviceCommand
    {
        public SupportedClassificationsCommand()
        {
        }
        public CmdBase BuildCmd()
        {
            return new Cmd("SUPportedCLaSsifications", "Print information about supported dante device classifications.",
                PrintSupportedClassifications);
        }

        private void PrintSupportedClassifications(UserArgumentValues arguments)
        {
            foreach (var classification in GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications)
            {
                // Prints one line per entry, with the key's name in quotes followed by the value's
                // namespace; an empty collection prints nothing.
                Console.WriteLine("\"{0}\" = {1}", classification.Key.Name, classification.Value.Namespace);
            }
        }
    }
}
