using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Commands.Logic
{
    /// <summary>
    /// Which plus pack indicator a console model shows. A plus model's name is its base model's name
    /// followed by "Plus" (L100 and L100Plus).
    /// </summary>
    public static class ModelPlusPackExtensions
    {
        /// <summary>True for a plus model: the plus pack is fitted.</summary>
        public static bool ShouldDisplayGreenPlusPack(this Model model)
        {
            return model.ToString().EndsWith("Plus", StringComparison.Ordinal);
        }

        /// <summary>True for a model that has a plus model, which it is not: the plus pack can be fitted.</summary>
        public static bool ShouldDisplayGrayPlusPack(this Model model)
        {
            return Enum.IsDefined(typeof(Model), model + "Plus");
        }
    }
}
