/*
 * Shows, as text, the physical source currently routed into one leg of a DSP destination, starting
 * from "No Route". The constructor works out the leg's address and subscribes to the destination's
 * input route monitor. Each RoutesChanged event picks the first route to or from that leg and
 * sends a new label only when its source address differs from the last one seen. Input sent to the
 * function is ignored.
 */
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
  /// <summary>
  /// A specialisation of AssignerFunction that follows the input route of a given
  /// (destination, destination leg) and displays a text message on routing change to indicate
  /// the physical input source (physical domain) of the route.
  /// </summary>
  public class SourceNameAssignerFunction : DisableableAssignerFunction
  {
    private const        string    NoRouteName = "No Route";
    /// <summary>
    /// FullyMasked stands for no route. currentSourceAddress starts there to match the initial "No
    /// Route" text, so a first report with no routes sends nothing.
    /// </summary>
    private static readonly Address NoSourceAddress = Address.FullyMasked;
    private readonly     Address   routeDestAddress;
    private              Address   currentSourceAddress = NoSourceAddress;

    public SourceNameAssignerFunction([NotNull] string functionName, AssignerRegularity regularity, int regular, int index, [NotNull] IDspDest routingDest, int destLeg) : 
      base(functionName, regularity, regular, index, DisplayAs.Text, new TextValueEventArgs(NoRouteName))
    {
      SetInputValidity(InputValidity.Pulse);

      Address routeDestFullyQualifiedAddress = DeviceEnvironment.Instance.Services.Get<DspIoRegistry>().Dests.GetAddress(routingDest);
      // Nesting destLeg under the destination's address yields the address of that single leg,
      // which is what routes are matched against.
      routeDestAddress = routeDestFullyQualifiedAddress.CreateNested((ushort)destLeg);

      DeviceEnvironment.Instance.Services.Get<DspSignalRouter>().GetInputRouteMonitor(routingDest).RoutesChanged += OnRoutesChanged;
    }

    protected override void Input(ValueEventArgs e)
    {}

    private void OnRoutesChanged(object sender, RoutesEventArgs<IDspDest> e)
    {
      // If several routes match, only the first one's source is shown.
      Route[]  routes         = e.Routes.ToOrFrom(routeDestAddress).ToArray();
      Address    latestSourceAddress = routes.Any() ? routes.First().Source.Address : NoSourceAddress;
      if (latestSourceAddress  != currentSourceAddress)
      {
        currentSourceAddress = latestSourceAddress;
        string            labelName;

        if (latestSourceAddress == NoSourceAddress)
        {
          labelName = NoRouteName;
        }
        else
        {
          string              physDomainName = string.Empty;
          DomainDisplayName  destName       = DomainDisplayNameGenerator.BuildPhysicalDomainName(latestSourceAddress);
          if (destName               != null)
          {
            physDomainName             = destName.DisplayDomainName();
          }
          // A source with no physical domain, or with an empty name, is shown as "No Route", while
          // currentSourceAddress still records the new address.
          labelName                  = string.IsNullOrEmpty(physDomainName) ? NoRouteName : physDomainName;
        }
        SendToDisplays(new TextValueEventArgs(labelName));
      }
    }
  }
}
