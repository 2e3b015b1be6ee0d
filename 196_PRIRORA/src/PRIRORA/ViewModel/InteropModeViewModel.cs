/*
 * Exposes a single shared view model, created when the type is initialised, that tracks an interop
 * mode switch. The constructor builds an LED switch and binds it to a global "InteropMode"
 * function. Changes in LED state and input validity call UpdateModel through one handler, and so
 * do current-model changes when plus-pack models exist. UpdateModel recalculates the display flags
 * and raises a change notification for each one. In design mode the constructor stops after
 * creating the switch, so no binding or subscription happens.
 */
using System;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.Commands.Logic;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ViewModel
{
   public class InteropModeViewModel : UIFramework.ViewModel
   {
      LedSwitchAssignerControlViewModel m_InteropMode;
      Model m_Model;
      bool m_IsInteropNonPlusPack;
      bool m_IsInteropPlusPack;
      bool m_IsInteropModeOptionallyOn;
      bool m_IsInteropModeForcedOn;

      static readonly InteropModeViewModel s_instance = new InteropModeViewModel();
      public static InteropModeViewModel Instance { get { return s_instance; } }

      public LedSwitchAssignerControlViewModel InteropMode
      {
         get { return m_InteropMode; }
         private set { m_InteropMode = value; }
      }

      public Model CurrentModel
      {
         get { return m_Model; }
         private set { m_Model = value; }
      }

      public bool IsInteropNonPlusPack
      {
         get { return m_IsInteropNonPlusPack; }
         private set { m_IsInteropNonPlusPack = value; }
      }

      public bool IsInteropPlusPack
      {
         get { return m_IsInteropPlusPack; }
         private set { m_IsInteropPlusPack = value; }
      }

      public bool IsInteropModeOptionallyOn
      {
         get { return m_IsInteropModeOptionallyOn; }
         private set { m_IsInteropModeOptionallyOn = value; }
      }

      public bool IsInteropModeForcedOn
      {
         get { return m_IsInteropModeForcedOn; }
         private set { m_IsInteropModeForcedOn = value; }
      }

      public InteropModeViewModel()
      {
         InteropMode = new LedSwitchAssignerControlViewModel();

         // Returning here leaves InteropMode created but unbound, which gives design tools a
         // non-null object without assigner access.
         if (UtilsLib.Platform.ProcessUtil.IsInDesignMode) return;

         InteropMode.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.ReadWrite | AssignerRegularity.FpSurface }, "InteropMode");
         // The function is global with index arguments 0, 0, so every instance binds the switch to
         // the same function.
         InteropMode.AssignControlToFunction(new NetworkFunctionId("InteropMode", AssignerRegularity.ReadWrite | AssignerRegularity.System, 0, 0, AssignerFunctionLocation.Global));
         InteropMode.BoolLedStateChanged += OnInteropModeChanged;
         InteropMode.InputValidityChanged += OnInteropModeChanged;

         // The model subscription is made only when plus-pack models exist, matching the guard in
         // UpdateModel.
         if (Options.Options.HasPlusPackModels)
         {
            SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.ValueChanged += OnInteropModeChanged;
         }
      }

      void UpdateModel()
      {
         if (Options.Options.HasPlusPackModels)
         {
            CurrentModel = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            OnPropertyChanged(nameof(CurrentModel));

            // The plus-pack flags can be true only while the LED is off. For example, with the LED
            // off and a model for which ShouldDisplayGrayPlusPack is true, IsInteropNonPlusPack
            // becomes true; with the LED on, both flags are false.
            IsInteropNonPlusPack = !InteropMode.BoolLedState && CurrentModel.ShouldDisplayGrayPlusPack();
            IsInteropPlusPack = !InteropMode.BoolLedState && CurrentModel.ShouldDisplayGreenPlusPack();
            OnPropertyChanged(nameof(IsInteropNonPlusPack));
            OnPropertyChanged(nameof(IsInteropPlusPack));
         }

         // The two flags cannot both be true. With the LED on and InputValid Optional, only
         // IsInteropModeOptionallyOn is true; with Required, only IsInteropModeForcedOn is true;
         // with the LED off, both are false.
         IsInteropModeOptionallyOn = InteropMode.BoolLedState && InteropMode.InputValid == InputValidity.Optional;
         IsInteropModeForcedOn = InteropMode.BoolLedState && InteropMode.InputValid == InputValidity.Required;
         OnPropertyChanged(nameof(IsInteropModeForcedOn));
         OnPropertyChanged(nameof(IsInteropModeOptionallyOn));
      }

      /// <summary>
      /// One handler serves the LED state, input validity and model events and ignores sender and
      /// arguments, so every event triggers a full recalculation.
      /// </summary>
      void OnInteropModeChanged(object sender, EventArgs e)
      {
         UpdateModel();
      }
   }
}
