/*
 * Polls a DSP for load statistics and logs DMA error notices it sends. DspLoadMonitor registers a
 * DMA error handler on the shared DspConnections, then builds a LoadDataAssignerFunction that
 * keeps a back reference to it. That function turns Get inputs into a request that does not wait
 * for a reply. It turns Render inputs into a blocking request, whose parsed LoadData tree of
 * computes, functions and threads it sends to displays. PrintLoadData writes the same tree to the
 * console as tables.
 */
using System.Collections.Generic;

namespace AudioEngine
{
    using System;
    using System.Diagnostics;
    using PRIRORA.AssignerLib;
    using PRIRORA.AudioEngineLib;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik.IO;
    using PRIRORA.NetworkTypes;

    internal class DspLoadMonitor
    {
        /// <summary>
        /// Command numbers identify message types on the connection: 48 arrives from the DSP, while
        /// 44 and 45 are sent to it.
        /// </summary>
        private const int DmaErrorCommand = 48;
        private const int LoadRequestCommand = 44;
        private const int LoadReplyCommand = 45;
        private const int MessageSize = 128;

        /// <summary>
        /// Shared connection set; when the send methods get a null connection, they fall back to
        /// its ActiveConnection.
        /// </summary>
        private readonly DspConnections connections;

        public DspLoadMonitor(DspConnections connection)
        {
            this.connections = connection;
            // DMA error reports from both active and dormant DSPs reach OnDmaErrorCommand, which
            // labels the source itself.
            this.connections.RegisterHandler(DmaErrorCommand, new Connection.StubInfo(this.OnDmaErrorCommand));

            // The constructor of LoadDataAssignerFunction immediately fetches load data through this
            // resolver, so the connections must be set first.
            var loadDataAssignerFunction = new LoadDataAssignerFunction(this);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspLoadData");

        private void OnDmaErrorCommand(RxMessage rxMsg)
        {
            // The message carries one unsigned count, which is logged as the total. The source is
            // called Active or Dormant by checking it against the active connection.
            uint dmaErrors = rxMsg.ReadUInt();

            s_trace.TraceEvent(
                TraceEventType.Error, 
                0, 
                "New DMA errors on {0} DSP (\"{1}\"), total errors={2}", 
                this.connections.MessageSourceIsActiveConnection(rxMsg.ResolveMenuItem) ? "Active" : "Dormant", 
                rxMsg.ResolveMenuItem.DisplayName, 
                dmaErrors);
        }

        public void SendLoadRequest(Connection connectionToLoad = null)
        {
            // Sends command 44 and returns at once; no reply is read here.
            TxMessage request = TxMessage.Allocate(LoadRequestCommand, MessageSize);

            (connectionToLoad ?? this.connections.ActiveConnection).SendMessage(request, true);
        }

        public LoadData RequestLoadData(Connection connectionToLoad = null)
        {
            // Unlike SendLoadRequest, this sends command 45 and blocks for the reply, which it
            // then parses field by field in a fixed order.
            TxMessage request = TxMessage.Allocate(LoadReplyCommand, MessageSize);

            RxMessage reply = (connectionToLoad ?? this.connections.ActiveConnection).SendMessageWaitReply(request, true);

            // A missing reply yields null; PrintLoadData prints nothing for it, and
            // PublishLoadData still passes it to displays.
            if (reply == null)
            {
                return null;
            }

            // Header fields are read in wire order: two unsigned DMA error counts, a 64-bit sample
            // count, then the rebalance count.
            LoadData result = new LoadData
                              {
                                  DmaErrors = reply.ReadUInt(), 
                                  TotalDmaErrors = reply.ReadUInt(), 
                                  SampleCount = reply.ReadUInt64(), 
                                  RebalanceCount = reply.ReadUInt()
                              };

            uint cptIdx;
            // Compute records repeat until an index equal to UInt32.MaxValue is read; that marker
            // ends the list and is not stored.
            while ((cptIdx = reply.ReadUInt()) != UInt32.MaxValue)
            {

                ComputeData cpt = new ComputeData
                                  {
                                      Compute = cptIdx, 
                                      ComputeName = reply.ReadString(), 
                                      ComputeType = reply.ReadUInt(), 
                                      Funcs = new List<FuncData>()
                                  };
                // f advances only when a MaxValue marker is read, and each valid function record
                // is added through continue without advancing it. For example, numFuncs 1 with
                // indices 3, 7, MaxValue adds two functions and then stops.
                uint numFuncs = reply.ReadUInt();
                int f = 0;
                while (f < numFuncs)
                {
                    uint funcIdx = reply.ReadUInt();
                    if (funcIdx != UInt32.MaxValue)
                    {
                        cpt.Funcs.Add(new FuncData
                                      {
                                          Func = funcIdx, 
                                          FuncType = reply.ReadInt(), 
                                          Num = reply.ReadUInt(), 
                                          Size = reply.ReadUInt(), 
                                          Thread = reply.ReadUInt(), 
                                          Item = reply.ReadUInt(), 
                                          AverageTime = reply.ReadFloat(), 
                                          MaxTime = reply.ReadFloat(), 
                                          Load = reply.ReadFloat()
                                      });
                        continue;
                    }
                    f++;
                }
                result.Computes.Add(cpt);
            }

            // After the compute list comes a thread count, then four floats per thread: compute
            // average and max, then overall average and max.
            uint numThreads = reply.ReadUInt();
            for (int t = 0; t < numThreads; t++)
            {
                ThreadData td = new ThreadData
                                {
                                    ComputesAverageTime = reply.ReadFloat(), 
                                    ComputesMaxTime = reply.ReadFloat(), 
                                    AllAverageTime = reply.ReadFloat(), 
                                    AllMaxTime = reply.ReadFloat()
                                };
                result.Threads.Add(td);
            }
            return result;
        }

        internal static void PrintLoadData(LoadData load)
        {
            if (load == null)
            {
                return;
            }

            Console.Out.WriteLine();
            Console.Out.WriteLine("Cpt  Name    Type  FnType  Num   Size  Thd  Itm    Ave    Max   Load  LoadErr");
            foreach (ComputeData computeData in load.Computes)
            {
                foreach (FuncData func in computeData.Funcs)
                {
                    // A Load of exactly -1 blanks the Load and LoadErr columns. Otherwise LoadErr
                    // is Load minus AverageTime with an explicit sign, so Load 0.250 and Ave 0.200
                    // print " +0.050".
                    Console.Out.WriteLine(
                        "{0, -3}  {1, -6}  {2, -4}  {3, 6}  {4, 3}  {5, 5}  {6, 3}  {7, 3}  {8:0.000}  {9:0.000}  " + 
                        (func.Load.Equals(-1f) ? "     " : "{10:0.000}  ") + 
                        (func.Load.Equals(-1f) ? "       " : "{11: +0.000; -0.000}"),
                        computeData.Compute, 
                        computeData.ComputeName, 
                        computeData.ComputeType, 
                        func.FuncType, 
                        func.Num, 
                        func.Size, 
                        func.Thread, 
                        func.Item, 
                        func.AverageTime, 
                        func.MaxTime, 
                        func.Load, 
                        func.Load - func.AverageTime);
                }
            }
            Console.Out.WriteLine();
            Console.Out.WriteLine("Thd  CptAve  AllAve  AllMax");
            // The list position is printed as the thread number. ComputesMaxTime is parsed but not
            // shown in this table.
            for (int i = 0; i < load.Threads.Count; i++)
            {
                Console.Out.WriteLine(
                    "{0, -3} {1: 0.000}  {2: 0.000}  {3: 0.000}", 
                    i, 
                    load.Threads[i].ComputesAverageTime, 
                    load.Threads[i].AllAverageTime, 
                    load.Threads[i].AllMaxTime);
            }
            Console.Out.WriteLine();
            Console.Out.WriteLine(
                "DmaErrs={0} (Total={1}), SampleCount={2}, RebalCount={3}", 
                load.DmaErrors, 
                load.TotalDmaErrors, 
                load.SampleCount, 
                load.RebalanceCount);
        }
    }

    /// <summary>
    /// Assigner function named DSPLoadData that links display requests to the monitor. Its Input
    /// chooses between a request that does not wait and a blocking fetch-and-publish.
    /// </summary>
    internal class LoadDataAssignerFunction : AssignerFunction
    {
        private readonly DspLoadMonitor nodeResolver;

        public LoadDataAssignerFunction(DspLoadMonitor nodeResolver)
            : base(
                name: "DSPLoadData", 
                regularity: AssignerRegularity.Network, 
                regular: 0, 
                index: 0, 
                displayAs: DisplayAs.DspLoadData, 
                initialValue: null, 
                inputValid: InputValidity.ValueOnly, 
                outputValid: OutputValidity.ValueOnly, 
                displayUnits: DisplayUnits.Hex, 
                baseColour: LedColourType.Standard, 
                addFunction: true)
        {
            this.nodeResolver = nodeResolver;
            this.PublishLoadData();
        }

        protected static SeverityTraceSource s_trace = new SeverityTraceSource(
            "LoadDataAssignerFunction", 
            SourceLevels.Information);

        protected override void Input(ValueEventArgs e)
        {
            // The cast throws for any other ValueEventArgs type. A LoadDataRequest other than Get
            // or Render, such as None, is ignored.
            LoadDataRequest requestType = ((LoadDataValueEventArgs) e).LoadDataRequest;

            switch (requestType)
            {
                case LoadDataRequest.Get:
                    // Only asks the DSP for load data; nothing is sent to displays on this path.
                    this.nodeResolver.SendLoadRequest();
                    break;
                case LoadDataRequest.Render:
                    this.PublishLoadData();
                    break;
            }
        }

        public void PublishLoadData()
        {
            LoadData loadData = this.nodeResolver.RequestLoadData();
            // Published values carry LoadDataRequest.None, the value Input ignores.
            this.SendToDisplays(new LoadDataValueEventArgs(loadData, LoadDataRequest.None));
        }
    }
}
