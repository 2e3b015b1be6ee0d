/*
 * Builds a function name from the driver's own prefix followed by a fixed base name, with
 * "Secondary" put in front of the base name for secondary drivers.
 */
using System;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl.Functions;

namespace BulkIO.GenericControl
{
    internal class PortFunctionNameBuilder
    {
        private readonly string baseName;

        public PortFunctionNameBuilder(string baseName)
        {
            this.baseName = baseName;
        }

        public string BuildName(MadiPortDriver driver) => driver.BuildFunctionNamePrefix() + FunctionBaseName(driver);

        private string FunctionBaseName(MadiPortDriver driver)
        {
            switch (driver)
            {
                case PrimaryMadiPortDriver _:
                    return this.baseName;
                case SecondaryMadiPortDriver _:
                    // With base name "X", a secondary driver gets its prefix plus "SecondaryX".
                    return "Secondary" + this.baseName;
                default:
                    // Any driver that is neither primary nor secondary makes BuildName throw
                    // instead of returning a name.
                    throw new NotSupportedException(
                        $"Unsupported port type {driver.GetType()}");
            }
        }
    }
}
