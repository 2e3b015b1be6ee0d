using System;
using System.Collections.Generic;
using PRIRORA.IONet.Domains;

namespace PRIRORA.RoutingEngine.IO
{
    /// <summary>A source or destination that routes can be made from or to.</summary>
    public interface IRoutable
    {
        /// <summary>Handy name to display.</summary>
        string RouteName { get; }

        /// <summary>The position in the signal path where this routable is assigned.</summary>
        PRIRORA.NetworkTypes.RoutingAssignerArgs.RoutingPoint RoutingPoint { get; }
    }

    /// <summary>Something that holds a place in an indexed range.</summary>
    public interface IIndexed<out TIndex>
    {
        TIndex Index { get; }
    }

    /// <summary>How the legs of an IO changed.</summary>
    public enum LegsConfigChangeStyle
    {
        /// <summary>The legs were built anew.</summary>
        Rebuilt,
        /// <summary>Legs were added or removed; the others stay.</summary>
        Adjusted,
    }

    /// <summary>An IO made of legs (its components), whose number may change.</summary>
    public interface IHasLegs
    {
        int NumLegs();
        ILabelsFormat FormatLabeller { get; }
        event EventHandler<LegsConfigChangeEventArgs> NumLegsChanged;
    }

    /// <summary>Labels an IO and its components with the names of its format.</summary>
    public interface ILabelsFormat
    {
        void TagIoWithFormatName(Io ioDomain);
        IEnumerable<string> ComponentLabels { get; }
    }
}
