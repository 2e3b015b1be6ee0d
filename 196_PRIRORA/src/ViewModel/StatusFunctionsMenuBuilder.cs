using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using Options;
using MiscAssignerArgs = PRIRORA.NetworkTypes.MiscAssignerArgs;

namespace ViewModel
{
    sealed class StatusFunctionsMenuBuilder : MenuBuilderBase
    {
        private MenuListNode nodeInitialized = null;

        /// <summary>
        /// Guards the lazy build, so that concurrent readers of StatusFunctionsBranch build the
        /// tree only once.
        /// </summary>
        private readonly object namesToken = new object();

        public StatusFunctionsMenuBuilder()
        {
        }

        /// <summary>
        /// Lazily built "Status Messages" branch. The first read builds it under namesToken, and
        /// later reads return the same node.
        /// </summary>
        public MenuListNode StatusFunctionsBranch
        {
            get
            {
                lock (namesToken)
                {
                    if (nodeInitialized == null)
                    {
                        //Build Tree
                        HideMemory();
                    }

                    return nodeInitialized;
                }
            }
        }

        /// <summary>
        /// Builds the status tree once. The null check inside repeats the getter's check, so a
        /// second call adds no duplicate children. Call it only while holding namesToken.
        /// </summary>
        private void HideMemory()
        {
            if (nodeInitialized == null)
            {
                nodeInitialized = NavigateBuilder("Status Messages");

                //error status
                MiscAssignerArgs.SoftKeyFunctionMenuItem funcErrorStatus = new MiscAssignerArgs.SoftKeyFunctionMenuItem(
                    "Error Status",
                    "StatusBarListenerOutput",
                    AssignerRegularity.Global,
                    0,
                    0,
                    AssignerFunctionLocation.Basic,
                    false,
                    null,
                    null,
                    "Error Status Bar Message");

                nodeInitialized.AddChild(new FunctionMenuListNode(funcErrorStatus));

                // The four PSU entries exist only when the option is set at first build. Because
                // the tree is cached, a later change to the option is not reflected.
                if (Options.Options.SupportsDspPsuStatusMessages)
                {
                    //DSP PSU
                    MiscAssignerArgs.SoftKeyFunctionMenuItem funcDspMainPsu = new MiscAssignerArgs.SoftKeyFunctionMenuItem(
                        "T-Engine 1 - PSU A",
                        "MainDspMainPsuOutput",
                        AssignerRegularity.Global,
                        0,
                        0,
                        AssignerFunctionLocation.Basic,
                        false,
                        null,
                        null,
                        "Tempest Engine 1 - PSU A");

                    nodeInitialized.AddChild(new FunctionMenuListNode(funcDspMainPsu));

                    MiscAssignerArgs.SoftKeyFunctionMenuItem funcDspBackupPsu = new MiscAssignerArgs.SoftKeyFunctionMenuItem(
                        "T-Engine 1 - PSU B",
                        "MainDspBackupPsuOutput",
                        AssignerRegularity.Global,
                        0,
                        0,
                        AssignerFunctionLocation.Basic,
                        false,
                        null,
                        null,
                        "Tempest Engine 1 - PSU B");

                    nodeInitialized.AddChild(new FunctionMenuListNode(funcDspBackupPsu));

                    MiscAssignerArgs.SoftKeyFunctionMenuItem funcDspMainPsuBackup = new MiscAssignerArgs.SoftKeyFunctionMenuItem(
                        "T-Engine 2 - PSU A",
                        "BackupDspMainPsuOutput",
                        AssignerRegularity.Global,
                        0,
                        0,
                        AssignerFunctionLocation.Basic,
                        false,
                        null,
                        null,
                        "Tempest Engine 2 - PSU A");

                    nodeInitialized.AddChild(new FunctionMenuListNode(funcDspMainPsuBackup));

                    MiscAssignerArgs.SoftKeyFunctionMenuItem funcDspBackupPsuBackup = new MiscAssignerArgs.SoftKeyFunctionMenuItem(
                        "T-Engine 2 - PSU B",
                        "BackupDspBackupPsuOutput",
                        AssignerRegularity.Global,
                        0,
                        0,
                        AssignerFunctionLocation.Basic,
                        false,
                        null,
                        null,
                        "Tempest Engine 2 - PSU B");

                    nodeInitialized.AddChild(new FunctionMenuListNode(funcDspBackupPsuBackup));
                }

               
            }
        }

    }

}
