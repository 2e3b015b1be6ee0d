namespace IONet.ViewModels
{
    /// <summary>
    /// A domain with its position in the sequence it was taken from (the pairs an ordered address
    /// set is keyed from).
    /// </summary>
    internal struct IndexedDomain<TIndex, TDomain>
    {
        public readonly TIndex index;
        public readonly TDomain domain;

        public IndexedDomain(TIndex index, TDomain domain)
        {
            this.index = index;
            this.domain = domain;
        }
    }
}
