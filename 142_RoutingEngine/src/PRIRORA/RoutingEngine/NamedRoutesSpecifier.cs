/*
 * Carries a request for routes between named source and destination domains. Along with those
 * names it holds an optional client name, a layer and a replace mode. The name sequences are fixed
 * at construction, and the other three can be set afterwards. Layer starts at Two, while
 * ClientName stays null and ReplaceMode stays at its default value until they are assigned.
 */
using System.Collections.Generic;
using PRIRORA.IONet;
using Layers = PRIRORA.IONet.Layers;

namespace PRIRORA.RoutingEngine {
    public class NamedRoutesSpecifier {
        private IEnumerable<DomainName> sources;
        private IEnumerable<DomainName> destinations;
        private DomainName clientName;
        private Layers layer;
        private ReplaceMode replaceMode;

        public NamedRoutesSpecifier(DomainName sourceDomainName, DomainName destDomainName) 
            : this(new[] { sourceDomainName }, new[] { destDomainName }) {
        }

        public NamedRoutesSpecifier(IEnumerable<DomainName> sourceDomainNames, IEnumerable<DomainName> destDomainNames) {
            // The sequence references are kept as given, not copied, so a lazy or mutable sequence
            // is read whenever Sources or Destinations is enumerated.
            Sources      = sourceDomainNames;
            Destinations = destDomainNames;
            Layer        = IONet.Layers.Two;
        }

        public IEnumerable<DomainName> Sources {
            get { return sources; }
            private set { sources = value; }
        }

        public IEnumerable<DomainName> Destinations {
            get { return destinations; }
            private set { destinations = value; }
        }

        public DomainName ClientName {
            get { return clientName; }
            set { clientName = value; }
        }

        public Layers Layer {
            get { return layer; }
            set { layer = value; }
        }

        public ReplaceMode ReplaceMode {
            get { return replaceMode; }
            set { replaceMode = value; }
        }
    }
}
