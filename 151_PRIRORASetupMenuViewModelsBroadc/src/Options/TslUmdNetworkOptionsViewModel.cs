/*
 * Holds the TSL UMD network settings: text fields for the port and screen id, and three switches
 * for UDP, TCP, and whether UDP expects DLE. The constructor registers all five as children.
 * LoadInScope loads scoped children and then binds each control to a "TslUmd." key. Dispose clears
 * the references before the base container is disposed.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class TslUmdNetworkOptionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private ValueDisplayStringViewModel _connectionPort;
        private ValueDisplayStringViewModel _screenId;
        private LedSwitchAssignerControlViewModel _protocolUdp;
        private LedSwitchAssignerControlViewModel _protocolTcp;
        private LedSwitchAssignerControlViewModel _isUdpExpectingToReceiveDle;

        public TslUmdNetworkOptionsViewModel()
        {
            AddChildren
                (
                    ConnectionPort = new ValueDisplayStringViewModel(),
                    ScreenId = new ValueDisplayStringViewModel(),
                    ProtocolUdp = new LedSwitchAssignerControlViewModel(),
                    ProtocolTcp = new LedSwitchAssignerControlViewModel(),
                    IsUdpExpectingToReceiveDle = new LedSwitchAssignerControlViewModel()
                );
        }

        public ValueDisplayStringViewModel ConnectionPort
        {
            get { return _connectionPort; }
            private set { _connectionPort = value; }
        }

        public ValueDisplayStringViewModel ScreenId
        {
            get { return _screenId; }
            private set { _screenId = value; }
        }
        
        /// <summary>
        /// UDP and TCP are separate switches, each bound to its own key. Nothing in this class ties
        /// one to the other.
        /// </summary>
        public LedSwitchAssignerControlViewModel ProtocolUdp
        {
            get { return _protocolUdp; }
            private set { _protocolUdp = value; }
        }

        public LedSwitchAssignerControlViewModel ProtocolTcp
        {
            get { return _protocolTcp; }
            private set { _protocolTcp = value; }
        }

        public LedSwitchAssignerControlViewModel IsUdpExpectingToReceiveDle
        {
            get { return _isUdpExpectingToReceiveDle; }
            private set { _isUdpExpectingToReceiveDle = value; }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
            // Keys are given in full. The three switch keys end in "Ctrl" while the port and
            // screen-id keys do not, so renaming a property here does not change which setting it
            // binds to.
            assignerScope.BuildAssignerControls(
                new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                    {
                        {ConnectionPort, "TslUmd.PortNumber"},
                        {ScreenId, "TslUmd.ScreenId"},
                        {ProtocolUdp, "TslUmd.ProtocolUdpCtrl"},
                        {ProtocolTcp, "TslUmd.ProtocolTcpCtrl"},
                        {IsUdpExpectingToReceiveDle, "TslUmd.IsUdpExpectingToReceiveDleCtrl"},
                    }
                );
        }

        #endregion

        /// <summary>
        /// Clearing happens only on explicit disposal. The finally block runs base.Dispose even if
        /// the clearing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ConnectionPort = null;
                    ScreenId = null;
                    ProtocolUdp = null;
                    ProtocolTcp = null;
                    IsUdpExpectingToReceiveDle = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
