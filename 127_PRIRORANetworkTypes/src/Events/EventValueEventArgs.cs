/*
 * Full description of one event: its identity, name, type and trigger, enabled and state flags,
 * edit permissions, source and destination lists, the source and destination types that may be
 * added, and a tally source id. The main constructor leaves the source and destination lists empty
 * for the caller to fill through the getters, which return the stored lists themselves. The
 * parameterless constructor instead creates all four lists empty, so none is null.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class EventValueEventArgs : ValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private int m_uniqueId;
        [ProtoMember(2)]
        [DataMember]
        private int m_routingId;
        [ProtoMember(3)]
        [DataMember]
        private string m_name;
        [ProtoMember(4)]
        [DataMember]
        private EventType m_type;
        [ProtoMember(5)]
        [DataMember]
        private List<EventSourceValueEventArgs> m_sources;
        [ProtoMember(6)]
        [DataMember]
        private List<EventDestinationValueEventArgs> m_destinations;
        [ProtoMember(7)]
        [DataMember]
        private bool m_canAlterSources;
        [ProtoMember(8)]
        [DataMember]
        private bool m_canAlterDestinations;
        [ProtoMember(9)]
        [DataMember]
        private List<EventSourceType> m_availableEventSourceTypes;
        [ProtoMember(10)]
        [DataMember]
        private List<EventDestinationType> m_availableEventDestinationTypes;
        [ProtoMember(11)]
        [DataMember]
        private EventTriggerType m_triggerType;
        [ProtoMember(12)]
        [DataMember]
        private int m_eventTallySourceId;
        [ProtoMember(13)]
        [DataMember]
        private bool m_isEnabled;
        [ProtoMember(14)]
        [DataMember]
        private bool m_state;

        /// <summary>
        /// Parameters come in a different order from the protobuf member numbers. The numbers, not
        /// the order here, decide the wire layout, so a new field needs a number that is not yet
        /// used.
        /// </summary>
        public EventValueEventArgs(int uniqueId, int routingId, string name, EventType type,
                EventTriggerType triggerType, bool isEnabled, bool state, bool canAlterSources,
                bool canAlterDestinations, List<EventSourceType> availableEventSourceTypes,
                List<EventDestinationType> availableEventDestinationTypes, int eventTallySourceId) {
            this.m_uniqueId = uniqueId;
            this.m_routingId = routingId;
            this.m_name = name;
            this.m_type = type;
            this.m_triggerType = triggerType;
            this.m_isEnabled = isEnabled;
            this.m_state = state;
            // New empty lists on each call, so two instances built here never share source or
            // destination lists; filling them happens after construction.
            this.m_sources = new List<EventSourceValueEventArgs>();
            this.m_destinations = new List<EventDestinationValueEventArgs>();
            this.m_canAlterSources = canAlterSources;
            this.m_canAlterDestinations = canAlterDestinations;
            // These two lists are the caller's own instances, kept by reference. A null passed
            // here stays null, unlike with the parameterless constructor.
            this.m_availableEventSourceTypes = availableEventSourceTypes;
            this.m_availableEventDestinationTypes = availableEventDestinationTypes;
            this.m_eventTallySourceId = eventTallySourceId;
        }

        public EventValueEventArgs()
            :
            base() {
            this.m_destinations = new List<EventDestinationValueEventArgs>();
            this.m_sources = new List<EventSourceValueEventArgs>();
            this.m_availableEventSourceTypes = new List<EventSourceType>();
            this.m_availableEventDestinationTypes = new List<EventDestinationType>();
        }

        public int UniqueId {
            get {
                return this.m_uniqueId;
            }
        }

        public int RoutingId {
            get {
                return this.m_routingId;
            }
        }

        public string Name {
            get {
                return this.m_name;
            }
        }

        public EventType Type {
            get {
                return this.m_type;
            }
        }
        /// <summary>
        /// Returns the stored list, so adding to it changes this instance and what is serialized
        /// from it.
        /// </summary>
        public List<EventSourceValueEventArgs> Sources {
            get {
                return this.m_sources;
            }
        }

        public List<EventDestinationValueEventArgs> Destinations {
            get {
                return this.m_destinations;
            }
        }

        public bool CanAlterSources {
            get {
                return this.m_canAlterSources;
            }
        }

        public bool CanAlterDestinations {
            get {
                return this.m_canAlterDestinations;
            }
        }

        /// <summary>
        /// Exposed as IEnumerable, so callers get the available types without the list methods that
        /// Sources and Destinations offer.
        /// </summary>
        public IEnumerable<EventSourceType> AvailableEventSourceTypes {
            get {
                return this.m_availableEventSourceTypes;
            }
        }

        public IEnumerable<EventDestinationType> AvailableEventDestinationTypes {
            get {
                return this.m_availableEventDestinationTypes;
            }
        }

        public EventTriggerType TriggerType {
            get {
                return this.m_triggerType;
            }
        }

        /// <summary>
        /// Stored as given; nothing here checks it against the Sources list.
        /// </summary>
        public int EventTallySourceId {
            get {
                return this.m_eventTallySourceId;
            }
        }

        public bool IsEnabled {
            get {
                return this.m_isEnabled;
            }
        }

        public bool State {
            get {
                return this.m_state;
            }
        }
    }
}
