namespace BroadcastAppManager
{
    using PRIRORA.AssignerLib;

    /// <summary>
    /// Built by AssistantDictionary.CreateAssigner; the same fixed base arguments are used for every
    /// instance.
    /// </summary>
    internal class TreeNodeSite : LocalAssigner
    {
        public TreeNodeSite()
            : base(4, 4, null)
        {
        }
    }
}
