/*
 * Holds an owner name as a text function with no storage and exposes it to a parameter controller
 * as a plain string. Strings set through the interface are wrapped in TextValueEventArgs. The
 * current value is read back from the text's TxtValue.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  using GenericFunctionLib;

  /// <summary>
  /// Manage the name of the owner.
  /// </summary>
  public class OwnerNameGenericFunction : TextGenericFunction, IParameterControllerFunction<string>
  {
    #region Constructors

    /// <summary>
    /// This shared empty text is the starting value of every instance.
    /// </summary>
    private static readonly TextValueEventArgs EmptyValue = new TextValueEventArgs(string.Empty);
    private static readonly string[] Legends = { "Ownr", "Owner" };

    public OwnerNameGenericFunction(FunctionId functionId, Func<GenericFunction, GenericGrouping> genericGroupingFactory = null)
      : base(EmptyValue, false)
    {
      // The grouping factory is given this instance, so a subclass can supply its own grouping;
      // without a factory, NoGenericGrouping is used.
      SetFunctions(
        new TextGenericAssignerFunction(functionId, Legends, this),
        new NoGenericStorage(this),
        genericGroupingFactory != null ? genericGroupingFactory(this) : new NoGenericGrouping(this));

      ((AssignerFunction) GenericAssignerFunction).SetInputValidity(InputValidity.AcceptingInput);
    }

    #endregion Constructors

    #region Properties

    public GenericFunction GenericFunction => this;

    ParameterController IParameterControllerFunction.ParameterController { get; set; }
    string IParameterControllerFunction<string>.CurrentValue => CurrentTextValue.TxtValue;

    #endregion Properties

    #region Methods

    void IParameterControllerFunction<string>.SetValue(string value)
    {
      SetValue(new TextValueEventArgs(value));
    }

    void IParameterControllerFunction<string>.SetUpdateHardwareHandler(Action<string> handler)
    {
    }

    protected override void UpdateHardware()
    {
    }

    #endregion Methods
  }
}
