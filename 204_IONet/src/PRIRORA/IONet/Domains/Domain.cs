using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// A node of the I/O network's tree: a host, and below it sub hosts, slots, I/Os and their
    /// components. Each domain knows its parent, the domains below it and the network parameters
    /// associated with it; its address follows from its place in the tree.
    /// </summary>
    public abstract class Domain : NetEntity, INameable, IDisposable, INetDecoratable, IHasSubDomains, IAddressed
    {
        private readonly List<Domain> subDomains = new List<Domain>();
        private readonly List<Parameter> parameters = new List<Parameter>();
        private string name;
        private NetworkStatus netStatus;

        protected Domain(Domain parent, ushort number, string name, IoStyle ioStyle)
        {
            Parent = parent;
            Number = number;
            IOStyle = ioStyle;
            this.name = name;
            if (parent != null)
            {
                lock (parent.subDomains) { parent.subDomains.Add(this); }
            }
        }

        public Domain Parent { get; }

        /// <summary>
        /// The domain's number under its parent.
        /// </summary>
        public ushort Number { get; }

        public IoStyle IOStyle { get; }

        /// <summary>
        /// The aliasing of a domain that stands for no other.
        /// </summary>
        public static readonly Address NoAlias = Address.FullyMasked;

        /// <summary>
        /// The address of the domain this one stands for, or <see cref="NoAlias"/>.
        /// </summary>
        public Address Aliasing
        {
            get { return aliasing; }
            set
            {
                if (aliasing == value) { return; }
                aliasing = value;
                AliasingConfigurationChanged?.Invoke(this, new AliasingConfigurationEventArgs(new AliasingConfiguration(Address, value)));
            }
        }

        private Address aliasing = NoAlias;

        /// <summary>Raised when the domain comes to stand for another domain, or for none.</summary>
        public event EventHandler<AliasingConfigurationEventArgs> AliasingConfigurationChanged;

        public NetworkStatus NetStatus
        {
            get { return netStatus; }
            set
            {
                var oldStatus = netStatus;
                if (oldStatus == value) { return; }
                netStatus = value;
                NetStatusChanged?.Invoke(this, new NetworkStatusEventArgs<Address>(Address, oldStatus, value));
            }
        }

        internal event EventHandler<NetworkStatusEventArgs<Address>> NetStatusChanged;

        /// <summary>Raised when <see cref="NetStatus"/> changes.</summary>
        public event EventHandler<NetworkStatusEventArgs<Address>> NetworkStatusChanged
        {
            add { NetStatusChanged += value; }
            remove { NetStatusChanged -= value; }
        }

        /// <summary>
        /// The address of the domain that stands for this one (whose <see cref="Aliasing"/> is this
        /// domain), or <see cref="NoAlias"/>.
        /// </summary>
        public Address AliasedBy { get; set; } = NoAlias;

        /// <summary>The domain's number under its parent (its index among the domains there).</summary>
        public ushort Index => Number;

        /// <summary>
        /// Whether the domain is connected to what it stands for: an I/O, slot or component says so;
        /// any other domain is not.
        /// </summary>
        public bool IsConnected =>
            this is Io io ? io.IsConnected : this is Slot slot ? slot.IsConnected : this is Component component && component.IsConnected;

        protected override Address EntityAddress => Address;

        public virtual Address Address => Parent.Address.CreateNested(Number, IOStyle);

        public string Name
        {
            get { return name; }
            set
            {
                var oldName = name;
                if (oldName == value) { return; }
                name = value;
                NameChanged?.Invoke(this, new NameChangedEventArgs(oldName, value));
            }
        }

        public event EventHandler<NameChangedEventArgs> NameChanged;

        /// <summary>Puts the sub domains in the order <paramref name="order"/> gives them.</summary>
        protected void ReorderSubDomains(Func<List<Domain>, List<Domain>> order)
        {
            lock (subDomains)
            {
                var ordered = order(subDomains.ToList());
                subDomains.Clear();
                subDomains.AddRange(ordered);
            }
        }

        public IEnumerable<Domain> SubDomains
        {
            get { lock (subDomains) { return subDomains.ToArray(); } }
        }

        /// <summary>A slot's own arrangement; the default one for the domains below any other domain.</summary>
        Arrangement IHasSubDomains.ArrangementOfSubDomains => (this as Slot)?.ArrangementOfSubDomains ?? default(Arrangement);

        /// <summary>
        /// The domain at <paramref name="address"/> in the tree from this one, or null.
        /// </summary>
        public Domain Get(Address address)
        {
            if (Address.Equals(address)) { return this; }
            return SubDomains.Select(sub => sub.Get(address)).FirstOrDefault(found => found != null);
        }

        public IEnumerable<Parameter> Parameters
        {
            get { lock (parameters) { return parameters.ToArray(); } }
        }

        /// <summary>
        /// Publishes network parameters for this domain; a parameter already associated is not
        /// added again.
        /// </summary>
        public void AssociateParameters(params Parameter[] newParameters)
        {
            lock (parameters)
            {
                parameters.AddRange(newParameters.Where(p => !parameters.Contains(p)).Distinct());
            }
            ParametersChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ClearParameters()
        {
            lock (parameters) { parameters.Clear(); }
            ParametersChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised when parameters are associated with the domain or cleared from it.</summary>
        internal event EventHandler ParametersChanged;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops the domain's parameters and takes it out of its parent's tree.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) { return; }
            NameChanged = null;
            ClearParameters();
            if (Parent != null)
            {
                lock (Parent.subDomains) { Parent.subDomains.Remove(this); }
            }
        }

        public override string ToString() => $"{Name} [{Address}]";

        /// <summary>The domain's name, with its address where addresses are asked for.</summary>
        public string ToDecoratedString(DecoratedStringFlags flags = DecoratedStringFlags.Defaults) =>
            flags.HasBitFlag(DecoratedStringFlags.UseFullNames) ? $"{FullName} [{Address}]"
            : flags.HasBitFlag(DecoratedStringFlags.NetAddresses) ? ToString() : Name;

        /// <summary>The names of the domains from the host down to this one, joined by dots.</summary>
        private string FullName => Parent == null ? Name : Parent.FullName + DomainName.Separator + Name;
    }
}
