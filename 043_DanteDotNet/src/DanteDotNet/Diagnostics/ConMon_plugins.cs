/*
 * Defines console diagnostic commands that list, add and remove channel subscriptions and send
 * messages, plus levels that group them. Each class exposes a Cmd property. Leaf classes build a
 * fresh Cmd that binds a name, help text, a handler delegate and argument descriptors. Level
 * classes build a CmdLevel once in their constructor and add each child's Cmd to it. Handlers read
 * the parsed UserArgumentValues, call the shared static client and trace whether it accepted the
 * request, then attach a static callback that later traces the response's ResultString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.UtilsLib;
using DanteFacade;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
  /// <summary>
  /// Lists device subscriptions, optionally narrowed by a device-name substring and by
  /// single-letter switches for channel type and receive status.
  /// </summary>
  internal sealed class StubInfoPluginEventArgs: Command
  {
    #region Arguments

    const string deviceArgumentName = "device";

    /// <summary>
    /// Yields the optional device argument first, then one switch per dictionary entry of each
    /// helper, with help text formatted from the enum value. The helpers are static readonly
    /// fields, so they are initialised before any instance's Cmd getter runs this iterator.
    /// </summary>
    private static IEnumerable<Argument> BuildArguments()
    {
      yield return new OptionalArgument (deviceArgumentName, "Whole or partial device name to filter by.");

      foreach (var switchArgument in channelSwitches.BuildArguments ( channel => string.Format ("Filter by the {0} channel.", channel)))
        yield return switchArgument;

      foreach (var switchArgument in rxStatusSwitches.BuildArguments ( rxStatus => string.Format ("Filter by the {0} receive status.", rxStatus)))
        yield return switchArgument;
    }

    /// <summary>
    /// Maps each switch letter to a channel type. A repeated letter would make the Dictionary
    /// initializer throw during type initialisation. Currently no letter here also appears in the
    /// receive-status map below.
    /// </summary>
    static readonly EnumSwitchArgumentsHelper<ChannelType> channelSwitches = new EnumSwitchArgumentsHelper<ChannelType> ( 
      new Dictionary<char, ChannelType>()
    {
      { 'k', ChannelType.Sirius },
      { 'm', ChannelType.Metering },
      { 's', ChannelType.Status },
      { 'c', ChannelType.Control },
      { 'l', ChannelType.LatencyReport },
      { 'b', ChannelType.BroadcastEvent },
      { 'v', ChannelType.MBoxVideo },
      { 'e', ChannelType.Event },
      { 'a', ChannelType.AddressConflict }
    }
    );

    /// <summary>
    /// Maps each switch letter to a receive status, with the same one-letter-per-key rule as the
    /// channel map.
    /// </summary>
    static readonly EnumSwitchArgumentsHelper<RxStatus> rxStatusSwitches = new EnumSwitchArgumentsHelper<RxStatus> (
      new Dictionary<char, RxStatus>()
    {
      { 'o', RxStatus.NoThreads },
      { 'i', RxStatus.InvalidAddress },
      { 't', RxStatus.DeviceTerminating },
      { 'n', RxStatus.InvalidNode },
      { 'z', RxStatus.OK },
      { 'p', RxStatus.PortSubChange },
      { 'r', RxStatus.RuleChange },
      { 'x', RxStatus.RemoteUnicastTerminated },
      { 'u', RxStatus.DeviceUnknown },
      { 'd', RxStatus.ServerDown }
    }
    );

    #endregion

    public StubInfoPluginEventArgs()
    {
    }

    /// <summary>
    /// Builds a new Cmd on each read, and BuildArguments is enumerated again each time.
    /// </summary>
    public override CmdBase Cmd { get { return new Cmd ( "PrintDevice", "Print device ConMon channel subscriptions; omit switches to print all subscribed channels.", 
      new CmdArgsDelegate ( PrintDeviceSubscriptions ), BuildArguments().ToArray() ); } }

    private void PrintDeviceSubscriptions ( UserArgumentValues args )
    {
      // Starts from all device subscriptions and stacks lazy Where filters. Categories combine
      // with AND, while within one category any selected value matches. Example: switches m and z
      // keep only Metering subscriptions whose status is OK. Nothing is enumerated until ToArray
      // at the end.
      var listResult = ConMonClient.DeviceChannelSubscriber.AllSubscriptions.AsEnumerable();

      var channels = channelSwitches.GetPresentEnumEntries (args);
      // With no channel switch present, this filter is skipped and every channel passes.
      if (channels.Length > 0)
      {
        Console.WriteLine ("Filtering by ConMon channel {0}.", channels.AsString());
        listResult = listResult.Where (subscription => channels.Contains(subscription.Channel));
      }

      var rxStatuses = rxStatusSwitches.GetPresentEnumEntries (args);
      if (rxStatuses.Length > 0)
      {
        Console.WriteLine ("Filtering by rx status {0}.", rxStatuses.AsString());
        listResult = listResult.Where (subscription => rxStatuses.Contains(subscription.RxStatus));
      }

      string deviceName;
      if ( args.GetValueForArgument ( deviceArgumentName, out deviceName ) )
      {
        Console.WriteLine ( "Filtering by device name {0}.", deviceName );
        // Both sides are lower-cased, so the test is a case-insensitive substring match: "amp"
        // matches "Stage-AMP-2".
        var lowerDeviceName = deviceName.ToLower();
        Func<ClientSubscription, bool> fnListResult = subscription => subscription.DeviceName.ToLower().Contains(lowerDeviceName);

        listResult = listResult.Where(fnListResult);
      }

      // The stacked query runs here exactly once, and the resulting array is handed to
      // ResolveTreeNode.
      BuilderStackPluginEventArgs.ResolveTreeNode(listResult.ToArray());
    }
  }

  internal sealed class ConfigOptionsPluginEventArgs: Command
  {
    public ConfigOptionsPluginEventArgs()
    {
    }

    public override CmdBase Cmd { get { return new Cmd ( "PrintGlobal", "Print global ConMon channel subscriptions.", 
      new CmdDelegate ( PrintGlobalSubscriptions ) ); } }

    private void PrintGlobalSubscriptions()
    {
      // Writes one line per entry in the global subscriber's AllSubscriptions, together with what
      // IsGloballySubscribedToChannel reports for that channel.
      foreach (ChannelType channel in ConMonClient.GlobalChannelSubscriber.AllSubscriptions)
      {
        Console.WriteLine ("Channel {0}, Subscribed {1}", channel, ConMonClient.GlobalChannelSubscriber.IsGloballySubscribedToChannel(channel));
      }
    }
  }

  internal class ProjectStackPluginEventArgs: Command
  {
    public ProjectStackPluginEventArgs()
    {
    }

    public override CmdBase Cmd { get { return new Cmd ( "SUBscribe", "Subscribe to a channel on a device", 
      new CmdArgsDelegate ( Subscribe ), CommonDiagnostics.MandatoryDeviceNameArg, MandatoryChannelTypeArg ); } }

    /// <summary>
    /// Returns without building a request if the device name comes back null or ExtractChannelType
    /// returns false.
    /// </summary>
    private void Subscribe ( UserArgumentValues args )
    {
      var deviceName = ExtractMandatoryDeviceName(args);
      if (deviceName == null)
        return;

      ChannelType channelType;
      if (!ExtractChannelType(args, out channelType))
        return;

      // Subscribe's return value only says whether the request was accepted. The actual outcome
      // arrives later through OpenSolution, which traces ResultString.
      var subscriptionRequest = new SubscriptionRequest(channelType, deviceName) { Callback = OpenSolution };
      if ( ConMonClient.DeviceChannelSubscriber.Subscribe(subscriptionRequest))
        Trace.TraceEvent(TraceEventType.Information, 0, "Request to subscribe to " + channelType.ToString() + " channel of " + deviceName + " accepted.");
      else
        Trace.TraceEvent(TraceEventType.Warning, 0, "Request to subscribe to " + channelType.ToString() + " channel of " + deviceName + " rejected.");
    }

    public static void OpenSolution(SubscriptionRequest request)
    {
      Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to subscribe to " + request.Channel.ToString() + " of " + request.DeviceName + ": " + request.ResultString );
    }
  }

  internal sealed class ActionPluginEventArgs: Command
   {
    private readonly CmdLevel level;
    internal ActionPluginEventArgs()
    {
      // The level is built once per instance, and Cmd returns this same object on every read,
      // unlike the leaf commands. It groups six subscription commands.
      level = new CmdLevel ( "SUBscriptions", "Commands that configure subscriptions" );
      level.AddCmd ( new WindowPluginEventArgs().Cmd );
      level.AddCmd ( new PartitionTreePluginEventArgs().Cmd );
      level.AddCmd ( new StubInfoPluginEventArgs().Cmd );
      level.AddCmd ( new ConfigOptionsPluginEventArgs().Cmd );
      level.AddCmd ( new ProjectStackPluginEventArgs().Cmd );
      level.AddCmd ( new TemplateStreamPluginEventArgs().Cmd );
    }

    public override CmdBase Cmd { get { return level; } }
  }

  internal class TemplateStreamPluginEventArgs: Command
  {
    public TemplateStreamPluginEventArgs()
    {
    }

    public override CmdBase Cmd { get { return new Cmd ( "UNSUBscribe", "Unsubscribe from a device", 
      new CmdArgsDelegate ( Unsubscribe ), CommonDiagnostics.MandatoryDeviceNameArg, OptionalChannelTypeArg ); } }

    private void Unsubscribe ( UserArgumentValues args )
    {
      var deviceName = ExtractMandatoryDeviceName(args);
      if (deviceName == null)
        return;

      ChannelType channelType;
      // When a channel is given, one request is sent. When ExtractChannelType returns false, for
      // whatever reason, one request goes out per current subscription whose DeviceName equals the
      // argument exactly and case-sensitively, unlike the substring filter of PrintDevice.
      // Example: a device subscribed to Metering and Status gets two requests, while a name with
      // no subscriptions sends and traces nothing.
      if (ExtractChannelType(args, out channelType))
      {
        RequestUnsubscribe(channelType, deviceName);
      }
      else
      {
        foreach (var clientSubscription in ConMonClient.DeviceChannelSubscriber.AllSubscriptions.Where(subscription => subscription.DeviceName == deviceName))
        {
          RequestUnsubscribe(clientSubscription.Channel, deviceName);
        }
      }
    }

    private void RequestUnsubscribe(ChannelType channel, string deviceName)
    {
      // The response is traced later by SearchPartition. A rejection is traced as Error here,
      // whereas a rejected subscribe is traced as Warning.
      var subscriptionRequest = new SubscriptionRequest(channel, deviceName) { Callback = SearchPartition };
      if ( ConMonClient.DeviceChannelSubscriber.Unsubscribe(subscriptionRequest) )
        Trace.TraceEvent ( TraceEventType.Information, 0, "Request to unsubscribe from " + channel.ToString() + " channel of " + deviceName + " accepted." );
      else
        Trace.TraceEvent ( TraceEventType.Error, 0, "Request to unsubscribe from " + channel.ToString() + " channel of " + deviceName + " rejected." );
    }

    public static void SearchPartition(SubscriptionRequest request)
    {
      Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to unsubscribe from " + request.Channel.ToString() + " of " + request.DeviceName + ": " + request.ResultString );
    }
  }

  internal class ImageProviderPluginEventArgs: ActivatorManagerPluginEventArgs
   {
    public ImageProviderPluginEventArgs()
    {
    }

    public override CmdBase Cmd { get { return new Cmd ( "BROADcast", "Send a broadcast message using PRIRORA vendor ID, optionally with data.", 
      new CmdArgsDelegate ( SendBroadcast ), OptionalDataArgument ); } }

    /// <summary>
    /// Sends on the BroadcastEvent channel through the shared base helper, with whatever payload
    /// ExtractOptionalData returns.
    /// </summary>
    private void SendBroadcast ( UserArgumentValues args )
    {
      SendMonitoringMessage (ChannelType.BroadcastEvent, ExtractOptionalData(args));
    }
  }

  internal class SolutionSitePluginEventArgs: Command
  {
    public SolutionSitePluginEventArgs()
    {
    }

    public override CmdBase Cmd { get { return new Cmd ( "CONTrol", "Send a unicast control message using PRIRORA vendor ID, optionally with data.", 
      new CmdArgsDelegate ( SendControl ), CommonDiagnostics.MandatoryDeviceNameArg, OptionalDataArgument ); } }

    private void SendControl ( UserArgumentValues args )
    {
      var deviceName = ExtractMandatoryDeviceName(args);
      if (deviceName == null)
        return;

      // The control message is addressed to the named device and carries PriroraVendorId.
      // ExtractOptionalData supplies the payload, which may be absent.
      var request = new TxMessageRequest(new TxMessage ( deviceName, PriroraVendorId, new MessagePayload(ExtractOptionalData(args)), "Diagnostics.ControlCommand" )) {Callback = OrderMenu};
      // StandardPrintResult runs straight after the request is queued. The device's response is
      // traced later by OrderMenu.
      ConMonClient.RequestSendControlMessage(request);
      StandardPrintResult("Request to send control message to " + deviceName);
    }

    public static void OrderMenu(TxMessageRequest request)
    {
      Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to send control message to " + request.Message.DestinationDeviceName + ": " + request.ResultString );
    }
  }

  internal class BitmapAttributePluginEventArgs: Command
  {
    public BitmapAttributePluginEventArgs()
    {
    }

    public override CmdBase Cmd { get { return new Cmd ( "IDentify", "Send an identification request to a device.", 
      new CmdArgsDelegate ( SendIdentify ), CommonDiagnostics.MandatoryDeviceNameArg ); } }

    private void SendIdentify ( UserArgumentValues args )
    {
      var deviceName = ExtractMandatoryDeviceName(args);
      if (deviceName == null)
        return;

      // IdentifyQueryMessageFactory builds the message for the named device. It then takes the
      // same control-send path and print step as CONTrol, with its own callback text.
      var request = new TxMessageRequest(new IdentifyQueryMessageFactory().BuildMessage(deviceName)) { Callback = OrderMenu };
      ConMonClient.RequestSendControlMessage(request);
      StandardPrintResult("Request to send identify message to " + deviceName);
    }

    public static void OrderMenu(TxMessageRequest request)
    {
      Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to send identify message to " + request.Message.DestinationDeviceName + ": " + request.ResultString);
    }
  }

  internal abstract class ActivatorManagerPluginEventArgs: Command
  {
    protected ActivatorManagerPluginEventArgs()
    {
    }

    /// <summary>
    /// Unlike the control send, the TxMessage built here names no destination device. The channel
    /// is passed separately to RequestSendMonitoringMessage, and CheckMethod traces the later
    /// response.
    /// </summary>
    protected void SendMonitoringMessage(ChannelType channel, byte[] data)
    {
      if (channel == ChannelType.Control)
        Trace.TraceEvent(TraceEventType.Warning, 0, "{0} is invalid for monitoring messages; message not sent.", channel);

      var request = new TxMessageRequest(new TxMessage ( PriroraVendorId,
          new MessagePayload(data), "Diagnostics.MonitoringCommand" )) { Callback = CheckMethod };
      ConMonClient.RequestSendMonitoringMessage(request, channel);
      StandardPrintResult("Request to send monitoring message on " + channel.ToString() + " channel");
    }

    public static void CheckMethod(TxMessageRequest request)
    {
      Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to send monitoring message: " + request.ResultString);
    }
  }

  internal class ProcessStackPluginEventArgs: Command
  {
    private readonly CmdLevel level;
    internal ProcessStackPluginEventArgs()
    {
      // Built once, this level groups the four send commands: broadcast, control, identify and
      // status.
      level = new CmdLevel ( "SEND", "Commands that send ConMon messages.");
      level.AddCmd(new ImageProviderPluginEventArgs().Cmd);
      level.AddCmd(new SolutionSitePluginEventArgs().Cmd);
      level.AddCmd(new BitmapAttributePluginEventArgs().Cmd);
      level.AddCmd(new CommandSerializerPluginEventArgs().Cmd);
    }

    public override CmdBase Cmd { get { return level; } }
  }

  internal class CommandSerializerPluginEventArgs: ActivatorManagerPluginEventArgs
   {
    public CommandSerializerPluginEventArgs()
    {
    }

    public override CmdBase Cmd { get { return new Cmd ( "STATus", "Send a multicast status message using PRIRORA vendor ID, optionally with data.", 
      new CmdArgsDelegate ( SendStatus ), OptionalDataArgument ); } }

    private void SendStatus(UserArgumentValues args)
    {
      // Sends on the Status channel through the shared base helper, differing from BROADcast only
      // in the channel passed.
      SendMonitoringMessage (ChannelType.Status, ExtractOptionalData(args));
    }
  }

  internal class LineTypePluginEventArgs: Command
  {
    private readonly CmdLevel level;
    internal LineTypePluginEventArgs()
    {
      // Groups two receive-monitoring commands under one level, and Cmd returns this same level
      // object on every read.
      level = new CmdLevel ( "RXMONitoring", "Commands that configure the reception of monitoring messages.");
      level.AddCmd ( new EmulatorTypePluginEventArgs().Cmd );
      level.AddCmd ( new ContextStreamPluginEventArgs().Cmd );
    }

    public override CmdBase Cmd { get { return level; } }
  }
}
