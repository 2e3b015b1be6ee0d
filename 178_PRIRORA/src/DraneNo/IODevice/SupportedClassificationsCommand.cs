/*
 * Adds a "SUPportedCLaSsifications" command that prints the classifications supported by the
 * global driver factory, one line per entry.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Diagnostics;

namespace DraneNo.IODevice
{
    [Export(typeof(IDeviceCommand))]
    sealed class SupportedClassificationsCommand : IDeviceCommand
    {
        public CmdBase BuildCmd()
        {
            return new Cmd("SUPportedCLaSsifications",
                "Print information about supported dante device classifications.",
                printSupportedClassifications);
        }

        private void printSupportedClassifications(UserArgumentValues userData)
        {
            // Each entry prints as its key's Name in quotes, then " = ", then the value's
            // Namespace. For example, a key named Amp gives a line starting "Amp" =.
            foreach (var pair in GlobalDanteDeviceDriversFactory
                .Instance.SupportedClassifications)
            {
                Console
                    .WriteLine("\"{0}\" = {1}",
                    pair.Key.Name, pair.Value.Namespace);
            }
        }
    }
}
