namespace BroadcastAppManager
{
    using PRIRORA.AssignerLib;

    /// <summary>
    /// Built by BroadcastAppManagerApp.CreateAssigner; the same fixed base arguments are used for every
    /// instance.
    /// </summary>
    internal class BroadcastAppManagerAssigner : LocalAssigner
    {
        public BroadcastAppManagerAssigner()
            : base(4, 4, null)
        {
        }
    }
}
