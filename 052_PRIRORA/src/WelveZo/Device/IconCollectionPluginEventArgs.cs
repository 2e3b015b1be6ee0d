/*
 * Abstract base implementing IBuffersTxComponentStates where only IsBuffering is left to
 * subclasses; the explicit start, stop and auto-validate members throw NotSupportedException.
 */
namespace WelveZo.Device
{
  using System;

  using PRIRORA.WelveZo.Device;

  internal abstract class IconCollectionPluginEventArgs : IBuffersTxComponentStates
  {
    /// <summary>
    /// The only member a subclass must supply.
    /// </summary>
    public abstract bool IsBuffering { get; }

    bool IBuffersTxComponentStates.StartBuffering(object owner)
    {
      throw new NotSupportedException();
    }

    bool IBuffersTxComponentStates.StopBuffering(object owner)
    {
      throw new NotSupportedException();
    }

    void IBuffersTxComponentStates.SetAutoValidateDevice(bool autoValidate)
    {
      throw new NotSupportedException();
    }
  }
}
