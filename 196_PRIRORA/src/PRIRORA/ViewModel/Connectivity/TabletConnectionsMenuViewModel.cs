/*
 * Builds the tablet connections menu. It owns the controller list as a child, binds that list to
 * the ControllerConnections assigner name when loaded in a scope, and decides which commands a
 * tablet status offers.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TabletBridge;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Auxes;

namespace PRIRORA.ViewModel.Connectivity
{
  public class TabletConnectionsMenuViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    private TabletControllersListViewModel _tabletControllerListVm;
    /// <summary>
    /// Static, so every instance shares it. Each construction replaces it with a new
    /// AuxAuthoriseViewModel, and the controller list reaches it through the type.
    /// </summary>
    private static AuxAuthoriseViewModel _auxOptions;

    public TabletConnectionsMenuViewModel ()
    {
      AddChildren (new UIFramework.ViewModel [] {TabletControllerListVm = new TabletControllersListViewModel ()});

      AuxOptions = new AuxAuthoriseViewModel ();
    }

    public TabletControllersListViewModel TabletControllerListVm
    {
      get { return _tabletControllerListVm; }
      private set { _tabletControllerListVm = value; }
    }

    public static AuxAuthoriseViewModel AuxOptions
    {
      get { return _auxOptions; }
      private set { _auxOptions = value; }
    }

    public void LoadInScope (AssignerScope assignerScope)
    {
      assignerScope.BuildAssignerControls (
        new Dictionary <IBuildsAssignerControl, string>
        {
          {TabletControllerListVm, "ControllerConnections"}
        });
    }

    public IEnumerable<ControllerCommandWrapper> GetClientConnectionCommands (
      TabletConnectionStatus cData)
    {
      var commands = new List<ControllerCommandWrapper> ();

      // Only ConfigSent, NeverConnected, SomeoneElsesTablet and TimedOut offer RequestConnection.
      // Any other status yields an empty list.
      if (cData == TabletConnectionStatus.ConfigSent || cData == TabletConnectionStatus.NeverConnected ||
          cData == TabletConnectionStatus.SomeoneElsesTablet ||
          cData == TabletConnectionStatus.TimedOut)
      {
        commands.Add (new ControllerCommandWrapper (TabletConnectionCommand.RequestConnection));
      }

      return commands;
    }
  }
}
