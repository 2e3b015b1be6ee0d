using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade.ConMon;
using WelveZo.Device;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Provides messaging support for the PRIRORA.Con.Mon libraries.
   /// </summary>
   public sealed class PriroraConMonMessagingGateway : ConMonMessagingGateway<DevicesController>
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="PriroraConMonMessagingGateway"/> class.
      /// </summary>
      public PriroraConMonMessagingGateway()
      {
         // The subscription lives as long as the MessageHandler singleton, and no shown code ever
         // removes it, so this instance stays reachable through that handler.
         MessageHandler.Instance.ReceivedInstruction += HandleReceivedInstruction;
      }

      /// <summary>
      /// Gets the device, if known to this gateway, for the specified Dante device.
      /// </summary>
      /// <param name="browsingDevice">Dante device of interest.</param>
      /// <returns>Device known to this gateway, or <c>null</c>.</returns>
      public PriroraConMonDevice GetDevice(DanteFacade.Browsing.Device browsingDevice)
      {
         // A device whose id cannot be read is treated as unknown, and null is returned rather
         // than an exception.
         var id = browsingDevice.SafelyGetDeviceId();
         if (id == null)
         {
            return null;
         }

         // Only PriroraConMonDevice entries count; when the registry returns null or no matching
         // entry, the result is null.
         return DeviceRegistry.Instance.GetDevices(id)?.OfType<PriroraConMonDevice>().FirstOrDefault();
      }

      /// <summary>
      /// Handles a change of validation state reported by the state of a device.
      /// </summary>
      /// <param name="sender">State of the device whose validation changed.</param>
      /// <param name="e">Ignored.</param>
      private void HandleDeviceStateIsValidChanged(object sender, EventArgs e)
      {
         // The sender is cast directly, so a sender of any other type throws InvalidCastException
         // inside the event raise.
         var device = FindDeviceByState((DeviceStateValidator)sender);
         // A state that no registered device owns any more, for example after the device was
         // removed from the registry, raises nothing.
         if (device != null)
         {
            OnDeviceValidationStateChanged(new PriroraConMonDeviceEventArgs(device));
         }
      }

      /// <summary>
      /// Subscribe to new instructions.
      /// </summary>
      /// <param name="sender">Sender of event.</param>
      /// <param name="e">The instruction.</param>
      private void HandleReceivedInstruction(object sender, InstructionEventArgs e)
      {
         // Responses and other directions are dropped here, so only incoming requests ever reach a
         // device.
         if (e.Direction == ChannelDirection.Request)
         {
            ProcessInstruction(e);
         }
      }

      /// <summary>
      /// Process received instructions.
      /// </summary>
      /// <param name="instructionArgs">Arguments containing the received instruction, it's direction and any parse errors.</param>
      private void ProcessInstruction(InstructionEventArgs instructionArgs)
      {
         PriroraAssert.Assert(instructionArgs != null);

         //
         // We are only interested in the instructions that this device cares about...
         //
         switch (instructionArgs.ChannelType)
         {
            // Only the three signal-filter channel types are forwarded; every other channel type
            // is silently ignored.
            case ChannelType.SignalFilterActive:
            case ChannelType.DanteSignalFilterType:
            case ChannelType.DanteSignalFilterHighPassFrequency:
               ForwardMonitoringInstruction(instructionArgs.Instruction);
               break;
         }
      }

      /// <summary>
      /// Pass received instructions to all known Dante devices with the specified device id.
      /// </summary>
      /// <remarks>
      /// There should only be one device found for the specified device id, but we handle the case where no devices are found.
      /// </remarks>
      /// <param name="instruction">Instruction to handle.</param>
      private void ForwardMonitoringInstruction(Instruction instruction)
      {
         PriroraAssert.Assert(instruction != null);

         // First, retrieve all ConMonDevices with the specified DeviceId...
         var deviceId = instruction.DeviceId;

         PriroraConMonDevice[] foundDevices;

         // Only the registry lookup runs under the lock; the devices are called after it is
         // released, so CheckMethod never runs while m_lock is held.
         lock (m_lock)
         {
            // The lookup is copied into an array so the loop below iterates a snapshot that later
            // registry changes cannot alter.
            foundDevices = DeviceRegistry.Instance.GetDevices(deviceId)?.OfType<PriroraConMonDevice>().ToArray();
            // Both a null lookup and an empty one count as no target; a warning is traced and the
            // instruction is dropped.
            if (foundDevices == null || !foundDevices.Any())
            {
               TraceEvent(TraceEventType.Warning, $"{nameof(PriroraConMonMessagingGateway)}.{nameof(ForwardMonitoringInstruction)}({deviceId}): no known device to forward instruction to.");
               return;
            }
         }

         // Now, pass the instruction to all known Dante Prirora devices...
         foreach (var conMonDevice in foundDevices)
         {
            TraceEvent(TraceEventType.Verbose, $"{nameof(PriroraConMonMessagingGateway)}.{nameof(ForwardMonitoringInstruction)}({deviceId}): forwarding instruction to {conMonDevice}.");
            // When several devices share the id, each receives the same instruction object in
            // registry order.
            conMonDevice.ProcessResponse(instruction);
         }
      }

      /// <summary>
      /// Returns the first device known to this instance whose state is the specified state.
      /// </summary>
      /// <param name="state">State to look for.</param>
      private PriroraConMonDevice FindDeviceByState(DeviceStateValidator state)
      {
         PriroraAssert.Assert(state != null);

         // Matching is by reference, so an equal but distinct state object never matches; when no
         // device owns the state the result is null.
         return DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>().FirstOrDefault(device => ReferenceEquals(device.State, state));
      }

      /// <summary>
      /// Builds the ConMonDeviceController, passing in the client.
      /// </summary>
      /// <param name="conMonClient">To pass to the controller.</param>
      /// <returns>A new device controller.</returns>
      protected override DevicesController BuildDeviceController(PRIRORA.DanteDotNet.ConMon.Client conMonClient)
      {
         PriroraAssert.Assert(conMonClient != null);

         return new DevicesController(conMonClient);
      }

      /// <summary>
      /// Creates a device that is specific to this library.
      /// </summary>
      /// <param name="constructionArguments">To be passed to the device.</param>
      /// <param name="deviceController">ConMon device controller.</param>
      /// <returns>A handle to the new ConMon device.</returns>
      protected override ConMonDevice BuildConMonDevice(DeviceConstructionArguments constructionArguments, DevicesController deviceController)
      {
         PriroraAssert.Assert(deviceController != null);

         // The "as" cast passes null to the device when the arguments are not
         // PriroraDeviceConstructionArguments.
         return new PriroraConMonDevice(constructionArguments as PriroraDeviceConstructionArguments, deviceController);
      }

      /// <summary>
      /// Subscribe to notifications of device being built.
      /// </summary>
      /// <param name="conMonDevice">Built device to interrogate.</param>
      protected override void HandleDeviceBuilt(ConMonDevice conMonDevice)
      {
         PriroraAssert.Assert(conMonDevice is PriroraConMonDevice);

         var ucMonDevice = (PriroraConMonDevice)conMonDevice;

         // This must be paired with the unsubscription in HandleDeviceDestroyed; otherwise a
         // destroyed device's state keeps raising events into this gateway.
         ucMonDevice.State.IsValidChanged += HandleDeviceStateIsValidChanged;
      }

      /// <summary>
      /// Unsubscribe to notifications of device being destroyed.
      /// </summary>
      /// <param name="conMonDevice">Destroyed device to interrogate.</param>
      protected override void HandleDeviceDestroyed(ConMonDevice conMonDevice)
      {
         PriroraAssert.Assert(conMonDevice is PriroraConMonDevice);

         var ucMonDevice = (PriroraConMonDevice)conMonDevice;

         ucMonDevice.State.IsValidChanged -= HandleDeviceStateIsValidChanged;
      }

      #region DeviceValidationStateChanged

      /// <summary>
      /// Raised when the <see cref="IValidatesState.IsValid"/> property changes value for any PRIRORA.Con.Mon ConMonDevice instance.
      /// </summary>
      public event EventHandler<PriroraConMonDeviceEventArgs> DeviceValidationStateChanged;

      /// <summary>
      /// Invokes handlers subscribed to <see cref="DeviceValidationStateChanged"/>.
      /// </summary>
      /// <param name="e">To pass to subscribed handlers.</param>
      private void OnDeviceValidationStateChanged(PriroraConMonDeviceEventArgs e)
      {
         // The handler is read once by the null-conditional call, so an unsubscribe racing this
         // call cannot cause a NullReferenceException.
         DeviceValidationStateChanged?.Invoke(this, e);
      }

      #endregion
   }
}
