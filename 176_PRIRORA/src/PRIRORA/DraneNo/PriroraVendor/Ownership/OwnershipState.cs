namespace PRIRORA.DraneNo.PriroraVendor.Ownership
{
    /// <summary>
    /// The ownership of a device domain as this host sees it: no owner, owned by this host, owned
    /// by another host, or an owner that could not be read (178's LocalOwnershipStateDeviceParameter
    /// reads an empty owner back as <see cref="Error"/>).
    /// </summary>
    public enum OwnershipState
    {
        NotOwned,
        Mine,
        OwnedByOther,
        Error,
        /// <summary>This host is giving its ownership up (183's OwnershipActionLabelViewModel labels it "Release").</summary>
        Releasing,
    }
}
