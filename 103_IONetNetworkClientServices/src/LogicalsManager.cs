/*
 * Provides a shared MEF bootstrap part that stores itself in the static Instance when constructed
 * and exposes NetManager.Instance to the network client services.
 */
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.UtilsLib.Platform.Composition;

namespace IONet.NetworkClientServices
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class LogicalsManager : ServerBootstrapComponent
    {
        private LogicalsManager()
        {
            Instance = this;
        }

        public static LogicalsManager Instance { get; private set; }

        public NetManager NetManager => NetManager.Instance;
    }
}
