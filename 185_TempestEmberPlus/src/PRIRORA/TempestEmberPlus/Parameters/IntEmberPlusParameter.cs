/*
 * Ember+ integer parameter that accepts text only when int.TryParse succeeds, forwards the parsed
 * value to the typed setter, and reports its value in decimal form.
 */
using PRIRORA.EmberPlus;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TempestEmberPlus.Parameters
{
    public class IntEmberPlusParameter : EmberPlusParameter<int>
    {
        public IntEmberPlusParameter(string name, ParameterAccessLevel accessLevel, int defaultValue = 0) 
            : base(name, ParameterType.Integer, accessLevel, defaultValue) { }

        protected override bool RequestSetValue(string value)
        {
            if (int.TryParse(value, out var constrainedValue))
            {
                RequestSetValue(constrainedValue);
                return true;
            }

            // Text that does not parse, or that overflows an int, returns false and leaves the
            // value unchanged.
            return false;
        }
        protected override string BuildStringValue() { return Value.ToString(); }
        protected override ValueEventArgs BuildValueEventArgs() { return new IntValueEventArgs(Value); }
    }
}
