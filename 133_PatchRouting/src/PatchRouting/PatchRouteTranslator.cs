/*
 * Converts in both directions between PatchLoader records and routing data. ToPatchLoaders maps
 * each domain-to-route pair to a loader: the destination translator names the domain, and every
 * source translator is asked to name the route's source. ToAddressPairs goes the other way,
 * resolving each loader's destination and source to addresses collected in a PatchList. In both
 * directions exactly one source translator must match or the entry is skipped. Errors a translator
 * reports go to the status bar, while skips are traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;


using PRIRORA.IONet;
using PRIRORA.IONet.Domains;

using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.BulkIO;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PatchRouting
	{
	/// <summary>
	///   Translates between PatchLoader objects and routes
	/// </summary>
	internal class PatchRouteTranslator
		{
		#region SeverityTraceSource
		private static readonly SeverityTraceSource m_eventLogSource = new SeverityTraceSource("Translator");
		#endregion
		/// <summary>
		/// The single destination translator, used for both directions.
		/// </summary>
		private readonly IPatchDestinationTranslator tokenClass = new ConsoleChannelDestinationTranslator();
		/// <summary>
		/// Source translators; each one is asked about every entry, and several matches are
		/// rejected rather than settled by array order.
		/// </summary>
		private readonly IPatchSourceTranslator[] destinations = new IPatchSourceTranslator[] { new LocalSourceTranslator(), new DanteSourceTranslator(), new MadiSourceTranslator() };
		#region Importer methods
		/// <summary>
		/// Produces captions such as "Channel 5.2 patch not imported: no match" from Id "5", Index
		/// "2" and detail "no match". A null loader or empty parts are dropped together with their
		/// separators.
		/// </summary>
		private string BuildCaption(PatchLoader loader, string messageContent, string detail)
			{
			var caption = new StringBuilder();
			if (loader != null)
				{
				caption.Append("Channel ");
				caption.Append(loader.Destination.Id);
				if (!string.IsNullOrEmpty(loader.Destination.Index))
					{
					caption.Append(".");
					caption.Append(loader.Destination.Index);
					}
				}
			if (!string.IsNullOrEmpty(messageContent))
				{
				if (caption.Length > 0) caption.Append(" ");
				caption.Append(messageContent);
				}
			if (!string.IsNullOrEmpty(detail))
				{
				if (caption.Length > 0) caption.Append(": ");
				caption.Append(detail);
				}
			return caption.ToString();
			}

		/// <summary>
		/// Builds "sender: detail" captions, e.g. "patch not exported: no match"; the route pair
		/// itself adds no text.
		/// </summary>
		private string BuildCaption(
			KeyValuePair<Domain, Route> loader,
			string sender,
			string detail)
			{
			var caption = new StringBuilder();
			if (!string.IsNullOrEmpty(sender))
				{
				if (caption.Length > 0) caption.Append(" ");
				caption.Append(sender);
				}
			if (!string.IsNullOrEmpty(detail))
				{
				if (caption.Length > 0) caption.Append(": ");
				caption.Append(detail);
				}
			return caption.ToString();
			}

		private Address? ResolveSourceAddress(IPatchSourceTranslator converter, PatchLoader loader)
			{
			string error;
			Address? address = converter.GetSourceAddress(loader.Source, out error);
			// A null address without an error stays silent, so only translators that report an
			// error produce a status message.
			if (address == null && error != null)
				StatusBar.SendMessage(new ErrorMsgEventArgs(BuildCaption(loader, "patch not imported", error), MsgAssignerArgs.StatusMessageDuration.Long));
			return address;
			}

		private PatchSource ResolveSource(IPatchSourceTranslator converter, KeyValuePair<Domain, Route> route)
			{
			string error;
			var source = converter.GetSource(route.Value.Source.Address, out error);
			// As on the import side, only a null source that comes with an error is shown on the
			// status bar.
			if (source == null && error != null)
				StatusBar.SendMessage(new ErrorMsgEventArgs(BuildCaption(route, "patch not exported", error), MsgAssignerArgs.StatusMessageDuration.Long));
			return source;
			}
		/// <summary>
		///   Converts the list of Loader objects into Connection Patch commands
		/// </summary>
		/// <param name="loaders">
		///   PatchLoader object to convert
		/// </param>
		public List<AddressPair> ToAddressPairs(IEnumerable<PatchLoader> loaders)
			{
			var convertor = new PatchList();
			foreach (var loader in loaders)
				{
				string error;
				Address? address = tokenClass.GetDestinationAddress(loader.Destination, out error);
				// A fully masked address is treated the same as no destination, and the loader is
				// skipped.
				if (address == null || address.IsFullyMasked)
					{
					m_eventLogSource.TraceEvent(TraceEventType.Information, 0, "No Destination found for {0}", loader.Destination);

					if (error != null)
						StatusBar.SendMessage(new ErrorMsgEventArgs(BuildCaption(loader, "patch not imported", error), MsgAssignerArgs.StatusMessageDuration.Long));
					continue;
					}
				// A source id of "none", in any letter case, pairs the destination with
				// Address.FullyMasked instead of looking up a source.
				if (loader.Source.Id != null && loader.Source.Id.ToLower().Equals("none"))
					convertor.AddPatch(Address.FullyMasked, address);
				else if (!string.IsNullOrEmpty(loader.Source.Name) && !string.IsNullOrEmpty(loader.Source.Id))
					{
					// ToList runs every translator before the count checks, so each can post its
					// error and a second match is detected.
					var sources = (
						from source in destinations
						select ResolveSourceAddress(source, loader)
						).Where(s => s != null).ToList();
					var sourceAddress = sources.FirstOrDefault();
					if (sourceAddress == null)
						{
						m_eventLogSource.TraceEvent(TraceEventType.Information, 0, "No Sources found for {0}", loader.Source);
						continue;
						}
					// Two or more matching translators make the source ambiguous, so the loader is
					// skipped with an error trace.
					if (sources.Count != 1)
						{
						m_eventLogSource.TraceEvent(TraceEventType.Error, 0, "Multiple Possible Sources found for {0}", loader.Source);
						continue;
						}
					convertor.AddPatch(sourceAddress, address);
					}
				else
					{
					// Reached when the id is not "none" and either the id or the name is empty.
					StatusBar.SendMessage(new ErrorMsgEventArgs(BuildCaption(loader, "patch not imported", "incomplete data"), MsgAssignerArgs.StatusMessageDuration.Long));
					continue;
					}

				}
			// Skipped loaders are absent from the result, so it may hold fewer pairs than there
			// were loaders.
			return convertor.RouteSpecifications;
			}
		/// <summary>
		///   Translates the given list of Routes into a list of  PatchLoader objects
		/// </summary>
		/// <param name="routes">
		///   List of routes to convert
		/// </param>
		public IEnumerable<PatchLoader> ToPatchLoaders(IEnumerable<KeyValuePair<Domain, Route>> routes)
			{
			var newLoaders = new List<PatchLoader>();
			foreach (var route in routes)
				{
				// A null domain is skipped with only a trace and no status message.
				if (route.Key == null)
					{
					m_eventLogSource.TraceEvent(TraceEventType.Information, 0, "No Destination Address provided");
					continue;
					}

				string error;
				var destination = tokenClass.GetDestination(route.Key.Address, out error);
				if (destination == null)
					{
					m_eventLogSource.TraceEvent(TraceEventType.Information, 0, "No Destination found for {0}", route.Key.Address);

					if (error != null)
						StatusBar.SendMessage(new ErrorMsgEventArgs(BuildCaption(route, "patch not exported", error), MsgAssignerArgs.StatusMessageDuration.Long));

					continue;
					}
				PatchSource source = null;
				// A missing route or route source still yields a loader, whose source is then
				// null.
				if (route.Value?.Source != null)
					{
					var sources = (
						from collection in destinations
						select ResolveSource(collection, route)
						).Where(s => s != null).ToList();
					// No match or several matches drop the destination from the result, rather
					// than exporting it without a source.
					if (sources.Count < 1)
						{
						m_eventLogSource.TraceEvent(TraceEventType.Information, 0, "No Sources found for {0}", route.Value.Source.Address);
						continue;
						}
					if (sources.Count > 1)
						{
						m_eventLogSource.TraceEvent(TraceEventType.Error, 0, "Multiple Possible Sources found for {0}", route.Value.Source.Address);
						continue;
						}

					source = sources.First();
					}
				newLoaders.Add(new PatchLoader(destination, source));
				}
			return newLoaders;
			}
		#endregion
		}
	}
