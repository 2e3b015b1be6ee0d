/*
 * Stands for a destination type that does no work: its only constructor is marked obsolete and
 * passes zero routing ids and a null trace source, and every override either does nothing or
 * returns null.
 */
using System;
using System.CodeDom;
using System.Xml.Serialization;

using ProtoBuf;

using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;

namespace EventManagement
{
  internal class NetworkServicePaneEditor : EventDestinationHost
  {
    /// <summary>
    /// The memento still keeps one integer under protobuf field 1, readable through CloseAddin,
    /// although CreateMemento in this class never builds one.
    /// </summary>
    [ProtoContract]
    public class BookmarkProviderPaneEditor: EventDestinationHost.EventDestinationHostMemento
    {
      [ProtoMember(1)]
      private readonly int keyIndex;

      public BookmarkProviderPaneEditor() : base()
      {
      }

      public BookmarkProviderPaneEditor(int eventRoutingId, int parentRoutingId, int keyIndex)
        : base(eventRoutingId, parentRoutingId)
      {
        this.keyIndex = keyIndex;
      }

      public int CloseAddin { get { return this.keyIndex; } }
    }

    [Obsolete("UserKeyTallyEventDestinationHost isn't used anymore")]
    public NetworkServicePaneEditor()
      : base(0, 0, null)
    {
    }

    protected override String DebugTracableTypeName
    {
      get { return "UserKeyTallyEventDestinationHost"; }
    }

    public override void Build() {}
    protected override void Update() {}
    protected override void Fire(EventArgs forceStatusArgs = null) {}
    public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner){}
    public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner){}
    /// <summary>
    /// Because CreateMemento and both Collate methods return null, callers get no state or settings
    /// back from this host.
    /// </summary>
    public override EventModuleHost.EventModuleHostMemento CreateMemento() { return null; }
    public override EventModuleSettingsValueEventArgs CollateEventArgs() { return null; }
    public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication() { return null; }
  }
}
