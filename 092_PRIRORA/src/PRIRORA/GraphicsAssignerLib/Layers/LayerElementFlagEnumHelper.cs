/*
 * Extension helpers that test, add and remove bits of a LayerElementFlagEnum; SetFlag and
 * RemoveFlag return a new value.
 */
namespace PRIRORA.GraphicsAssignerLib.Layers
{
  /// <summary>
  /// Methods to make using flags more concise.
  /// </summary>
  public static class LayerElementFlagEnumHelper
  {
    public static bool IsSet(this LayerElementFlagEnum layerElementFlags, LayerElementFlagEnum flags)
    {
      // True only if every bit of flags is present; if only some are, both this and IsNotSet
      // return false.
      return (layerElementFlags & flags) == flags;
    }


    public static bool IsNotSet(this LayerElementFlagEnum layerElementFlags, LayerElementFlagEnum flags)
    {
      return (layerElementFlags & flags) == 0;
    }


    public static LayerElementFlagEnum SetFlag(this LayerElementFlagEnum layerElementFlags, LayerElementFlagEnum flags)
    {
      return layerElementFlags | flags;
    }


    public static LayerElementFlagEnum RemoveFlag(this LayerElementFlagEnum layerElementFlags, LayerElementFlagEnum flags)
    {
      return layerElementFlags & ~flags;
    }
  }
}
