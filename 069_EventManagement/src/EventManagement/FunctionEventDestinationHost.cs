using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;

namespace EventManagement
{
    /// <summary>
    ///     A concrete implementation of EventDestination that can tie into a Function Trigger Assigner.
    /// </summary>
    internal class FunctionEventDestinationHost : EventDestinationHost
    {
        /// <summary>
        /// Also the prefix of each control id, followed by the regular index.
        /// </summary>
        private const string TypeName = "FunctionEventDestinationHost";
        protected NetworkFunctionId functionId;
        protected string paramValue;
        protected Dictionary<NetworkFunctionId, EventAssignerControl> DestinationIndex = new Dictionary<NetworkFunctionId, EventAssignerControl>();
        protected bool IgnoreRegularity;
        protected FunctionDestinationOption Option;

        public FunctionEventDestinationHost(int eventRoutingId, int parentRoutingId,
            PRIRORA.Severity.SeverityTraceSource traceSource)
            : base(eventRoutingId, parentRoutingId, traceSource)
        {
            // New hosts default to OnDirectOnly; mementos from version 1.1 or older are remapped
            // in UpdateData.
            Option = FunctionDestinationOption.OnDirectOnly;
        }

        protected override string DebugTracableTypeName
        {
            get { return TypeName; }
        }

        /// <summary>
        ///     Create a simple function trigger.
        /// </summary>
        protected override void Update()
        {
            // Releases the previous registrations so the rebuild starts from an empty
            // DestinationIndex and no key is added twice.
            Destroy();
            base.Update();

            // Nothing is registered without a function id that has both a regularity and a
            // location.
            if (functionId != null && functionId.Regularity != AssignerRegularity.None &&
                functionId.Location != AssignerFunctionLocation.None)
            {
                var index = functionId.Regular;
                IEnumerable<int> indices;
                if (!IgnoreRegularity)
                {
                    indices = new[] {index};
                }
                else
                {
                    indices = functionId.Regularity.AllRegulars();
                }

                foreach (var i in indices)
                {
                    //Create a function definition used to assign this control to it.
                    NetworkFunctionId assignableControlDefinition = IgnoreRegularity
                        ? new NetworkFunctionId(functionId.Name, functionId.Regularity, i, functionId.Index,
                            functionId.Location)
                        : functionId;

                    //set up the trigger control, set to return, then add it to the assigner so it creates a route each time the event fires.
                    EventAssignerControl eventAssignerControl =
                        new EventAssignerControl(new ControlId(TypeName + i, AssignerRegularity.Any,
                            m_eventRoutingId, m_parentRoutingId));
                    // The assign location comes from the function id, unlike the AFV and fader
                    // hosts, which use fixed locations.
                    PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(eventAssignerControl, assignableControlDefinition,
                        functionId.Location);

                    //store an index of the names so we can activate them later.
                    DestinationIndex.Add(assignableControlDefinition, eventAssignerControl);
                }
            }
        }

        /// <summary>
        ///     Destroy the Function Assigner event destination.
        /// </summary>
        public override void Destroy()
        {
            foreach (EventAssignerControl destination in DestinationIndex.Values)
            {
                destination.PrepareForDestroy();
            }

            DestinationIndex.Clear();

            base.Destroy();
        }


        protected override void Fire(EventArgs forceStatusArgs = null)
        {
            var args = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;

            if (args != null)
            {
                var flag = args.BoolValue;

                // OnDirectOnly and OnInverseOnly act on both edges; Press, On and Off act only
                // when the state is true. Other option values do nothing.
                switch (Option)
                {
                    case FunctionDestinationOption.OnDirectOnly:
                        SetOnOff(flag);
                        break;
                    case FunctionDestinationOption.OnInverseOnly:
                        // Inverse: a false event turns the functions on and a true one turns them
                        // off.
                        SetOnOff(flag == false);
                        break;
                    case FunctionDestinationOption.Press:
                        if (flag)
                        {
                            PressFunctions();
                        }
                        break;
                    case FunctionDestinationOption.On:
                        if (flag)
                        {
                            TurnOn();
                        }
                        break;
                    case FunctionDestinationOption.Off:
                        if (flag)
                        {
                            TurnOff();
                        }
                        break;
                }
            }
        }

        /// <summary>
        ///     Configures the from memento.
        /// </summary>
        /// <param name="memento"> The memento. </param>
        /// <param name="owner"> The owner. </param>
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            var destinationMemento = memento as FunctionEventDestinationHostMemento;

            if (destinationMemento != null)
            {
                functionId = destinationMemento.FunctionId;
                // The display name is kept in paramValue.
                paramValue = destinationMemento.DisplayName;
                Option = destinationMemento.Option;
                IgnoreRegularity = destinationMemento.IgnoreRegularity;
                UpdateIfAllowed();
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);

            var destinationArgs = args as FunctionEventDestinationSettingsValueEventArgs;

            if (destinationArgs != null)
            {
                functionId = destinationArgs.FunctionId;
                paramValue = destinationArgs.DisplayName;
                Option = destinationArgs.Option;
                IgnoreRegularity = destinationArgs.IgnoreRegular;
                UpdateIfAllowed();
            }
        }

        /// <summary>
        ///     Create a new memento object that happens to be of this <see cref="EventModuleHost" />'s type.
        /// </summary>
        /// <returns> An instance of this <see cref="EventModuleHost" /> type of memento. </returns>
        public override EventModuleHostMemento CreateMemento()
        {
            return new FunctionEventDestinationHostMemento(m_eventRoutingId, m_parentRoutingId, functionId, paramValue, Option,
                IgnoreRegularity);
        }

        /// <summary>
        ///     Build a new <see cref="NetworkTypes.Events.EventModuleSettingsValueEventArgs" /> based on the current
        ///     setting of the <see cref="EventModuleHost" />.
        /// </summary>
        /// <returns> A derived object of the most appropriate settings type for this modules type. </returns>
        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new FunctionEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled,
                CurrentStatusBool, functionId,
                paramValue, Option, IgnoreRegularity);
        }


        /// <summary>
        ///     Pressess the assigned functions.
        /// </summary>
        private void PressFunctions()
        {
            foreach (var assignableControlDefinition in DestinationIndex)
            {
                // Each function gets PrePress, Press and Release in that order, so it sees a full
                // button press.
                assignableControlDefinition.Value.Send(SwitchValueEventArgs.PrePress);
                assignableControlDefinition.Value.Send(SwitchValueEventArgs.Press);
                assignableControlDefinition.Value.Send(SwitchValueEventArgs.Release);
            }
        }

        /// <summary>
        ///     Fires the 'on' commands.
        /// </summary>
        private void TurnOn()
        {
            foreach (var assignableControlDefinition in DestinationIndex)
            {
                assignableControlDefinition.Value.Send(SwitchValueEventArgs.On);
            }
        }

        /// <summary>
        ///     Turns the named 'on' functions off.
        /// </summary>
        private void TurnOff()
        {
            foreach (var assignableControlDefinition in DestinationIndex)
            {
                assignableControlDefinition.Value.Send(SwitchValueEventArgs.Off);
            }
        }

        /// <summary>
        ///     Fires the according to the specified flag.
        /// </summary>
        /// <param name="flag">if set to <c> true </c> [flag].</param>
        private void SetOnOff(bool flag)
        {
            if (flag)
            {
                TurnOn();
            }
            else
            {
                TurnOff();
            }
        }

        /// <summary>
        ///     Pre-processes a memento that was saved with an older version of the plug-in to ensure compatibility with newer
        ///     code.
        /// </summary>
        /// <param name="oldMajorVersion">The old major version.</param>
        /// <param name="oldMinorVersion">The old minor version.</param>
        public override void UpdateData(int oldMajorVersion, int oldMinorVersion)
        {
            //if old version is 1.1
            if (oldMajorVersion < 1 || (oldMajorVersion == 1 && oldMinorVersion <= 1))
            {
                // Saves of version 1.1 or older that hold the enum default are read as Press. The
                // test matches any version up to and including 1.1, so for example 0.5 matches
                // and 1.2 does not.
                if (Option == default(FunctionDestinationOption))
                    Option = FunctionDestinationOption.Press;
            }
        }

        /// <summary>
        ///     Memento for <see cref="FunctionEventDestinationHost" />.
        /// </summary>
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class FunctionEventDestinationHostMemento : EventDestinationHostMemento
        {
            [ProtoBuf.ProtoMember(1)]
            private readonly string functionName;

            [ProtoBuf.ProtoMember(2)]
            private readonly AssignerRegularity functionRegularity;

            [ProtoBuf.ProtoMember(3)]
            private readonly int functionRegular;

            [ProtoBuf.ProtoMember(4)]
            private readonly int functionIndex;

            [ProtoBuf.ProtoMember(5)]
            private readonly AssignerFunctionLocation functionLocation;

            [ProtoBuf.ProtoMember(6)]
            private readonly string displayName;

            [ProtoBuf.ProtoMember(7)]
            private readonly FunctionDestinationOption option;

            [ProtoBuf.ProtoMember(8)]
            private readonly bool ignoreRegularity;

            /// <summary>
            ///     Initializes a new instance of the <see cref="FunctionEventDestinationHostMemento" /> class for serialization.
            /// </summary>
            public FunctionEventDestinationHostMemento()
            {
            }

            /// <summary>
            ///     Initializes a new instance of the <see cref="FunctionEventDestinationHostMemento" /> class.
            /// </summary>
            /// <param name="eventRoutingId">The current routing identifier.</param>
            /// <param name="parentRoutingId">The destination routing identifier.</param>
            /// <param name="functionId">The function identifier.</param>
            /// <param name="displayName">The caption of the command.</param>
            /// <param name="option">The destination option.</param>
            /// <param name="ignoreRegularity">if set to <c>true</c> [ignore regularity].</param>
            public FunctionEventDestinationHostMemento(int eventRoutingId, int parentRoutingId,
                NetworkFunctionId functionId, string displayName,
                FunctionDestinationOption option,
                bool ignoreRegularity)
                : base(eventRoutingId, parentRoutingId)
            {
            // The function id is split into separate fields for serialisation; a null id is saved
            // as a null name with None, 0, 0 and None.
            this.functionName = functionId?.Name;
            this.functionRegularity = functionId?.Regularity ?? AssignerRegularity.None;
            this.functionRegular = functionId?.Regular ?? 0;
            this.functionIndex = functionId?.Index ?? 0;
            this.functionLocation = functionId?.Location ?? AssignerFunctionLocation.None;

            this.displayName = displayName;
            this.option = option;
            this.ignoreRegularity = ignoreRegularity;
            }

            public NetworkFunctionId FunctionId
            {
                get
                {
                    // A null name means no function was saved, so null is returned and Update
                    // registers nothing.
                    return this.functionName == null
                        ? null
                        : new NetworkFunctionId(this.functionName, this.functionRegularity, this.functionRegular, this.functionIndex, this.functionLocation);
                }
            }

            /// <summary>
            ///     Gets the name of the display.
            /// </summary>
            /// <value> The name of the display. </value>
            public string DisplayName
            {
                get { return displayName; }
            }

            /// <summary>
            ///     Gets the destination option.
            /// </summary>
            /// <value> The destination option. </value>
            public FunctionDestinationOption Option
            {
                get { return option; }
            }

            /// <summary>
            ///     Gets a value indicating whether [ignore regularity].
            /// </summary>
            /// <value> <c>true</c> if [ignore regularity]; otherwise, <c>false</c> . </value>
            public bool IgnoreRegularity
            {
                get { return ignoreRegularity; }
            }
        }
    }
}
