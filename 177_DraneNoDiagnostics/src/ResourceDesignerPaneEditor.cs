/*
 * Provides an "ENVironment" command that prints the injected DraneNo environment as a one-row
 * table. MEF supplies the environment through the importing constructor and keeps it in a field.
 * When the command runs, a static tabulator turns that field into four columns and writes the
 * table to the console.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib;

namespace DraneNo.Diagnostics
{
    [Export]
    internal sealed class ResourceDesignerPaneEditor
    {
        private readonly DraneNoEnvironment m_draneNoEnvironment;

        [ImportingConstructor]
        private ResourceDesignerPaneEditor( [Import] DraneNoEnvironment draneNoEnvironment)
        {
            m_draneNoEnvironment = draneNoEnvironment;
        }
        
        #region CmdLevel.Env
        /// <summary>
        /// The tabulator is static, so every instance shares it. The "available" column ignores its
        /// row and reads the static DanteAPI.ConMonClientExists flag. The other three columns read
        /// flags from the environment row.
        /// </summary>
        private static readonly Tabulator<DraneNoEnvironment> s_environmentInfo = new Tabulator<DraneNoEnvironment>(
            new ColumnDefinition<DraneNoEnvironment>(
                "available", info => DanteAPI.ConMonClientExists.ToCheckMarkString()),
            new ColumnDefinition<DraneNoEnvironment>(
                "metering", info => info.MeteringIsEnabled.ToCheckMarkString()),
            new ColumnDefinition<DraneNoEnvironment>(
                "serial", info => info.SerialIsEnabled.ToCheckMarkString()),
            new ColumnDefinition<DraneNoEnvironment>(
                "vendor b'cast", info => info.VendorBroadcastIsEnabled.ToCheckMarkString())
            );

        public CmdBase ConnectDevice()
        {
            return new Cmd("ENVironment", "Displays information about the DraneNo environment.", 
                    Environment);
        }
        
        private void Environment()
        {
            // If the assert does not halt execution, the check below still handles a null
            // environment. It prints a message instead of building a table.
            PriroraAssert.Assert(m_draneNoEnvironment != null, "EnvironmentCommand: m_draneNoEnvironment is null");
            
            if (m_draneNoEnvironment == null)
            {
                Console.WriteLine("No DraneNo environment.");
                return;
            }
            Console.WriteLine();
            // Enumerable.Repeat wraps the single environment in a one-element sequence, so the
            // table has exactly one row.
            Console.WriteLine(s_environmentInfo.Tabulate(Enumerable.Repeat(m_draneNoEnvironment, 1), false));
            
        }

        #endregion
    }
}
