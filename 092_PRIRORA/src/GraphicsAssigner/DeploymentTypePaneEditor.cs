using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace GraphicsAssigner
{

    /// <summary>
    /// This is the control for the LED of a bank switch. It records whether the LED is lit
    /// and hands displays and prepare data on to its switch.
    /// </summary>
    internal class DeploymentTypePaneEditor : AssignerControl
    {
        private readonly ActionLoaderPaneEditor owner;

        private bool isOn;


        public DeploymentTypePaneEditor(FunctionId functionId, ActionLoaderPaneEditor owner)
            : base(functionId.Name + ".SelectMgrCtrl", functionId.Regularity, functionId.Regular, functionId.Index)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Gets and sets whether the Bank Call Button has selected colour or not. 
        /// </summary>
        public bool IsOn
        {
            get { return isOn; }
            private set { isOn = value; }
        }
        public override void Prepare(PrepareEventArgs e)
        {
            if (null != owner) owner.ConnectNetwork(e);
        }

        /// <summary>
        /// Hands the display value on to the switch
        /// </summary>
        /// <param name="e"></param>
        public override void Display(ValueEventArgs e)
        {
            if (e is LedValueEventArgs ledArgs)
            {
                var status = ledArgs.LedStatus;
                // The default enum value counts as off as well as LedStatus.Off.
                IsOn = ((status !=
                         LedStatus.Off) && (status != default(LedStatus)));
                // When lit and the manager has its own on value, that value replaces the received
                // one, so every lit switch shows the same on look.
                if (null != owner) owner.ExitOptions(IsOn && (owner.Group.Manager.OnArgs != null) ? owner.Group.Manager.OnArgs : ledArgs);
            }
        }

    }
}
