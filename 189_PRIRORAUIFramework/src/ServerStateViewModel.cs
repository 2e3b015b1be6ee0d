/*
 * Combines a locally set input validity with the one inherited from the parent, so that
 * InputValidity is CompleteInput only when both are complete. Setting LocalInputValidity, or a
 * parent pushing its value into ParentInputValidity, recomputes InputValidity. A change there is
 * then pushed to each child that is itself a ServerStateViewModel, which recomputes in turn, so an
 * invalid ancestor cascades down the tree. A child added later is given the current value at once.
 */
using PRIRORA.NetworkTypes;
using System.Linq;

namespace PRIRORA.UIFramework
{
   public abstract class ServerStateViewModel : ViewModel
   {
      public InputValidity InputValidity
      {
         get
         {
            return inputValidity;
         }
         private set
         {
            // Returning early on an unchanged value also stops the cascade from re-notifying
            // children.
            if (inputValidity == value)
               return;

            inputValidity = value;
            OnPropertyChanged("InputValidity");

            // Notify children of parent input validity change
            foreach (ServerStateViewModel child in Children.OfType<ServerStateViewModel>())
               child.ParentInputValidity = value;
         }
      }

      public InputValidity LocalInputValidity
      {
         get
         {
            return localInputValidity;
         }
         set
         {
            if (localInputValidity == value)
               return;
            localInputValidity = value;
            SetInputValidity();
         }
      }

      protected ServerStateViewModel()
      {

      }

      private InputValidity ParentInputValidity
      {
         get
         {
            return parentInputValidity;
         }
         set
         {
            if (parentInputValidity == value)
               return;
            parentInputValidity = value;
            SetInputValidity();
         }
      }

      private void SetInputValidity()
      {
         // Any value other than CompleteInput, on either side, gives InvalidInput.
         InputValidity = LocalInputValidity == InputValidity.CompleteInput && ParentInputValidity == InputValidity.CompleteInput
            ? InputValidity.CompleteInput
            : InputValidity.InvalidInput;
      }

      protected sealed override void AddedChild(ViewModel vm)
      {
         base.AddedChild(vm);
         ServerStateViewModel child = vm as ServerStateViewModel;
         if (child != null)
            child.ParentInputValidity = InputValidity;
      }

      /// <summary>
      /// All three start as CompleteInput, so a view model with no parent counts as complete.
      /// </summary>
      private InputValidity localInputValidity = InputValidity.CompleteInput;
      private InputValidity parentInputValidity = InputValidity.CompleteInput;
      private InputValidity inputValidity = InputValidity.CompleteInput;
   }
}
