/*
 * Publishes the names of the routes at DSP source and destination route points as assigner
 * functions that displays can show. The constructor builds one name function per listed route
 * point, keyed by that point. Register calls tie a live routable and index to one of those points
 * and hand the routable to a refresher. When routes are reported for a registered routable, the
 * matching handler clears that route point's functions on every server in the context's Slaves,
 * sends the slaves names by component, then sends the full labelled list through its own function.
 * Channel name functions exist only when channel input route points are passed, and are used only
 * when the channel name option is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
  /// <summary>
  /// Class to encapsulate the construction, and broadcasting DSP route names
  /// to attached DSP configuration interfaces.
  /// </summary>
  public class RoutedDomainNamesServer
  {
    /// <summary>
    /// Supplies the peer servers that receive per-component names, and the id builder through which
    /// every name function is created.
    /// </summary>
    public /*for unit test*/ interface IContext
    {
      /// <summary>
      /// Order matters: the slave at position n receives the names for component n+1 of a route
      /// point.
      /// </summary>
      IEnumerable<RoutedDomainNamesServer> Slaves { get; }

      /// <summary>
      /// Builds function id
      /// </summary>
      /// <param name="functionName">name</param>
      /// <param name="index">index</param>
      /// <returns>unique id of the function.</returns>
      FunctionId BuildFunctionId(string functionName, int index);
    }

    /// <summary>
    /// Appended to a route point's name to form its function name. For example, a point named "Mix"
    /// with index 2 gives BuildFunctionId("Mix Route Names", 2).
    /// </summary>
    public const string FunctionNameSuffix = " Route Names";
    public const string ChannelInputFunctionNameSuffix = " Route Channel Names";

    // one new function for each route point
    private readonly SourceRouteNames        sourceRouteNames;
    private readonly DestRouteNames          destRouteNames;

    /// <param name="sourceRoutePoints">live source routable IO points</param>
    /// <param name="destRoutePoints">live dest routable IO points</param>
    public RoutedDomainNamesServer(IContext context, IEnumerable<NamedRoutePoint> sourceRoutePoints, IEnumerable<NamedRoutePoint> destRoutePoints,
                                   IEnumerable<NamedRoutePoint> channelInputDestRoutePoints = null)
    {
      // Each handler keeps its own function tables. Other servers reach these handlers through the
      // private fields when this server acts as their slave.
      sourceRouteNames = new SourceRouteNames(context, sourceRoutePoints);
      destRouteNames  = new DestRouteNames(context, destRoutePoints, channelInputDestRoutePoints);
    }

    /// <summary>
    /// Register a source for configuration broadcasting.
    /// </summary>
    /// <param name="dspSource">live source routeable</param> 
    /// <param name="index">zero based index</param> 
    public void RegisterRoutingSource(IDspSource dspSource, int index = 0)
    {
      sourceRouteNames.RegisterRoutingSource(dspSource, index);
    }

    /// <summary>
    /// Register a destination for configuration broadcasting.
    /// </summary>
    /// <param name="dspDest">live dest routeable</param> 
    /// <param name="index">zero based index</param> 
    public void RegisterRoutingDest(IDspDest dspDest, int index = 0)
    {
      destRouteNames.RegisterRoutingDest(dspDest, index);
    }

    /// <summary>
    /// Shared by both handlers, for verbose route reports and for the warning about a missing
    /// physical domain.
    /// </summary>
    private static readonly SeverityTraceSource trace = new SeverityTraceSource("ConsoleRouting.RemoteClientSupport.RoutedDomainNamesServer", SourceLevels.Information);
    private static Dictionary<NamedRoutePoint, DomainNamesAssignerFunction> BuildRouteNameFunctions(IContext context, IEnumerable<NamedRoutePoint> routePoints)
    {
      // The factory holds the context so that its Create method can be passed to ToDictionary as
      // the value selector. A repeated route point makes ToDictionary throw.
      RouteNameFunctionFactory     factory = new RouteNameFunctionFactory { context = context };
      return routePoints.ToDictionary(re => re, factory.Create);
    }

    private static Dictionary<NamedRoutePoint, IoPhysicalDeviceNameAssignerFunction> BuildChannelNameFunctions(IContext context, IEnumerable<NamedRoutePoint> routePoints)
    {
      ChannelNameFunctionFactory factory = new ChannelNameFunctionFactory { context = context };
      return routePoints.ToDictionary(re => re, factory.Create);
    }

    /// <summary>
    /// Owns the name functions for source route points and turns each source route report into a
    /// combined list plus per-leg lists.
    /// </summary>
    private class SourceRouteNames: DspSourceRouteNamesRefresher.IHandler
    {
      private readonly IContext context;
      private readonly Dictionary<NamedRoutePoint, DomainNamesAssignerFunction> functions;

      /// <summary>
      /// Maps each registered live source to the route point it was registered with. It is written
      /// under its own lock.
      /// </summary>
      private readonly Dictionary<IDspSource, NamedRoutePoint> registeredSources = new Dictionary<IDspSource, NamedRoutePoint>();

      /// <summary>
      /// Receives this handler through its IHandler interface; sources are handed to it only after
      /// they are recorded here.
      /// </summary>
      private readonly DspSourceRouteNamesRefresher refresher;

      public SourceRouteNames(IContext context, IEnumerable<NamedRoutePoint> routePoints)
      {
        this.context = context;
        functions = RoutedDomainNamesServer.BuildRouteNameFunctions(this.context, routePoints);
        refresher = new DspSourceRouteNamesRefresher(this);
      }

      public void RegisterRoutingSource(IDspSource dspSource, int index)
      {
        lock (registeredSources)
        {
          NamedRoutePoint    routePoint = NamedRoutePoint.BuildFromRoutable(dspSource, index);
          // Only route points passed to the constructor can be registered; any other source and
          // index pair throws before anything is recorded.
          if (!functions.ContainsKey(routePoint))
          {
            throw new ArgumentException("Invalid source and index", "dspSource");
          }
          // Add throws if the same source is registered twice.
          registeredSources.Add(dspSource, routePoint);
        }
        // Called outside the lock and after the mapping exists, so route reports for this source
        // can find its route point.
        refresher.RegisterRoutingSource(dspSource);
      }

      private DomainNamesAssignerFunction GetFunction(NamedRoutePoint routePoint)
      {
        if (!functions.TryGetValue(routePoint, out DomainNamesAssignerFunction function))
        {
          return null;
        }
        return function;
      }

      /// <summary>
      /// A report with no routable, or for a source that was never registered, throws
      /// ArgumentException.
      /// </summary>
      public void ProcessDspSourceRoutes(RoutesEventArgs<IDspSource> e)
      {
        IDspSource    routableSrc = e.Routable;
        if (routableSrc == null)
        {
          throw new ArgumentException("DSP source is null", "e");
        }
        if (!registeredSources.TryGetValue(routableSrc, out NamedRoutePoint routePoint))
        {
          throw new ArgumentException("Unknown source", "e");
        }

        trace.TraceEvent(TraceEventType.Verbose, 0, "ReportRoutesFromSource {0}", routableSrc);

        // The source handler of each slave; slave n is fed leg n of this route point.
        SourceRouteNames[] slaves = context.Slaves.Select(i => i.sourceRouteNames).ToArray();
        // ClearNames is applied to every slave's function for this route point before any new
        // names are sent. GetFunction gives null for a slave that has no such function.
        slaves.Select(m => m.GetFunction(routePoint)).ClearNames();

        List<string>    names          = new List<string>();
        // One empty list per leg, keyed 0 to NumLegs-1, so a leg with no routes still sends an
        // empty list to its slave.
        Dictionary<int, List<string>> legNames = Enumerable.Range(0, routableSrc.NumLegs()).ToDictionary(index => index, i => new List<string>());
        // Ordering by source component keeps the combined list in leg order. For example, with two
        // legs and routes from components 1, 2 and 3, names holds three entries. legNames gets
        // [name1] at key 0 and [name2] at key 1, and component 3 (key 2) is left out of the
        // per-leg lists.
        foreach (Route route in e.Routes.OrderBy(route => route.Source.Address.Component))
        {
          ushort                 srcComponent  = route.Source.Address.Component;
          DomainDisplayName      destName      = DomainDisplayNameGenerator.BuildPhysicalDomainName(route.Destination.Address);
          string                 routeName     = destName != null ? destName.DisplayDomainName() : string.Empty; // blank name is better than no name
          // The combined list carries the routable's component label; the per-leg lists hold only
          // the bare route name.
          names.Add(routableSrc.GetFormatLabelledRouteNameString(srcComponent, routeName));

          int                    index         = srcComponent - 1;
          if (legNames.ContainsKey(index))
          {
            legNames[index].Add(routeName);
          }
        }

        // Legs beyond the number of slaves are not sent anywhere, and a slave without a function
        // for this route point is skipped.
        foreach (KeyValuePair<int, List<string>> keyValuePair in legNames)
        {
          int                        index = keyValuePair.Key;
          if (slaves.Length > index)
          {
            DomainNamesAssignerFunction f = slaves[index].GetFunction(routePoint);
            f?.SendToDisplays(new StringListValueEventArgs(keyValuePair.Value));
          }
        }

        // The own function gets the combined list last, after all slaves have been updated.
        DomainNamesAssignerFunction function = GetFunction(routePoint);
        function?.SendToDisplays(new StringListValueEventArgs(names));
      }
    }

    /// <summary>
    /// Follows the same scheme as SourceRouteNames from the destination side: each route is named
    /// by its source address, and channel name details are sent when the option is set.
    /// </summary>
    private class DestRouteNames : DspDestRouteNamesRefresher.IHandler
    {
      private readonly IContext context;
      private readonly Dictionary<NamedRoutePoint, DomainNamesAssignerFunction> functions;
      /// <summary>
      /// Null unless channel route points were given; in that case GetChannelFunction returns null
      /// for every point.
      /// </summary>
      private readonly Dictionary<NamedRoutePoint, IoPhysicalDeviceNameAssignerFunction> channelFunctions;

      private readonly Dictionary<IDspDest, NamedRoutePoint> registeredDests = new Dictionary<IDspDest, NamedRoutePoint>();
      private readonly DspDestRouteNamesRefresher refresher;

      public DestRouteNames(IContext context, IEnumerable<NamedRoutePoint> routePoints, IEnumerable<NamedRoutePoint> channelRoutePoints = null)
      {
        this.context = context;
        functions = RoutedDomainNamesServer.BuildRouteNameFunctions(this.context, routePoints);
        if (channelRoutePoints != null)
        {
          channelFunctions = RoutedDomainNamesServer.BuildChannelNameFunctions(this.context, channelRoutePoints);
        }
        refresher = new DspDestRouteNamesRefresher(this);
      }

      public void RegisterRoutingDest(IDspDest dspDest, int index = 0)
      {
        lock (registeredDests)
        {
          NamedRoutePoint    routePoint = NamedRoutePoint.BuildFromRoutable(dspDest, index);
          if (!functions.ContainsKey(routePoint))
          {
            throw new ArgumentException("Invalid dest and index", "dspDest");
          }
          registeredDests.Add(dspDest, routePoint);
        }
        refresher.RegisterRoutingDest(dspDest);
      }

      private DomainNamesAssignerFunction GetFunction(NamedRoutePoint routePoint)
      {
        if (!functions.TryGetValue(routePoint, out DomainNamesAssignerFunction function))
        {
          return null;
        }
        return function;
      }

      private IoPhysicalDeviceNameAssignerFunction GetChannelFunction(NamedRoutePoint routePoint)
      {
        IoPhysicalDeviceNameAssignerFunction function = null;
        // With no channel table the conditional call is skipped and function stays null.
        channelFunctions?.TryGetValue(routePoint, out function);
        return function;
      }

      public void ProcessDspDestRoutes(RoutesEventArgs<IDspDest> e)
      {
        IDspDest       routableDest = e.Routable;
        if (routableDest == null)
        {
          throw new ArgumentException("DSP dest is null", "e");
        }
        if (!registeredDests.TryGetValue(routableDest, out NamedRoutePoint routePoint))
        {
          throw new ArgumentException("Unknown dest", "e");
        }

        trace.TraceEvent(TraceEventType.Verbose, 0, "ReportRoutesFromSource {0}", routableDest);
        // Unlike the source side, slaves here get one name per route, sent inside the loop, so
        // slave n hears only from routes into component n+1.
        DestRouteNames[] slaves = context.Slaves.Select(i => i.destRouteNames).ToArray();
        slaves.Select(m => m.GetFunction(routePoint)).ClearNames();
        DestRouteNames[] slavesChannel = null;
        if (Options.Options.HasChannelNameOptionSetting)
        {
          if (routePoint.RoutingPoint == NetworkTypes.RoutingAssignerArgs.RoutingPoint.InputDest 
              || routePoint.RoutingPoint == NetworkTypes.RoutingAssignerArgs.RoutingPoint.InsertOutput)
          {
            slavesChannel = context.Slaves.Select(i => i.destRouteNames).ToArray();
            slavesChannel.Select(m => m.GetChannelFunction(routePoint)).ClearNames();
          }
        }

        List<string>    names          = new List<string>();
        // Filled only when the channel name option is set. Each entry pairs the physical, logical
        // and inherited label names of the route's source.
        List<DomainDisplayNames> names2 = new List<DomainDisplayNames>();
        foreach (Route route in e.Routes.OrderBy(route => route.Destination.Address.Component))
        {
          ushort destComponent     = route.Destination.Address.Component;
          DomainDisplayName destName  = DomainDisplayNameGenerator.BuildPhysicalDomainName(route.Source.Address);
          string     routeName        = destName != null ? destName.DisplayDomainName() : string.Empty; // blank name is better than no name
          names.Add(routableDest.GetFormatLabelledRouteNameString(destComponent, routeName));

          DomainDisplayNames displayNames = null;
          if (Options.Options.HasChannelNameOptionSetting)
          {
            // A missing physical name is only logged; the entry is still built with a null
            // physical name.
            if (destName == null)
            {
              trace.TraceEvent(TraceEventType.Warning, 0, string.Format("BuildPhysicalDomainName returned null, physical domain for address {0} could have been de-registered.", route.Source.Address));
            }

            displayNames = new DomainDisplayNames(destName, DomainDisplayNameGenerator.BuildLogicalDomainName(route.Source.Address), DomainDisplayNameGenerator.BuildInheritedLabelName(route.Source.Address));
            names2.Add(displayNames);
          }

          // Component 1 maps to slave 0. A component of 0 gives -1, which is not sent to any
          // slave but still appears in the combined list.
          int index = destComponent - 1;
          if (index >= 0 && slaves.Length > index)
          {
            DomainNamesAssignerFunction label = slaves[index].GetFunction(routePoint);
            label?.SendToDisplays(new StringListValueEventArgs(new List<string> {routeName}));

            if (Options.Options.HasChannelNameOptionSetting)
            {
              // slavesChannel is null unless the option is set and the route point is InputDest or
              // InsertOutput, so in every other case no channel names reach slaves.
              IoPhysicalDeviceNameAssignerFunction label2 = slavesChannel?[index].GetChannelFunction(routePoint);
              label2?.SendToDisplays(new DomainNamesValueEventArgs(new List<DomainDisplayNames> { displayNames }));
            }
          }
        }

        // After the loop, the own functions receive the combined labelled list and, when the
        // option is set, the full list of display name sets.
        DomainNamesAssignerFunction function2 = GetFunction(routePoint);
        function2?.SendToDisplays(new StringListValueEventArgs(names));
        if (Options.Options.HasChannelNameOptionSetting)
        {
          IoPhysicalDeviceNameAssignerFunction function = GetChannelFunction(routePoint);
          function?.SendToDisplays(new DomainNamesValueEventArgs(names2));
        }
      }
    }

    /// <summary>
    /// Each factory holds the context for its Create method. Both build a function whose id comes
    /// from the point's name plus a suffix, together with the point's index.
    /// </summary>
    private sealed class RouteNameFunctionFactory
    {
      public IContext context;

      internal DomainNamesAssignerFunction Create(NamedRoutePoint                       routePoint)
      {
        return new DomainNamesAssignerFunction(context.BuildFunctionId(routePoint.Name + FunctionNameSuffix, routePoint.Index));
      }
    }
    private sealed class ChannelNameFunctionFactory
    {
      public IContext context;

      internal IoPhysicalDeviceNameAssignerFunction Create(NamedRoutePoint routePoint)
      {
        return new IoPhysicalDeviceNameAssignerFunction(context.BuildFunctionId(routePoint.Name + ChannelInputFunctionNameSuffix, routePoint.Index));
      }
    }
  }
}
