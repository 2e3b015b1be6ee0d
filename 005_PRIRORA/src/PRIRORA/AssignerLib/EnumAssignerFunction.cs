/*
 * Base for functions that carry an enum value: displays start from an EnumValueEventArgs of the
 * initial value, and each prepare collation copies the current set of valid entries into an
 * EnumPrepareEventArgs before the base fills in the rest. UpdateValidEnumEntriesAndValue swaps
 * that set, prepares again without display, then pushes the new value if one is given.
 * EventEnumAssignerFunction hands each enum input of matching type to a callback.
 */
#region Using Directives

using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#endregion Using Directives


namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// An assigner function which controls the flow of an enum value.
  /// </summary>
  /// <remarks>
  /// This class is helpful pseudo abstract class which should help with the 
  ///   process of converting from enum values to a display format.
  /// The subtype must override the Input method.
  /// For simple use see <see cref="EventEnumAssignerFunction{T}"/>
  /// </remarks>
  public abstract class EnumAssignerFunction<TEnum> : DisableableAssignerFunction
        where TEnum : struct
  {
    #region Instance Fields

    /// <summary>
    /// May be null, which is the constructor default; it is copied unchanged into the prepare data
    /// on every collation.
    /// </summary>
    TEnum[] _validEntries;

    #endregion Instance Fields

    #region Constructors

    protected EnumAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      TEnum initialValue,
      TEnum[] validEntries = null) : base(name,
        regularity,
        regular,
        index,
        DisplayAs.Enum,
        new EnumValueEventArgs<TEnum>(initialValue))
    {
      _validEntries = validEntries;
    }

    #endregion Constructors

    #region Methods
    /// <inheritdoc />
    protected override void CollatePrepareData()
    {
      // An existing prepare object is reused, so the cast below needs any object already set to be
      // an EnumPrepareEventArgs of this same TEnum.
      if (PrepareData == null)
      {
        PrepareData = new EnumPrepareEventArgs<TEnum>();
      }

      ((EnumPrepareEventArgs<TEnum>)PrepareData).ValidEnumEntries = _validEntries;
      // Base collation runs last, after the valid entries are in place.
      base.CollatePrepareData();
    }

    public void SendEnumValueToDisplays(TEnum valueToSend)
    {
      SendToDisplays(new EnumValueEventArgs<TEnum>(valueToSend));
    }

    public void UpdateValidEnumEntriesAndValue(TEnum[] newValidEntries, TEnum? newDisplayValue)
    {
      var validEntriesContainsDisplayValue = newDisplayValue == null ||
          newValidEntries != null && newValidEntries.Contains((TEnum)newDisplayValue);

      _validEntries = newValidEntries;

      // Prepares again first, so the new entry list is in the prepare data before any value is
      // sent.
      PrepareAgainNoDisplay();

      // A null value changes only the entry list; no value is sent to displays.
      if (newDisplayValue != null)
      {
        SendEnumValueToDisplays((TEnum)newDisplayValue);
      }
    }
    #endregion Methods
  }
  public class EventEnumAssignerFunction<TEnum> : EnumAssignerFunction<TEnum> where TEnum : struct
  {
    #region Instance Fields

    readonly Action<TEnum> _action;

    #endregion Instance Fields

    #region Constructors

    public EventEnumAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      TEnum initialValue,
      Action<TEnum> action) : base(
      name,
      regularity,
      regular,
      index,
      initialValue)
    {
      _action = action;
    }

    protected internal override void Input(ValueEventArgs e)
    {
      // Inputs of any other type, including enum arguments of a different TEnum, are ignored
      // without notice.
      if (e is EnumValueEventArgs<TEnum> enumValueEventArgs)
      {
        _action(enumValueEventArgs.EnumValue);
      }
    }
    #endregion Constructors
  }
}
