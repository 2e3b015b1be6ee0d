/*
 * Maps MemoryContext values to SampleRate types through a fixed table. SplitFunction is an
 * extension method that returns false, with the default type, for any context not in the table.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
	internal static class TextFileConverter
	{
		/// <summary>
		/// Ten of the eleven contexts are mapped; cancelHeader is absent, so it always gives false.
		/// </summary>
		private static readonly Dictionary<MemoryContext, SampleRate> sampleRateTypes = new Dictionary<MemoryContext, SampleRate>
		{
			{
				MemoryContext.valuesDisposed,
				SampleRate.ActualSampleRate
			},
			{
				MemoryContext.rootWindow,
				SampleRate.ExternalLock
			},
			{
				MemoryContext.parentNames,
				SampleRate.WordClockLock
			},
			{
				MemoryContext.dataInstance,
				SampleRate.NominalSampleRate
			},
			{
				MemoryContext.queryEnabled,
				SampleRate.SampleRateStatus
			},
			{
				MemoryContext.outputToken,
				SampleRate.SelectedSampleRateSource
			},
			{
				MemoryContext.wrapperToken,
				SampleRate.ActualRedundSampleRate
			},
			{
				MemoryContext.versionSet,
				SampleRate.RunningConfigFileSampleRate
			},
			{
				MemoryContext.currentWindow,
				SampleRate.SyncAlgo
			},
			{
				MemoryContext.currentPath,
				SampleRate.DeviceConfigurationName
			}
		};

		public static bool SplitFunction(this MemoryContext context, out SampleRate type)
		{
			// TryGetValue sets the out value to default when the key is missing.
			return sampleRateTypes.TryGetValue(context, out type);
		}
	}
}
