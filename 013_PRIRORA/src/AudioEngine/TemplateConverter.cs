/*
 * Pairs a MethodDictionary and a BrooklynSoftwareUpdateFunction built from the same file and id,
 * and forwards each hardware variant or reset to both, the 124 function first.
 */
using PRIRORA.RalneRen.Platform;

namespace AudioEngine
{
	using DspHardwareVariant = ConsoleHardwareConfiguration.DspSoundCardHardwareVariant;

	internal class TemplateConverter
	{
		private readonly MethodDictionary evaluationConfig;
		private readonly BrooklynSoftwareUpdateFunction deploymentSettings;

		public TemplateConverter(string file, string id)
		{
			evaluationConfig = new MethodDictionary(file, id);
			deploymentSettings = new BrooklynSoftwareUpdateFunction(file, id);
		}

		private MethodDictionary Version124Func => evaluationConfig;

		private BrooklynSoftwareUpdateFunction Version120Func => deploymentSettings;

		public void ConnectDevice(DspHardwareVariant variant)
		{
			Version124Func.ShowBuilder(variant);
			Version120Func.ShowBuilder(variant);
		}

		/// <summary>
		/// Calls BatchBuildFunction on both, in the same order that ConnectDevice uses.
		/// </summary>
		public void ExtractDrive()
		{
			Version124Func.BatchBuildFunction();
			Version120Func.BatchBuildFunction();
		}
	}
}
