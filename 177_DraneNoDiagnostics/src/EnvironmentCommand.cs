/*
 * Builds a console diagnostic command that prints a single table row describing the DraneNo
 * environment. The composition container supplies the environment through the constructor.
 * GetCommand wraps Execute in a Cmd. Execute passes the stored environment to a shared static
 * Tabulator, whose columns read boolean flags and render them as check marks.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DraneNo;
using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet;
using PRIRORA.UtilsLib;

namespace DraneNo.Diagnostics
{
    [Export]
    internal sealed class EnvironmentCommand
    {
        [ImportingConstructor]
        private EnvironmentCommand(
            [Import]
            DraneNoEnvironment draneNoEnvironment)
        {
            this.m_draneNoEnvironment = draneNoEnvironment;
        }

        public CmdBase GetCommand()
        {
            return new Cmd(
                "ENVironment",
                "Displays information about the DraneNo environment.",
                Execute
                );
        }

        private void Execute()
        {
            PriroraAssert.Assert(m_draneNoEnvironment != null, "EnvironmentCommand: m_draneNoEnvironment is null");

            // When no environment was imported, this prints a message and returns instead of
            // building the table.
            if(m_draneNoEnvironment == null)
            {
                Console.WriteLine("No DraneNo environment.");
                return;
            }

            Console.WriteLine();
            // The Tabulator takes a sequence of rows, so the single environment is wrapped in a
            // one-element array to produce one row.
            Console.WriteLine(s_tableFormat.Tabulate(new DraneNoEnvironment[] { m_draneNoEnvironment }, false));
        }

        private readonly DraneNoEnvironment m_draneNoEnvironment;

        /// <summary>
        /// The "available" column ignores its row argument and reads the static
        /// DanteAPI.ConMonClientExists flag. The other three columns read properties of the
        /// environment itself.
        /// </summary>
        private static readonly Tabulator<DraneNoEnvironment> s_tableFormat = new Tabulator<DraneNoEnvironment> (
            new ColumnDefinition<DraneNoEnvironment>("available", env => DanteAPI.ConMonClientExists.ToCheckMarkString()),
			new ColumnDefinition<DraneNoEnvironment>("metering", env => env.MeteringIsEnabled.ToCheckMarkString()),
            new ColumnDefinition<DraneNoEnvironment>("serial", env => env.SerialIsEnabled.ToCheckMarkString()),
            new ColumnDefinition<DraneNoEnvironment>("vendor b'cast", env => env.VendorBroadcastIsEnabled.ToCheckMarkString())
            );
    }
}
