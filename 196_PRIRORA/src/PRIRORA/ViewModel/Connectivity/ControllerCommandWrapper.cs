/*
 * Pairs a tablet connection command with the name shown for it and an aux index. All three are
 * fixed once constructed.
 */
using PRIRORA.NetworkTypes.TabletBridge;

namespace PRIRORA.ViewModel.Connectivity
{
  public class ControllerCommandWrapper
  {
    private TabletConnectionCommand _clientCommand;
    private string _UIVisibleName;
    private int _auxIndex;

    public ControllerCommandWrapper (
      TabletConnectionCommand cmd, 
      string name, 
      int auxIndex)
    {
      ClientCommand = cmd;
      UIVisibleName = name;
      AuxIndex = auxIndex;
    }

    /// <summary>
    /// Without a name or index, the name is the command's enum text and AuxIndex is -1.
    /// </summary>
    public ControllerCommandWrapper (TabletConnectionCommand cmd)
    {
      ClientCommand = cmd;
      UIVisibleName = cmd.ToString();
      AuxIndex = -1;
    }

    public TabletConnectionCommand ClientCommand
    {
      get { return _clientCommand; }
      private set { _clientCommand = value; }
    }

    public string UIVisibleName
    {
      get { return _UIVisibleName; }
      private set { _UIVisibleName = value; }
    }

    public int AuxIndex
    {
      get { return _auxIndex; }
      private set { _auxIndex = value; }
    }
  }
}
