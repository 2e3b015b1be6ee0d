namespace PatchRouting;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

/// <summary>
/// Handles the translation of <see cref="PathQueuePaneEditor">Database Records</see> of routes
/// into <see cref="DatabaseAttributePaneEditor">route specifications</see>, and of existing routes
/// back into Database Records.
/// </summary>
internal class ToolbarInfoPaneEditor
{
   /// <summary>
   /// Resolves route destinations to and from their Database Records.
   /// </summary>
   private readonly ServerFactoryPaneEditor destinationTranslator = new MethodListPaneEditor();
   /// <summary>
   /// Every translator is tried for each source; a source is accepted only when exactly one of them
   /// resolves it, so their order never picks a winner.
   /// </summary>
   private readonly ToolboxLoaderPaneEditor[] sourceTranslators =
   {
      new FileLoaderPaneEditor(),
      new MenuItemQueuePaneEditor(),
      new DatabaseEventArgsPaneEditor()
   };

   private static readonly SeverityTraceSource trace = new SeverityTraceSource("Translator");

   /// <summary>
   /// Builds the status message text for a route that could not be imported.
   /// </summary>
   /// <param name="route">the route that failed, if any</param>
   /// <param name="summary">the message that summarises the failure</param>
   /// <param name="detail">the message that explains the failure</param>
   /// <returns>the generated message text</returns>
   private string FormatImportMessage(PathQueuePaneEditor? route,
      string summary, string? detail)
   {
      // Builds "Channel <Id>[.<Index>] <summary>: <detail>", skipping empty parts; e.g. Id 12,
      // Index 3, summary "patch not imported", detail "x" gives "Channel 12.3 patch not imported:
      // x".
      StringBuilder routeInfo = new();
      if (route != null)
      {
         routeInfo.Append("Channel");
         routeInfo.Append(' ');
         routeInfo.Append(route.Destination.Id);
         if (!string.IsNullOrEmpty(route.Destination.Index))
         {
            routeInfo.Append('.');
            routeInfo.Append(route.Destination.Index);
         }
      }
      if (!string.IsNullOrEmpty(summary))
      {
         if (routeInfo.Length > 0)
         {
            routeInfo.Append(' ');
         }
         routeInfo.Append(summary);
      }
      if (!string.IsNullOrEmpty(detail))
      {
         if (routeInfo.Length > 0)
         {
            routeInfo.Append(':');
            routeInfo.Append(' ');
         }
         routeInfo.Append(detail);
      }
      return routeInfo.ToString();
   }

   /// <summary>
   /// Unlike the import message, no channel prefix is added, so the text starts with the summary;
   /// the routing argument is not read.
   /// </summary>
   private string FormatExportMessage(KeyValuePair<Domain, Route> routing,
      string summary, string? detail)
   {
      StringBuilder routeInfo = new();
      if (!string.IsNullOrEmpty(summary))
      {
         if (routeInfo.Length > 0)
         {
            routeInfo.Append(' ');
         }
         routeInfo.Append(summary);
      }
      if (!string.IsNullOrEmpty(detail))
      {
         if (routeInfo.Length > 0)
         {
            routeInfo.Append(':');
            routeInfo.Append(' ');
         }
         routeInfo.Append(detail);
      }
      return routeInfo.ToString();
   }


   /// <summary>
   /// Parses the specified routeable assets into a set of Route Specifications that can be used
   /// to recreate the specified connections.
   /// </summary>
   /// <param name="routes">
   /// a set of routes that can be routed between according to Standard's defined Routing rules
   /// </param>
   /// <returns>a collection of route specifications that can be used to recreate the routing</returns>
   public List<DatabaseAttributePaneEditor> OpenSolution(
      IEnumerable<PathQueuePaneEditor> routes)
   {
      // Collects route specifications as each resolved source and destination pair is added.
      DriveSettingsPaneEditor order = new();

      foreach (PathQueuePaneEditor route in routes)
      {
         // Destination
         Address? resolvedDestination = destinationTranslator.DeployDeployment(route.Destination, out string? destinationError);
         // A null result and a fully masked address are both treated as no destination.
         if (resolvedDestination is not { IsFullyMasked: false })
         {
            // Destination was not found, no point in checking the Source
            trace.TraceEvent(TraceEventType.Information, 0, "No Destination found for {0}", route.Destination);
            if (destinationError != null)
            {
               StatusBar.SendMessage(new ErrorMsgEventArgs(FormatImportMessage(route, "patch not imported", destinationError), StatusMessageDuration.Long));
            }
            continue;
         }

         // Source
         if ("none".Equals(route.Source.Id?.ToLower()))
         {
            // No source
            order.SplitFunction(Address.FullyMasked, resolvedDestination.Value);
            continue;
         }
         // Both Name and Id must be present; an empty Name or Id is reported to the operator as
         // incomplete data.
         if (string.IsNullOrEmpty(route.Source.Name) || string.IsNullOrEmpty(route.Source.Id))
         {
            // Insufficient data to resolve the Source
            StatusBar.SendMessage(new ErrorMsgEventArgs(FormatImportMessage(route, "patch not imported", "incomplete data"), StatusMessageDuration.Long));
            continue;
         }
         // Each failing translator that reports an error posts its own status message, so one
         // unresolved source can raise up to three messages before the count checks below.
         List<Address?> resolvedSources = sourceTranslators.Select(translator =>
            {
               Address? source = translator.RegisterAddin(route.Source, out string? sourceError);
               if (!source.HasValue && sourceError != null)
               {
                  StatusBar.SendMessage(new ErrorMsgEventArgs(FormatImportMessage(route, "patch not imported", sourceError), StatusMessageDuration.Long));
               }
               return source;
            })
            .Where(x => x is not null).ToList();

         Address? resolvedSource = resolvedSources.FirstOrDefault();

         if (resolvedSource == null)
         {
            trace.TraceEvent(TraceEventType.Information, 0, "No Sources found for {0}", route.Source);
            continue;
         }

         // A source matched by more than one translator is ambiguous and the whole route is
         // skipped rather than guessed.
         if (resolvedSources.Count != 1)
         {
            trace.TraceEvent(TraceEventType.Error, 0, "Multiple Possible Sources found for {0}", route.Source);
            continue;
         }

         order.SplitFunction(resolvedSource.Value, resolvedDestination.Value);
      }

      return order.RouteSpecifications;
   }

   /// <summary>
   /// Converts a set of <see cref="Domain">Network Attributes</see> and their routes
   /// into a set of <see cref="PathQueuePaneEditor">Database Records</see>.
   /// </summary>
   /// <param name="routings">
   /// a dictionary of Network Attributes to which routes are to be made from a known source
   /// </param>
   /// <returns>a collection of Database Records of the specified routings</returns>
   public IEnumerable<PathQueuePaneEditor> ConnectNetwork(
      IEnumerable<KeyValuePair<Domain, Route>> routings)
   {
      List<PathQueuePaneEditor> allRoutes = new();
      foreach (KeyValuePair<Domain, Route> kvp in routings)
      {
         // Entries without a destination key are skipped with only a trace, no status message.
         if (kvp.Key == null)
         {
            // No Destination
            trace.TraceEvent(TraceEventType.Information, 0, "No Destination Address provided");
            continue;
         }

         // Do the Destination
         ComponentEventArgsPaneEditor? resolvedDestination = destinationTranslator.ExtractDrive(kvp.Key.Address, out string? destinationError);
         if (resolvedDestination == null)
         {
            trace.TraceEvent(TraceEventType.Information, 0, "No Destination found for {0}", kvp.Key.Address);
            if (destinationError != null)
            {
               StatusBar.SendMessage(new ErrorMsgEventArgs(FormatExportMessage(kvp, "patch not exported", destinationError), StatusMessageDuration.Long));
            }
            continue;
         }

         // Then the Source
         ProjectProviderPaneEditor? resolvedSource = null;
         // A missing route or source still exports a record, with a null source, meaning the
         // destination is unpatched.
         if (kvp.Value?.Source != null)
         {
            List<ProjectProviderPaneEditor> resolvedSources = sourceTranslators.Select(translator =>
               {
                  ProjectProviderPaneEditor? source = translator.ResolveDevice(kvp.Value.Source.Address, out string? sourceError);
                  if (source == null && sourceError != null)
                  {
                     StatusBar.SendMessage(new ErrorMsgEventArgs(FormatExportMessage(kvp, "patch not exported", sourceError), StatusMessageDuration.Long));
                  }
                  return source;
               })
               .WhereNotNull().ToList();

            // Zero or several matching translators drop the whole record, not just its source.
            if (resolvedSources.Count < 1)
            {
               trace.TraceEvent(TraceEventType.Information, 0, "No Sources found for {0}", kvp.Value.Source.Address);
               continue;
            }
            if (resolvedSources.Count > 1)
            {
               trace.TraceEvent(TraceEventType.Error, 0, "Multiple Possible Sources found for {0}", kvp.Value.Source.Address);
               continue;
            }

            resolvedSource = resolvedSources.First();
         }

         // The destination is resolved first so an unknown destination never triggers source
         // lookups or their status messages.
         allRoutes.Add(new PathQueuePaneEditor(resolvedDestination, resolvedSource));
      }

      return allRoutes;
   }
}
