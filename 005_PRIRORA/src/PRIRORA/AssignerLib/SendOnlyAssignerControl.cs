/*
 * A control that never shows values and only records, on each Prepare, whether its function's
 * input validity is Enabled.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class SendOnlyAssignerControl : AssignerControl
    {
        /// <summary>
        /// False until the first Prepare; Disabled and Unknown both read as false.
        /// </summary>
        private bool _inputValid;

        public SendOnlyAssignerControl(ControlId controlId) : base(controlId)
        {
        }

        public SendOnlyAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
            : this(new ControlId(name, regularity, regular, index))
        {
        }

        public bool InputValid
        {
            get { return _inputValid; }
            private set { _inputValid = value; }
        }

        public override void Display(ValueEventArgs e)
        {
        }

        public override void Prepare(PrepareEventArgs e)
        {
            InputValid = e.InputValid == InputValidity.Enabled;
        }
    }
}
