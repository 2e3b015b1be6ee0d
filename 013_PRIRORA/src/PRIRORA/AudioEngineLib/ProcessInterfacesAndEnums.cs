/*
 * Declares small contracts for DSP process blocks: meter and graph ID lists, biquad coefficients,
 * and gain and sample-rate setters. It also declares enums for dynamics sidechain detection,
 * filter types and binaural renderer input formats.
 */
namespace PRIRORA.AudioEngineLib
{
	public interface IMeteredProcessBlock
	{
		System.Collections.Generic.IReadOnlyList<MeterID> MeterIDList { get; }
	}

	public interface IGraphableProcessBlock
	{
		System.Collections.Generic.IReadOnlyList<MeterGraphID> MeterGraphIDList { get; }
	}

	public interface IBiquadProcess
	{
		void SetBiquadCoeffs(int biquad, double a, double b, double c, double d, double e);
		double CombinedCoeffsE { set; }
		int NumBiquads { get; }
	}

	public interface IGainProcess
	{
		double Gain { set; }
	}

	public interface ISampleRateAwareProcess
	{
		double SampleRate { set; }
	}

	public enum DynamicsCompSidechainType
	{
		FeedForwardRms = 0,
		FeedForwardPeak,
		FeedForwardTruePeak,
		FeedBackPeak
	}

	public enum DynamicsDspFilterType
	{
		/// <summary>
		/// Unknown sits below the real types. These count up from Lp12 = 0, so Hp12 is 3 and
		/// BsCmpltry is 15.
		/// </summary>
		Unknown = -1,
		Lp12 = 0,
		Lp18,
		Lp24,
		Hp12,
		Hp18,
		Hp24,
		Bp,
		Bs,
		LpLr2,
		HpLr2,
		LpBw3,
		HpBw3,
		LpLr4,
		HpLr4,
		BpCmpltry,
		BsCmpltry
	};

    //BinauralRenderer
    public enum BinauralRendererInputFormat
    {
        /// <summary>
        /// Values run from 0 for Standard40 to 7 for Standard714, in the order listed.
        /// </summary>
        Standard40 = 0,
        Standard404,
        Standard51,
        Standard512,
        Standard514,
        Standard71,
        Standard712,
        Standard714
    };
} // namespaces
