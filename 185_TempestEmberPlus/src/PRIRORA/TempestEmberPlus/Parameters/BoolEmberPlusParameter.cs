/*
 * Ember+ boolean parameter that accepts text only when bool.TryParse succeeds, forwards the parsed
 * value to the typed setter, and reports its value as "True" or "False".
 */
using PRIRORA.EmberPlus;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TempestEmberPlus.Parameters
{
    public class BoolEmberPlusParameter : EmberPlusParameter<bool>
    {
        public BoolEmberPlusParameter(string name, ParameterAccessLevel accessLevel, bool defaultValue = false) 
            : base(name, ParameterType.Boolean, accessLevel, defaultValue) { }

        protected override bool RequestSetValue(string value)
        {
            if (bool.TryParse(value, out var constrainedValue))
            {
                RequestSetValue(constrainedValue);
                return true;
            }

            // Text that does not parse returns false and leaves the value unchanged.
            return false;
        }
        protected override string BuildStringValue() { return Value.ToString(); }
        protected override ValueEventArgs BuildValueEventArgs() { return BoolValueEventArgs.GetBoolValueEventArgs(Value); }
    }
}
