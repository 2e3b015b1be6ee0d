using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Switch arguments built from the values of an Enum
    /// </summary>
    public class EnumSwitchArgumentsHelper<TEnum>
    {
        readonly Dictionary<char, TEnum> m_enumEntriesBySwitchArgumentChar;

        static EnumSwitchArgumentsHelper()
        {
            // Runs once per closed TEnum type, on first use of that type.
            PriroraAssert.Assert( typeof(TEnum).IsEnum, "EnumSwitchArgumentsHelper: this only works with Enums." );
        }

        /// <summary>
        /// Contructor - binding Enum values to switch argument characters
        /// </summary>
        /// <param name="enumEntriesBySwitchArgumentChar"></param>
        public EnumSwitchArgumentsHelper( Dictionary<char, TEnum> enumEntriesBySwitchArgumentChar )
        {
            PriroraAssert.Assert( enumEntriesBySwitchArgumentChar != null, "EnumSwitchArgumentsHelper: enumEntriesBySwitchArgumentChar must not be null!" );
            // This checks that the enum values are distinct (keys are already unique), so no two
            // chars map to the same value and each name appears once.
            PriroraAssert.Assert( enumEntriesBySwitchArgumentChar.Values.Distinct().Count() == enumEntriesBySwitchArgumentChar.Values.Count,
                              "EnumSwitchArgumentsHelper: enumEntriesBySwitchArgumentChar must not contain duplicated chars." );
            m_enumEntriesBySwitchArgumentChar = enumEntriesBySwitchArgumentChar;
        }

        /// <summary>
        /// The argument name of an Enum value is its name in lower case
        /// </summary>
        private static string EnumEntryToCommandName(TEnum enumEntry)
            => enumEntry.ToString().ToLowerInvariant();

        /// <summary>
        /// This will return just the ones present in the args
        /// </summary>
        public TEnum[] GetPresentEnumEntries( UserArgumentValues args )
        {
            PriroraAssert.Assert( args != null, "EnumSwitchArgumentsHelper.GetPresentEnumEntries: args must not be null!" );
            // Output follows the dictionary's enumeration order, not the enum's declared order.
            return m_enumEntriesBySwitchArgumentChar.Values.Where( enumEntry => args.ArgumentIsPresent( EnumEntryToCommandName( enumEntry ) ) ).ToArray();
        }

        /// <summary>
        /// This will build switch arguments
        /// </summary>
        /// <param name="generateHelpString">Function that takes an Enum value and produces help text</param>
        /// <returns>All the switch arguments built</returns>
        public IEnumerable<SwitchArgument> BuildArguments( Func<TEnum, string> generateHelpString )
        {
            PriroraAssert.Assert( generateHelpString != null, "EnumSwitchArgumentsHelper.BuildArguments: generateHelpString must not be null!" );
            // Evaluated lazily; generateHelpString runs each time the result is enumerated.
            return m_enumEntriesBySwitchArgumentChar.Select( pair =>
                new SwitchArgument( pair.Key,
                                    EnumEntryToCommandName( pair.Value ),
                                    generateHelpString( pair.Value ) ) );
            }
        }
}
