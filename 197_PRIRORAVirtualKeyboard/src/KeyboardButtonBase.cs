/*
 * Holds the values that identify a network function and turns them into a NetworkFunctionId, and
 * defines the abstract keyboard button whose every click calls SendKey.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.WpfCustomControls;
using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    public class AssignerFunctionSpecifier
    {
        public AssignerFunctionLocation FuncLocation { get; set; }
        public AssignerRegularity FuncRegularity { get; set; }

        public int FuncRegular { get; set; }
        public int FuncIndex { get; set; }
        public string FuncName { get; set; }

        public NetworkFunctionId ToNetworkFunctionId()
        {
            // The constructor takes name, regularity, regular, index, location, an order that
            // differs from the properties above.
            return new NetworkFunctionId(FuncName, FuncRegularity, FuncRegular, FuncIndex, FuncLocation);
        }
    }

    public abstract class KeyboardButtonBase : PriroraButton
    {
        public abstract void SendKey();

        protected KeyboardButtonBase()
        {
            // Attached once per instance here, so subclasses only implement SendKey.
            Click += (sender, args) => SendKey();
        }
    }
}
