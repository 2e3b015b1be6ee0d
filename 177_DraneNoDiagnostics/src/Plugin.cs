/*
 * Exports one shared ICommand that places a "Tempest" command level into the host's diagnostics
 * tree. The container builds the Plugin with an imported EnvironmentCommand. Its constructor fills
 * the level with the environment command and a ServiceDiscovery sub-level. AddToLevel then nests
 * the whole level under the caller's level. ServiceDiscoveryCommandLevel builds that sub-level
 * from three browse commands, creating a fresh tree each time it is constructed.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DraneNo.Diagnostics
{
	/// <summary>
	/// The constructor discards its string argument, so applying this attribute stores no data.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(String str)
		{

		}
	}

    /// <summary>
    /// The Shared creation policy makes the container reuse one Plugin, so the Tempest level is
    /// built once per container.
    /// </summary>
    [Export(typeof(ICommand)), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class Plugin : PRIRORA.DanteDotNet.Diagnostics.ICommand
    {
        private readonly PRIRORA.CmdInterp.CmdLevel m_level = new PRIRORA.CmdInterp.CmdLevel("Tempest", "Tempest-based Dante diagnostics.");

        [ImportingConstructor]
        private Plugin(
                EnvironmentCommand environment)
        {
            m_level.AddCmd(environment.GetCommand());
            m_level.AddCmd(new PRIRORA.DraneNo.Diagnostics.ServiceDiscovery.ServiceDiscoveryCommandLevel().CmdLevel);
        }

        public PRIRORA.CmdInterp.CmdLevel CmdLevel
        {
            get
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(m_level != null);
                return m_level;
            }
        }

        /// <summary>
        /// This adds the Tempest level as a single nested entry, so its commands are reached
        /// through it rather than directly under the caller's level.
        /// </summary>
        void ICommand.AddToLevel(PRIRORA.CmdInterp.CmdLevel Level)
        {
            Level.AddCmd(m_level);
        }
    }

}

namespace PRIRORA.DraneNo.Diagnostics.ServiceDiscovery
{
    /// <remarks>
    /// this might be a bit inefficient to create a command tree every time
    /// because this is just for diagnostics perhaps it doesn't matter
    /// otherwise this can be made static
    /// </remarks>
    public class ServiceDiscoveryCommandLevel
    {
        /// <summary>
        /// Each browse command is built from a new instance, and the order of AddCmd calls here is
        /// the order they are added to the level.
        /// </summary>
        public ServiceDiscoveryCommandLevel()
        {
            m_level.AddCmd((new global::DraneNo.Diagnostics.BrowseInvokeCommand()).GetCommand());
            m_level.AddCmd((new global::DraneNo.Diagnostics.BrowseStartCommand()).GetCommand());
            m_level.AddCmd((new global::DraneNo.Diagnostics.BrowseStopCommand()).GetCommand());
        }

        public CmdInterp.CmdLevel CmdLevel
        {
            get
            {
                return m_level;
            }
        }

        private readonly CmdInterp.CmdLevel m_level = new CmdInterp.CmdLevel("ServiceDiscovery", "DNS-SD Diagnostics");
    }

}
