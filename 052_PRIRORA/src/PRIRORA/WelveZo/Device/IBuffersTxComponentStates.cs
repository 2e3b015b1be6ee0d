using WelveZo.Device;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Defines the transmit buffering behaviour of a device.
   /// </summary>
   public interface IBuffersTxComponentStates
   {
      /// <summary>
      /// Gets a value indicating whether this device is currently buffering transmitted instructions.
      /// </summary>
      bool IsBuffering
      {
         get;
      }

      /// <summary>
      /// Begin buffering transmitted instructions.
      /// </summary>
      /// <param name="token">Object unique to each transmitter.</param>
      /// <returns>True if buffering has been set to <c>true</c>; otherwise, false (insufficient tokens).</returns>
      bool StartBuffering(object token);

      /// <summary>
      /// Stop buffering transmitted instructions.
      /// </summary>
      /// <param name="token">Object unique to each transmitter.</param>
      /// <returns>True if buffering has been set to <c>false</c>; otherwise, false (tokens outstanding).</returns>
      bool StopBuffering(object token);

      /// <summary>
      /// Tells the implementation whether or not to buffer ’auto-validate’ messages.
      /// </summary>
      /// <param name="autoValidate">False if client is to buffer auto-validate messages, otherwise true.</param>
      void SetAutoValidateDevice(bool autoValidate);
   }
}
