using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.ViewModels.Domains
{
    /// <summary>
    /// A domain shown in the IO management menus: an IO, a component or a device host, with the
    /// channel number it is listed under (null: none shown).
    /// </summary>
    public class IoManagementDomainViewModel : DomainViewModel
    {
        public IoManagementDomainViewModel(Domain domain, ushort? index)
            : base(domain)
        {
            Index = index;
        }

        /// <summary>
        /// The channel number the domain is listed under (a mono channel number, or a logical
        /// component's one-based number); null when none is shown.
        /// </summary>
        public ushort? Index { get; }
    }
}
