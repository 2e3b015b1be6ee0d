namespace PRIRORA.NetworkTypes
{
    public static class ServerLocationEx
    {
        /// <summary>The value's name alone, without the enum type's name.</summary>
        public static string ShortEnumName(this ServerLocation location)
        {
            return location.ToString();
        }
    }
}
