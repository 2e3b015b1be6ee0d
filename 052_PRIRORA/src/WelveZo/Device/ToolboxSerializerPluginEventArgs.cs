/*
 * Abstract base implementing ILooksUpComponents: component lookup, by dictionary or by id, throws
 * NotSupportedException, while the validated contract version and composition flag are left to
 * subclasses.
 */
namespace WelveZo.Device
{
  using System;
  using System.Collections.Generic;

  using PRIRORA.WelveZo;
  using PRIRORA.WelveZo.Device;

  internal abstract class ToolboxSerializerPluginEventArgs : ILooksUpComponents
  {
    /// <summary>
    /// Throws on every read, directly or through the interface.
    /// </summary>
    public Dictionary<ComponentId, PriroraConMonDeviceComponent> ComponentsById
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    PriroraConMonDeviceComponent ILooksUpComponents.GetComponent(ComponentId componentId)
    {
      throw new NotSupportedException();
    }

    public abstract PRIRORA.WelveZo.Version? ValidatedDeviceContractVersion { get; }

    public abstract bool IsComposed { get; }
  }
}
