/*
 * Three small internal contracts: one exposes node and request counts, one exposes a validity
 * check, disconnection and a Closed event, and one exposes a single Refresh call.
 */
using System;

namespace AssignerGroups.Debugger
{
    internal interface ITreeStatistics
    {
        Int32 NodeCount { get; }

        Int32 RequestCount { get; }
    }

    // ##################################################################################################

    internal interface IViewTree
    {
        event EventHandler Closed;

        Boolean IsValid();

        void Disconnect();
    }

    // ##################################################################################################

    internal interface IRefreshable
    {
        void Refresh();
    }
}
