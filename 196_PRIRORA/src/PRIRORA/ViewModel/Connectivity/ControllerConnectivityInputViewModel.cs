/*
 * Exposes one command that, when executed with a TabletDataValueEventArgs, records it as
 * InputValue and sends it through the bound assigner control.
 */
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes.TabletBridge;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Connectivity
{
  public class ControllerConnectivityInputViewModel : AssignerControlViewModel
  {
    private TabletDataValueEventArgs _inputValue;
    private ICommand _inputCommand;

    public ControllerConnectivityInputViewModel ()
    {
      InputCommand = new SimpleCommand { ExecuteDelegate = ViewIcon };
    }

    public TabletDataValueEventArgs InputValue
    {
      get { return _inputValue; }
      set
      {
        // Equal values are dropped, so no redundant change notification is raised.
        if (object.Equals (value, _inputValue))
          return;
        _inputValue = value;
        OnPropertyChanged ("InputValue");
      }
    }

    public ICommand InputCommand
    {
      get { return _inputCommand; }
      protected set { _inputCommand = value; }
    }

    private void ViewIcon (object o)
    {
      // Until an assigner control is bound, executing the command does nothing and does not store
      // the value. A parameter of another type makes the cast throw.
      if (EventAssignerControl != null)
      {
        InputValue = (TabletDataValueEventArgs) o;
        EventAssignerControl.Send (InputValue);
      }
    }
  }
}
