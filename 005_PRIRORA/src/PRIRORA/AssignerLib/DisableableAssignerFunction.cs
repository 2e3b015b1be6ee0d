using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  /// <inheritdoc />
  /// <summary>
  /// An <see cref="T:PRIRORA.AssignerLib.IAssignerFunction" /> which should have its logically enabled and disabled. Functions which are
  /// disabled should not be routed or accept any input or output.
  /// </summary>
  public abstract class DisableableAssignerFunction : AssignerFunction
  {
    #region Instance Fields
    /// <summary>
    /// Starts Enabled; while Disabled, both validities reported to the base are forced to invalid.
    /// </summary>
    FunctionEnableState _enableState;
    // Store the validity states, regardless of whether the function is disabled or not.
    InputValidity _inputValidity;
    OutputValidity _outputValidity;
    #endregion Instance Fields

    #region Constructors
    protected DisableableAssignerFunction(
      string name, 
      AssignerRegularity regularity, 
      int regular, 
      int index,
      DisplayAs displayAs,
      ValueEventArgs initialValue = null, 
      InputValidity inputValid = InputValidity.InputValid, 
      OutputValidity outputValid = OutputValidity.OutputValid, 
      DisplayUnits displayUnits = DisplayUnits.None,
      LedColourType baseColour = LedColourType.Normal)
      : this(
        new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour)
    {
    }

    /// <summary>
    /// A function that sets no DisplayAs (one that carries messages rather than a value).
    /// </summary>
    protected DisableableAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
      : this(name, regularity, regular, index, DisplayAs.DisplayAsUnknown)
    {
    }

    /// <summary>
    /// The base is always built with default enablement true; enablement here is kept by this class
    /// through the enable state.
    /// </summary>
    protected DisableableAssignerFunction(
      FunctionId functionId, 
      DisplayAs displayAs,
      ValueEventArgs initialValue = null,
      InputValidity inputValid = InputValidity.InputValid, 
      OutputValidity outputValid = OutputValidity.OutputValid, 
      DisplayUnits displayUnits = DisplayUnits.None,
      LedColourType baseColour = LedColourType.Normal)
      : base(functionId, displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour, addFunction: true)
    {
      _inputValidity = inputValid;
      _outputValidity = outputValid;
      _enableState = FunctionEnableState.Enabled;
    }

    #endregion Super Constructors
    #region Methods
    /*****************************************************************************
    *
    *   Function     : SetEnable
    *
    *   Description  : Changes the functions Enable state (Enabled or Disabled).
    *                  Disabled functions have both input and output validity set to invalid
    *                    and do not take part in vector preparation and should not
    *                    cause function buttons within the logical chain to light.
    *
    *****************************************************************************/
    public void SetEnable(FunctionEnableState enableState)
    {
      // The state must be stored before the Apply calls, which read it to choose between the
      // stored and the forced-invalid validity.
      _enableState = enableState;

      // RESET PREPARE DATA.
      if (ApplyInputValidity(false) | ApplyOutputValidity(false))
      {
        // Force the render to be re-drawn with the new validity.
        PrepareAgain();
      }
    }

    /// <summary>
    /// True maps to InputValid and OutputValid, false to both invalid, applied with a single
    /// re-prepare.
    /// </summary>
    public void SetValidity(bool valid)
    {
      SetValidity(
        valid ? InputValidity.InputValid : InputValidity.InputInvalid,
        valid ? OutputValidity.OutputValid : OutputValidity.OutputInvalid);
    }
    
    /// <summary>
    /// A null argument leaves that validity unchanged; the re-prepare runs once, only if either
    /// base validity actually changed.
    /// </summary>
    public void SetValidity(
      InputValidity? inputValidity = null, 
      OutputValidity? outputValidity = null)
    {
      var refresh = false;
      if (inputValidity.HasValue)
      {
        // prepareAgain is false so two changes do not trigger two re-prepares; the single call
        // below covers both.
        refresh = refresh | SetInputValidity(inputValidity.Value, prepareAgain : false);
      }
      if (outputValidity.HasValue)
      {
        refresh = refresh | SetOutputValidity(outputValidity.Value, prepareAgain : false);
      }

      if (refresh)
      {
        PrepareAgain();
      }
    }

    /// <summary>
    /// Sealed so every validity change goes through the enable-state mask. Returns false when the
    /// value equals the stored one, without touching the base.
    /// </summary>
    public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
    {
      var ret = false;
      if (validity != _inputValidity)
      {
        _inputValidity = validity;
        // While disabled this applies InputInvalid whatever was requested, but the request is
        // still stored.
        ret = ApplyInputValidity(prepareAgain);
      }

      return ret;
    }

    public sealed override bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
    {
      var ret = false;
      if (validity != _outputValidity)
      {
        _outputValidity = validity;
        ret = ApplyOutputValidity(prepareAgain);
      }

      return ret;
    }

    /// <summary>
    /// Returns whatever the base reports for the masked value; SetEnable relies on this to decide
    /// whether to re-prepare.
    /// </summary>
    bool ApplyInputValidity(bool prepareAgain = true)
    {
      var answer = _enableState == FunctionEnableState.Enabled 
        ? _inputValidity 
        : InputValidity.InputInvalid;

      return base.SetInputValidity(answer, prepareAgain);
    }

    bool ApplyOutputValidity(bool prepareAgain = true)
    {
      var answer = _enableState == FunctionEnableState.Enabled 
        ? _outputValidity 
        : OutputValidity.OutputInvalid;

      return base.SetOutputValidity(answer, prepareAgain);
    }

    #endregion Methods
  }
}
