namespace PRIRORA.NetworkTypes
{
    public static class ComponentTypeEx
    {
        /// <summary>The value's name alone, without the enum type's name.</summary>
        public static string ShortEnumName(this ComponentType type)
        {
            return type.ToString();
        }
    }
}
