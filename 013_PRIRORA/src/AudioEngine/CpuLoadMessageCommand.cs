/*
 * Asks a DSP for a CPU-load report, parses the reply into LoadData and passes it to displays, and
 * logs the DMA error notices the DSP pushes. CommandAttribute handles the messages and builds a
 * SymbolHelper when it is constructed. That helper fetches a first report at once, then re-fetches
 * or resets when displays ask. The static OpenSolution prints a parsed report as console tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace AudioEngine
{
	internal class CommandAttribute
	{
		private readonly DspConnections dspConnections;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("DspLoadData");

		public CommandAttribute(DspConnections connections)
		{
			dspConnections = connections;
			// Registers OnDmaErrors as the handler for group 48 before the SymbolHelper is built.
			dspConnections.DeployGroup(48, OnDmaErrors);
			// The helper is not stored here. Its constructor sends a load query at once, so
			// dspConnections must already be assigned.
			new SymbolHelper(this);
		}

		private void OnDmaErrors(PaneInfo message)
		{
			uint totalErrors = message.FindVector();
			// The log line says whether the sending connection is the active DSP or the dormant
			// one.
			trace.TraceEvent(TraceEventType.Error, 0, "New DMA errors on {0} DSP (\"{1}\"), total errors={2}", dspConnections.MessageSourceIsActiveConnection(message.AttachMenuItem) ? "Active" : "Dormant", message.AttachMenuItem.DisplayName, totalErrors);
		}

		public void ExtractDrive(Connection connection = null)
		{
			// Sends message 45 without waiting for a reply. With no connection given, it goes to
			// whichever connection is active at call time.
			TxMessage txMessage = TxMessage.Allocate(44, 128);
			(connection ?? dspConnections.ActiveConnection).SendMessage(txMessage, true);
		}

		/// <summary>
		/// Sends message 45 and waits for the reply, or returns null if there is none. Fields are
		/// read in the exact order they are packed, so any change to the reply layout must be
		/// matched here.
		/// </summary>
		public LoadData DeployDeployment(Connection connection = null)
		{
			TxMessage txMessage = TxMessage.Allocate(45, 128);
			PaneInfo reply = (connection ?? dspConnections.ActiveConnection).DisconnectControl(txMessage, true);
			if (reply == null)
			{
				return null;
			}
			LoadData loadData = new LoadData
			{
				DmaErrors = reply.FindVector(),
				TotalDmaErrors = reply.FindVector(),
				SampleCount = reply.SelectLine(),
				RebalanceCount = reply.FindVector()
			};
			uint compute;
			// Compute records have no count. The list ends when uint.MaxValue is read where the
			// next compute id would be.
			while ((compute = reply.FindVector()) != uint.MaxValue)
			{
				ComputeData computeData = new ComputeData
				{
					Compute = compute,
					ComputeName = reply.AddTextFile(),
					ComputeType = reply.FindVector(),
					Funcs = new List<FuncData>()
				};
				// Each compute has funcListCount lists, and each list ends with its own
				// uint.MaxValue. A count of 2 therefore reads two terminators, and all functions
				// go into the one Funcs list.
				uint funcListCount = reply.FindVector();
				for (int i = 0; i < funcListCount; i++)
				{
					uint func;
					while ((func = reply.FindVector()) != uint.MaxValue)
					{
						computeData.Funcs.Add(new FuncData
						{
							Func = func,
							FuncType = reply.ResolveActivity(),
							Num = reply.FindVector(),
							Size = reply.FindVector(),
							Thread = reply.FindVector(),
							Item = reply.FindVector(),
							AverageTime = reply.ResolveAssembly(),
							MaxTime = reply.ResolveAssembly(),
							Load = reply.ResolveAssembly()
						});
					}
				}
				loadData.Computes.Add(computeData);
			}
			uint threadCount = reply.FindVector();
			for (int j = 0; j < threadCount; j++)
			{
				ThreadData item = new ThreadData
				{
					ComputesAverageTime = reply.ResolveAssembly(),
					ComputesMaxTime = reply.ResolveAssembly(),
					AllAverageTime = reply.ResolveAssembly(),
					AllMaxTime = reply.ResolveAssembly()
				};
				loadData.Threads.Add(item);
			}
			return loadData;
		}

		/// <summary>
		/// Prints one row per function with its compute's columns repeated, then one row per thread
		/// numbered from 0, then the counters. A null report prints nothing.
		/// </summary>
		internal static void OpenSolution(LoadData loadData)
		{
			if (loadData == null)
			{
				return;
			}
			Console.Out.WriteLine();
			Console.Out.WriteLine("Cpt  Name    Type  FnType  Num   Size  Thd  Itm    Ave    Max   Load  LoadErr");
			foreach (ComputeData compute in loadData.Computes)
			{
				foreach (FuncData func in compute.Funcs)
				{
					// A Load of exactly -1 leaves Load and LoadErr blank. Otherwise LoadErr is
					// Load minus Ave with its sign, so Load 0.750 and Ave 0.500 print +0.250.
					Console.Out.WriteLine("{0, -3}  {1, -6}  {2, -4}  {3, 6}  {4, 3}  {5, 5}  {6, 3}  {7, 3}  {8:0.000}  {9:0.000}  " + (func.Load.Equals(-1f) ? "     " : "{10:0.000}  ") + (func.Load.Equals(-1f) ? "       " : "{11: +0.000; -0.000}"), compute.Compute, compute.ComputeName, compute.ComputeType, func.FuncType, func.Num, func.Size, func.Thread, func.Item, func.AverageTime, func.MaxTime, func.Load, func.Load - func.AverageTime);
				}
			}
			Console.Out.WriteLine();
			Console.Out.WriteLine("Thd  CptAve  AllAve  AllMax");
			for (int i = 0; i < loadData.Threads.Count; i++)
			{
				Console.Out.WriteLine("{0, -3} {1: 0.000}  {2: 0.000}  {3: 0.000}", i, loadData.Threads[i].ComputesAverageTime, loadData.Threads[i].AllAverageTime, loadData.Threads[i].AllMaxTime);
			}
			Console.Out.WriteLine();
			Console.Out.WriteLine("DmaErrs={0} (Total={1}), SampleCount={2}, RebalCount={3}", loadData.DmaErrors, loadData.TotalDmaErrors, loadData.SampleCount, loadData.RebalanceCount);
		}
	}
	internal class SymbolHelper : AssignerFunction
	{
		protected static SeverityTraceSource nodeCollection = new SeverityTraceSource("LoadDataAssignerFunction", SourceLevels.Information);

		private readonly CommandAttribute dspLoad;

		public SymbolHelper(CommandAttribute loadSource)
			: base("DSPLoadData", AssignerRegularity.DSP, 0, 0, DisplayAs.DSPCPULoad, null, InputValidity.Valid)
		{
			dspLoad = loadSource;
			InsertBookmark();
		}

		protected override void Input(ValueEventArgs e)
		{
			LoadDataRequest loadDataRequest = ((LoadDataValueEventArgs)e).LoadDataRequest;
			// Reset only sends the reset message and does not re-query, so displays keep the old
			// report until a Refresh. Any other request value is ignored.
			if (loadDataRequest == LoadDataRequest.Reset)
			{
				dspLoad.ExtractDrive();
			}
			else if (loadDataRequest == LoadDataRequest.Refresh)
			{
				InsertBookmark();
			}
		}

		public void InsertBookmark()
		{
			// Queries the active connection. A missing reply is sent on to displays as a null
			// report tagged Status.
			LoadData loadData = dspLoad.DeployDeployment();
			SendToDisplays(new LoadDataValueEventArgs(loadData, LoadDataRequest.Status));
		}
	}
	internal class ActionOptions
	{
		public static int valuesDisposed;
	}
}
