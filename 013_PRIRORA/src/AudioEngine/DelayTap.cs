/*
 * Holds one tap's settings for MultiTapDelayProcess, which reads and writes these public fields
 * directly when sending and checking. Reset, which the constructor also runs, restores defaults
 * and allocates a fresh band-pass array of NumBpCoeffsPerTap zeros.
 */
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
  class DelayTap
  {
    public double gain;
    public double delayTime;
    public double feedback;
    public int filterType;
    public float coeffLPHP;
    public float[] coeffsBP;
    public float lfoDelta;
    public double lfoDepth;

    public DelayTap()
    {
      Reset();
    }

    public void Reset()
    {
        gain = 0;
        delayTime = 44100;
        feedback = 0;
        filterType = 0;
        coeffLPHP = 1;
        coeffsBP = new float[ MultiTapDelayProcess.NumBpCoeffsPerTap];
        for (int i = 0; i < MultiTapDelayProcess.NumBpCoeffsPerTap; ++i)
        {
          coeffsBP[i] = 0.0f;
        }
        lfoDelta = 0.0f;
        lfoDepth = 0.0;
    }
  }
}
