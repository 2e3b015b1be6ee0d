using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// An AssignerControl for binding an IDisplayer.
    /// </summary>
    public class DisplayerAssignerControl : AssignerControl
    {
        private readonly IDisplayer m_displayer;

        /// <summary>
        /// Constructs Assigner Control
        /// </summary>
        public DisplayerAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IDisplayer displayer)
            : base(name, regularity, regular, index)
        {
            m_displayer = displayer;
        }

        /// <summary>
        /// Send prepare event
        /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            // The prepare event is forwarded unchanged to the wrapped displayer.
            this.m_displayer.RequestPrepare(e);
        }

        /// <summary>
        /// Send display event
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            // This forwards the value with no touch state and no elapsed-tick information.
            this.m_displayer.RequestDisplayValue(e, false, null);
        }
    }
}
