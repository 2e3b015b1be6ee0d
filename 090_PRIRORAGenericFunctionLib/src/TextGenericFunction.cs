/*
 * Abstract text-valued generic function whose RestrictValue swaps a null or empty text request for
 * the initial value when the constructor flag is set; every other request passes through
 * unchanged.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  public abstract class TextGenericFunction : GenericFunction
  {
    private readonly bool emptyStringResetsToInitValue;

    protected TextGenericFunction(TextValueEventArgs initValue, bool emptyStringResetsToInitName = false) : base(initValue, false)
    {
      emptyStringResetsToInitValue = emptyStringResetsToInitName;
    }

    public TextValueEventArgs CurrentTextValue => (TextValueEventArgs) CurrentValue;

    protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
    {
      ValueEventArgs restricted;
      // A request that is not TextValueEventArgs is never replaced, and with the flag off an empty
      // string is kept as requested.
      if (emptyStringResetsToInitValue && requestedVal is TextValueEventArgs textVal && string.IsNullOrEmpty(textVal.TxtValue))
      {
        restricted = InitValue;
      }
      else
      {
        restricted = requestedVal;
      }
      return restricted;
    }
  }
}
