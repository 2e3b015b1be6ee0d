/*
 * Defines the console command "Assign", which takes ten mandatory arguments describing a function
 * and a control and passes them to the shared assigner instance. The Cmd object is built once per
 * instance in a field initializer and exposed through the Cmd property. When the interpreter
 * invokes the command, the static handler AssignByName reads the typed values by argument name,
 * prints both descriptions to the console, and then performs the assignment.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace Assigner
{
	internal sealed class AssignFunctionCommand
	{
		/// <summary>
		/// The first five arguments describe the function and the last five the control. The names
		/// given here are the keys AssignByName looks up, so renaming an argument means changing
		/// the matching lookup as well.
		/// </summary>
		private readonly Cmd cmdName =
				new Cmd
				(
					"Assign", "Assign a function to a control", AssignByName,

					new MandatoryArgument("function name", "Function name"),
					new MandatoryArgument("function regularity", "Function regularity"),
					new MandatoryArgument("function regular", "Function regular"),
					new MandatoryArgument("function index", "Function index"),
					new MandatoryArgument("function location", "Function location"),

					new MandatoryArgument("control name", "Control name"),
					new MandatoryArgument("control regularity", "Control regularity"),
					new MandatoryArgument("control regular", "Control regular"),
					new MandatoryArgument("control index", "Control index"),
					new MandatoryArgument("control location", "Control location")
				);

		public AssignFunctionCommand()
		    : base()
		{
		}

		public Cmd Cmd
		{
			get
			{
				return this.cmdName;
			}
		}

		private static void AssignByName(UserArgumentValues args)
		{
			// Get values for function arguments
			string functionName;
			args.GetValueForArgument("function name", out functionName);
			AssignerRegularity functionRegularity;
			// Regularity and location are read through the enum getter, and regular and index
			// through the Int32 getter, rather than as raw strings.
			args.GetEnumValueForArgument<AssignerRegularity>("function regularity", out functionRegularity);
			int functionRegular;
			args.GetInt32ValueForArgument("function regular", out functionRegular);
			int functionIndex;
			args.GetInt32ValueForArgument("function index", out functionIndex);
			AssignerFunctionLocation functionLocation;
			args.GetEnumValueForArgument<AssignerFunctionLocation>("function location", out functionLocation);

			// Get values for control arguments
			string controlName;
			args.GetValueForArgument("control name", out controlName);
			AssignerRegularity controlRegularity;
			args.GetEnumValueForArgument<AssignerRegularity>("control regularity", out controlRegularity);
			int controlRegular;
			args.GetInt32ValueForArgument("control regular", out controlRegular);
			int controlIndex;
			args.GetInt32ValueForArgument("control index", out controlIndex);
			AssignerControlLocation controlLocation;
			args.GetEnumValueForArgument<AssignerControlLocation>("control location", out controlLocation);

			Console.WriteLine();
			Console.WriteLine("Function to assign: [{0} {1} {2} {3} {4}]", functionName, functionRegularity, functionRegular,
				functionIndex, functionLocation);
			Console.WriteLine("Control to assign to: [{0} {1} {2} {3} {4}]", controlName, controlRegularity, controlRegular,
				controlIndex, controlLocation);
			// The assigner takes the control first and the function second, which is the reverse
			// of the order the arguments are entered in.
			Console.WriteLine();

			// Assign
			PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(controlName, controlRegularity, controlRegular, controlIndex,
				controlLocation, functionName, functionRegularity, functionRegular, functionIndex, functionLocation);
		}
	}
}
