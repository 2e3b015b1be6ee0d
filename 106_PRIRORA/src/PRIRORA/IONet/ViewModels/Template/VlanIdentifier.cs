namespace PRIRORA.IONet.ViewModels.Template
{
    /// <summary>
    /// A VLAN that a device's management port may be put on, by its number (the VLANs the setup menu's engine IO page,
    /// 150, lists for choice).
    /// </summary>
    public class VlanIdentifier
    {
        public VlanIdentifier(int number)
        {
            Number = number;
        }

        public int Number { get; }

        public override string ToString()
        {
            return Number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
