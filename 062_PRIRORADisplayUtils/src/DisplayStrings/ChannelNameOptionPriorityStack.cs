/*
 * Picks the text to show as a channel name from a set of name options. A static delegate, which
 * must be registered before use, decides which options are switched on. The switched-on options
 * are pushed onto a stack in the order of ChannelNameOptionHelper.PriorityOrder and popped until
 * one gives a non-empty name. Each call builds its own stack, so only the registered delegate is
 * shared between calls.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public class ChannelNameOptionPriorityStack
    {
        public delegate bool GetOptionSwitchedOnDelegate(ChannelNameOption option);

        /// <summary>
        /// Shared by every caller and invoked without a null check, so
        /// RegisterOptionsSwitchedOnDelegate has to run before the first
        /// GetChannelNameOptionDerivedString call.
        /// </summary>
        private static GetOptionSwitchedOnDelegate _getOptionSwitchedOnDelegate;

        private readonly Stack<ChannelNameOption> _stack = new Stack<ChannelNameOption>();

        private ChannelNameOptionPriorityStack(ICollection<ChannelNameOption> options)
        {
            PriroraAssert.Assert(options != null);
            // Requires ChannelNameData to be among the options passed in.
            PriroraAssert.Assert(options.Contains(ChannelNameOption.ChannelNameData));

            // Walking PriorityOrder backwards leaves its first option on top of the stack. For
            // example, with order A, B, C and options {A, C}, C is pushed and then A, so A pops
            // first.
            for (int iter = ChannelNameOptionHelper.PriorityOrder.Length - 1; iter >= 0; iter--)
            {
                if (options.Contains(ChannelNameOptionHelper.PriorityOrder[iter]))
                {
                    _stack.Push(ChannelNameOptionHelper.PriorityOrder[iter]);
                }
            }
        }

        private ChannelNameOption? PopNextOption()
        {
            return _stack.Count == 0 ? (ChannelNameOption?) null : _stack.Pop();
        }

        public static void RegisterOptionsSwitchedOnDelegate(GetOptionSwitchedOnDelegate getOptionSwitchedOnDelegate)
        {
            _getOptionSwitchedOnDelegate = getOptionSwitchedOnDelegate;
        }

        /// <summary>
        /// Returns the first non-empty name in priority order. If no option is switched on it
        /// returns string.Empty. If every option gives a null or empty name, it returns the result
        /// of the last GetName call.
        /// </summary>
        public static string GetChannelNameOptionDerivedString(ChannelNameOptionDisplayValueEventArgs channelNameArgs)
        {
            var retVal = string.Empty;

            var options = GetSwitchChannelNameOptions();

            if (options != null)
            {
                var stack = new ChannelNameOptionPriorityStack(options);
                var nextChannelNameValue = stack.PopNextOption();
                while (nextChannelNameValue.HasValue)
                {
                    retVal = channelNameArgs.GetName(nextChannelNameValue.Value);
                    if (!string.IsNullOrEmpty(retVal))
                    {
                        break;
                    }
                    nextChannelNameValue = stack.PopNextOption();
                }
            }

            return retVal;
        }

        private static ICollection<ChannelNameOption> GetSwitchChannelNameOptions()
        {
            var checkBoxOptions = new HashSet<ChannelNameOption>();

            foreach (var channelNameOption in ChannelNameOptionHelper.PriorityOrder)
            {
                if (_getOptionSwitchedOnDelegate(channelNameOption))
                {
                    checkBoxOptions.Add(channelNameOption);
                }
            }

            // An empty set is turned into null so the caller can skip building a stack.
            return checkBoxOptions.Count <= 0 ? null : checkBoxOptions;
        }
    }
}
