using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    /// <summary>
    /// Sends a <see cref="TextValueEventArgs" /> containing the <see cref="Card" />'s
    /// name to its displays every time that its name changes.
    /// </summary>
    public class HardwareComponentNameAssignerFunction : StringDisplayAssignerFunction
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="HardwareComponentNameAssignerFunction" />
        /// class for the specified <see cref="Card" />.
        /// </summary>
        /// <param name="functionId">The function identifier.</param>
        /// <param name="hardwareObject">The hardware object.</param>
        public HardwareComponentNameAssignerFunction(FunctionId functionId, Card hardwareObject)
            : base(functionId, new TextValueEventArgs(hardwareObject.Name), null)
        {
            hardwareObject.NameChanged += TextElementNameChanged;
        }

        private void TextElementNameChanged(object sender, NameChangedEventArgs e)
        {
            SendToDisplays(new TextValueEventArgs(e.NewName));
        }

        /// <summary>
        /// Left empty on purpose: the name is output only, so input from the surface is ignored.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
