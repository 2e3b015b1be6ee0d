using System;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Describes behaviour for types that provide state validation.
   /// </summary>
   public interface IValidatesState
   {
      /// <summary>
      /// Indicates whether this instance, or the device which exposes it, is considered valid.
      /// </summary>
      bool IsValid
      {
         get;
      }

      /// <summary>
      /// Gets a value indicating whether validation is currently in progress.
      /// </summary>
      bool ValidationInProgress
      {
         get;
      }

      /// <summary>
      /// Instructs the receiver to validate its state.
      /// </summary>
      /// <param name="forceValidate">If true, validates unconditionally.</param>
      /// <returns>True if validation is in progress (initiated as a result of this call, or previously),
      /// otherwise false.</returns>
      bool Validate(bool forceValidate = false);

      /// <summary>
      /// Instructs the receiver to invalidate its state.
      /// </summary>
      /// <returns>False if this instance fails to invalidate, otherwise true.</returns>
      bool Invalidate();

      /// <summary>
      /// Event triggers when <see cref="IsValid"/> changes.
      /// </summary>
      event EventHandler IsValidChanged;
   }
}
