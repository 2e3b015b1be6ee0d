/*
 * Declares process contracts: write-only read and write groups, function generator settings, and a
 * two-size matrix mixer enum.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
	public interface IFormattableProcess
	{
		uint WriteGroup { set;  }
		uint ReadGroup { set;  }
	}

	public interface IFunctionGeneratorProcess
	{
		GeneratorFunction FunctionType { get; set; }
		float Gain { get; set; }
		uint VariableToneFreqHz { get; set; }
	}

	public enum MatrixMixerSize
	{
		Small,
		Large
	}
}
