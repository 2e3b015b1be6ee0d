namespace PRIRORA.IONet.Labelling
{
    /// <summary>
    /// The labelling systems the network keeps apart: each holds its own labels, numbered by
    /// label id.
    /// </summary>
    public enum LabellingSystemId
    {
        Default,
        Client,
        Builtin,
        NetselfAssociate,
        NetworkGraph,
        Tsl,
    }
}
