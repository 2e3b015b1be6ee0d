using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Makes the ids of the functions that control one range of parameters (a device, or one of
    /// its channels): each function is named after its parameter and shares the range's
    /// regularity, regular and index.
    /// </summary>
    public sealed class FunctionIdFactory
    {
        private readonly AssignerRegularity regularity;
        private readonly int regular;
        private readonly int index;

        public FunctionIdFactory(AssignerRegularity regularity, int regular, int index)
        {
            this.regularity = regularity;
            this.regular = regular;
            this.index = index;
        }

        public FunctionId Create(string name)
        {
            return new FunctionId(name, regularity, regular, index);
        }
    }
}
