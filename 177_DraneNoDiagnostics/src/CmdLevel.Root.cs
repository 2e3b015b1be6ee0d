/*
 * Builds a "Tempest" command level that holds the environment command and the service discovery
 * sub-level, and adds it to whatever parent level calls AddToLevel. MEF exports the class as a
 * shared ICommand and supplies ResourceDesignerPaneEditor through the importing constructor.
 * Children are added once at construction, so every parent receives the same populated level.
 */
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DraneNo.Diagnostics.ServiceDiscovery;
using PRIRORA.DraneNo;

using PRIRORA.UtilsLib;

namespace DraneNo.Diagnostics
{
    [Export(typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class OutlineContextPaneEditor: ICommand
    {
        private readonly CmdLevel m_cmdLevelRoot = new CmdLevel("Tempest", 
            "Tempest-based Dante diagnostics.");
        

        [ImportingConstructor]
        private OutlineContextPaneEditor ( ResourceDesignerPaneEditor commands )
        {
            // The environment command is added before the service discovery sub-level.
            m_cmdLevelRoot.AddCmd( commands.ConnectDevice() );
            m_cmdLevelRoot.AddCmd( new ServiceDiscoveryCommandLevel().CmdLevel );
        }

        public CmdLevel ProcessBookmarkAndSplitFunction
        {
            get
            {
                // The field is readonly and set at declaration, so this assert guards against a
                // null field.
                PriroraAssert.Assert( m_cmdLevelRoot != null );
                return m_cmdLevelRoot;
            }
        }

        void ICommand.AddToLevel(CmdLevel parentCmdLevel)
        {
            parentCmdLevel.AddCmd(m_cmdLevelRoot);
        }
    }
}
