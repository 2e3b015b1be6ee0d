/*
 * Maps one 16-bit memory word onto several equal-width device parameters, each in a consecutive
 * bit slice starting at the least significant bits. Derived types call StoreParameters once with
 * one parameter per slice. Until then, writes only change the cached word. Words arriving from
 * memory are split into slices and pushed into each parameter. SetParameterValue edits one slice
 * of the cached value and writes the whole word back. The cached _value is read and changed under
 * _settingLock on the read and write paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  ///   A BitFieldWord describes a memory word that is associated with one or more device parameters.
  /// </summary>
  public abstract class BitFieldWord : WordInMemory, IParameterBitField, IHostsDeviceParameters
  {
    private readonly byte _bitsPerParameter;
    private readonly string _parameterName;

    private DeviceParameter[] _deviceParameters;

    private readonly object _settingLock = new object();

    private readonly ushort _parameterMask;

    private ushort _value;

    protected BitFieldWord(BlockOfMemory.IContext context, uint localAddress, byte bitsPerParameter,
                           string parameterName)
      : base(context, localAddress)
    {
      PriroraAssert.Assert(context != null, "context must not be null");
      PriroraAssert.Assert(parameterName != null, "parameterName must not be null");

      _bitsPerParameter = bitsPerParameter;
      _parameterName = parameterName;

      // Mask of the low bitsPerParameter bits: 4 bits gives 2^4 - 1 = 15 (0x000F), 1 bit gives 1.
      _parameterMask = (ushort) (Math.Pow(2, _bitsPerParameter) - 1);
    }

    protected IEnumerable<int> ParameterIndices
    {
      get
      {
        // Integer division, so 4 bits gives indices 0..3, while 3 bits gives 5 slices and leaves
        // the top bit unused.
        var numParameters = 16 / _bitsPerParameter;
        return Enumerable.Range(0, numParameters);
      }
    }

    /// <summary>
    ///   Informs if the set of all device parameters by index is properly initialised (for quick, safe use)
    /// </summary>
    protected bool ParametersAreInitialised
    {
      get { return _deviceParameters != null && _deviceParameters.Length > 0; }
    }

    public sealed override DeviceParameter[] DeviceParameters
    {
      get
      {
        var parameters = _deviceParameters;
        PriroraAssert.Assert(parameters != null, "Derived type must store parameters at construction");
        return parameters;
      }
    }

    public override ushort Value
    {
      get
      {
        // access to '_value' is only thread-safe via lock
        lock (_settingLock)
        {
          return _value;
        }
      }
    }


    public string ParameterName
    {
      get { return _parameterName; }
    }

    /// <summary>
    /// Decodes from a fresh memory read, not from the cached _value; if the read fails it reports 0
    /// and returns false.
    /// </summary>
    public bool GetParameterValue(ushort parameterIndex, out ushort parameterValue)
    {
      ushort memValue;
      var gotValue = ReadValueFromMemory(out memValue);
      if (!gotValue)
      {
        parameterValue = 0;
        return false;
      }
      parameterValue = DecodeParameterValue(parameterIndex, memValue);
      return true;
    }

    private ushort DecodeParameterValue(ushort parameterIndex, ushort memoryValue)
    {
      // The slice index times its width gives the shift. With 4 bits, index 2 of 0x1234 shifts
      // right by 8 to 0x12, and the mask leaves 2.
      var bitsToLeftShift = parameterIndex*_bitsPerParameter; // this is the result we want
      return (ushort) ((memoryValue >> bitsToLeftShift) & _parameterMask);
    }

    protected sealed override void ProcessNewWordFromMemory(ushort wordInMemory)
    {
      lock (_settingLock)
      {
        // get all parameter values and update each within their own lock
        var needsUpdateAfterwards = false;
        foreach (var parameterIndex in ParameterIndices)
        {
          var parameterValue = DecodeParameterValue((ushort) parameterIndex, wordInMemory);

          var deviceParameter = GetParameterByIndex(parameterIndex);
          if (deviceParameter == null)
          {
            throw new InvalidOperationException(string.Format("Cannot get parameter at index {0}", parameterIndex));
          }

          // Every parameter must accept raw ushort values; any other type aborts processing of the
          // whole word with an exception.
          if (!(deviceParameter is INativeStorage<ushort>))
          {
            throw new InvalidCastException(string.Format("Cannot get parameter at index {0} as INativeStorage<UInt16>, type is {1}", parameterIndex, deviceParameter.GetType()));
          }
          INativeStorage<ushort> nativeParameter = (INativeStorage<ushort>) deviceParameter;
          // When a parameter does not accept its slice, the cached word keeps its earlier slice.
          // That cached word is then written back to memory once, after all slices are processed.
          var hasUpdated = nativeParameter.ProcessNativeValue(parameterValue);
          if (hasUpdated)
          {
            // by storing the parameter values, we ensure that write-backs to memory will not overwrite
            // parameter changes just because the last memory-read operation happened to be out-of-date
            var bitsToShift = parameterIndex*_bitsPerParameter;
            var parameterSettingMask = (ushort) ~(_parameterMask << bitsToShift);
            _value &= parameterSettingMask;
            var shiftedParameterValue = (ushort) (parameterValue << bitsToShift);
            _value |= shiftedParameterValue;
          }
          else
          {
            needsUpdateAfterwards = true;
          }
        }

        if (needsUpdateAfterwards)
        {
          WriteCurrentValueToMemory();
        }
      }
    }

    private DeviceParameter GetParameterByIndex(int parameterIndex)
    {
      PriroraAssert.Assert(parameterIndex >= 0, "parameterIndex must be >= 0");
      // Indices past the stored parameters throw instead of returning null.
      if (parameterIndex >= _deviceParameters.Length)
      {
        throw new ArgumentOutOfRangeException("parameterIndex");
      }
      return _deviceParameters[parameterIndex];
    }

    protected void StoreParameters(IEnumerable<DeviceParameter> deviceParameters)
    {
      // Must be called exactly once, with exactly one parameter per slice in slice order, before
      // any word from memory is processed.
      PriroraAssert.Assert(_deviceParameters == null, "Parameters should only be stored once");
      _deviceParameters = deviceParameters.ToArray();
      PriroraAssert.Assert(_deviceParameters.Length == ParameterIndices.Count(),
                        "Mismatch between parameters to store and parameter indices");
    }

    public override string ToString()
    {
      return string.Format("{0}.BitFieldWord[{1}][\"{2}\"]", Context, LocalAddress, ParameterName);
    }

    public bool SetParameterValue(ushort parameterIndex, ushort value)
    {
      // With no context or a read-only context, the cached value is left unchanged and false is
      // returned.
      if (!CanBeWrittenTo)
      {
        return false;
      }

      var bitsToShift = parameterIndex*_bitsPerParameter;
      var parameterSettingMask = (ushort) ~(_parameterMask << bitsToShift);
      // Example with 4 bits: _value 0x1234, index 1, value 0xA gives mask 0xFF0F. 0x1234 & 0xFF0F
      // = 0x1204, then OR with 0x00A0 gives 0x12A4.
      var shiftedParameterValue = (ushort) (value << bitsToShift);
      lock (_settingLock)
      {
        // ReSharper disable NonAtomicCompoundOperator
        _value = (ushort) ((_value & parameterSettingMask) | shiftedParameterValue);
        // ReSharper restore NonAtomicCompoundOperator
        if (ParametersAreInitialised)
        {
          // Before StoreParameters runs, the edit stays only in the cache and true is returned.
          // Afterwards, the result is that of the memory write.
          return WriteCurrentValueToMemory();
        }
        return true;
      }
    }
  


    #region IHostsDeviceParameters Members

    /// <summary>
    ///   A BitFieldWord contains the parameters to the host 'device'
    /// </summary>
    IONet.Parameters.Families IHostsDeviceParameters.Family
    {
      // These parameters are reported in the Device family, with an empty name prefix and suffix.
      get { return IONet.Parameters.Families.Device; }
    }

    string IHostsDeviceParameters.ParameterNamePrefix
    {
      get { return string.Empty; }
    }

    string IHostsDeviceParameters.ParameterNameSuffix
    {
      get { return string.Empty; }
    }
    #endregion
  }
}
