namespace PRIRORA.IONet
{
    public static class LayersExtensions
    {
        /// <summary>True when every bit of <paramref name="layer"/> is set in <paramref name="layers"/>.</summary>
        public static bool HasBitFlag(this Layers layers, Layers layer) => (layers & layer) == layer;
    }
}
