using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.UtilsLib;
// ReSharper disable VirtualMemberCallInConstructor

namespace PRIRORA.TalbeVik
{
	/// <summary>
	/// Base for an application whose startup is a tree of init steps under one top-level section;
	/// derived classes fill in the parameters and the order by overriding the two Configure hooks.
	/// </summary>
	public abstract class PriroraApp
	{
		/// <summary>
		/// One trace source shared by every instance and by the init elements and signal/wait pairs
		/// built here, so all startup tracing shares the name "PriroraApp.Initialisation".
		/// </summary>
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraApp.Initialisation",
		                                                                                SourceLevels.Information);

		private readonly InitTimer externalInitTimer = new InitTimer();
		private readonly InitSection topLevelInitSection = new InitSection(nameof(TopLevelInitSection), false);
		private readonly InitParameters initParameters = new InitParameters();
		private DateTime initStartTime;

		protected InitTimer InitTimer => externalInitTimer;

		protected InitSection TopLevelInitSection => topLevelInitSection;

		protected InitParameters InitParameters => initParameters;

		protected DateTime InitStartTime
		{
			get => initStartTime;
			private set => initStartTime = value;
		}

		#region Open

		/// <summary>
		/// Runs the whole startup once; InitStartTime is stamped first so the completion trace
		/// measures from before any configuration.
		/// </summary>
		public void PerformInit()
		{
			// Taken before ConfigureInitParameters so that time spent in the derived configuration
			// hooks is counted in the startup duration.
			InitStartTime = DateTime.Now;

			// Set the parameters for this instance.
			ConfigureInitParameters();

			// Set the initialisation order
			ConfigureInitOrder();

			// Look at the parameters in this case because we're interested in what's been configured in our derived class.
			if (InitParameters.TryGetParameter("PerformInit.ShowOnly", out bool showOnly) && showOnly)
			{
				// Show the initialisation order and parameters, but don't do anything else.
				ShowInitOrder();
				ShowInitParams();

				// In show-only mode the process stays up for one minute (60000 ms) and then
				// returns without running any init step.
				Thread.Sleep(60000);
			}
			else
			{
				// The bit that does all the work.
				TopLevelInitSection.PerformInit(InitParameters);
			}
		}

		#endregion

		/// <summary>
		/// Both hooks are called from PerformInit, not the constructor; parameters are configured
		/// before the order so order setup can read them.
		/// </summary>
		protected virtual void ConfigureInitOrder() { }
		protected virtual void ConfigureInitParameters() { }

		protected InitElement CreateInitElement(string name, InitElementImpl impl)
		{
			// Every element shares the app's trace source and InitTimer, so ShowInitTimes reports
			// all elements together.
			return new InitElement(s_trace, InitTimer, name, impl);
		}

		protected static void CreateInitEventSignalAndWaitPair(string eventName,
			out InitEventSignal initEventSignal, out InitEventWait initEventWait)
		{
			InitEventSignalWait.CreateSignalAndWaitPair(s_trace, eventName, out initEventSignal, out initEventWait);
		}

		/// <summary>
		/// Meant to run as an init step on the thread that called PerformInit; the name defaults to
		/// "Main" when no parameter is given.
		/// </summary>
		protected void AddMainThreadToThreadManager(InitParameters parameters)
		{
			if (!parameters.TryGetParameter("AddMainThreadToThreadManager.ThreadName", out string threadName))
			{
				threadName = "Main";
			}

			// Add this thread to the known thread pool.
			ThreadManager.Add((string)null);

			// Name this thread.
			Thread.CurrentThread.Name = threadName;
		}

		/// <summary>
		/// The parameters argument is unused; the signature matches the other init step methods
		/// that take InitParameters.
		/// </summary>
		protected void CompleteTrace(InitParameters parameters )
		{
			s_trace.StatupComplete(InitStartTime);
		}

		/// <summary>
		/// Prompt defaults to "PRIRORA"; port, console flag and log identifier keep their out
		/// defaults (0, false, null) when the parameters are absent.
		/// </summary>
		protected void InitTelnetAndSeverity(InitParameters parameters)
		{
			if (!parameters.TryGetParameter("InitTelnetAndSeverity.Prompt", out string telnetPrompt))
			{
				telnetPrompt = "PRIRORA";
			}

			parameters.TryGetParameter("InitTelnetAndSeverity.TelnetPort", out int telnetPort);

			parameters.TryGetParameter("InitTelnetAndSeverity.ReadFromConsole", out bool readFromConsole);
			parameters.TryGetParameter("InitTelnetAndSeverity.ExtraLogIdentifier", out string extraLogIdentifier);

			// Engage the command line interface.
			TelnetAndSeverityInit.InitTelnetAndSeverity(telnetPrompt, UtilsLib.ProcessUtil.IsInDevelopmentMode, telnetPort,
			                                            readFromConsole, extraLogIdentifier);

			// Record a successful initialisation.
			parameters.AddParameter("InitTelnetAndSeverity.SeverityInitialised", true);
		}

		/// <summary>
		/// Registers the Initialisation command level; it needs the Interp singleton, so it belongs
		/// after telnet and severity setup in the init order.
		/// </summary>
		protected void AddInitialisationCommands()
		{
			CmdLevel initLevel = new CmdLevel("Initialisation", "Init Diagnostics");
			initLevel.AddCmd(new Cmd("ShowInitOrder", "Prints out the initialisation order.", ShowInitOrder));
			initLevel.AddCmd(new Cmd("ShowInitParams", "Prints out the initialisation parameters.", ShowInitParams));
			initLevel.AddCmd(new Cmd("ShowInitTimes", "Show how long init took.", ShowInitTimes));

			// Add the Initialisation level to the root of the interpreter.
			Singleton<Interp>.Instance.AddCmd(initLevel);
		}

		private void ShowInitOrder()
		{
			StringBuilder output = new StringBuilder();
			output.AppendLine("Init Order:");
			TopLevelInitSection.Print(output, "");

			Console.Write(output.ToString());
		}

		private void ShowInitParams()
		{
			StringBuilder output = new StringBuilder();
			output.AppendLine("Init Params:");
			InitParameters.Print(output);

			Console.Write(output.ToString());
		}

		private void ShowInitTimes()
		{
			InitTimer.Show();
		}
	}
}
