/*
 * Pairs up generic assigner functions that implement IActionLinkable, so that each function in a
 * pair holds the other as its linked partner. It can also clear those pairings. LinkWith and
 * Unlink both filter their input through AllActionLinkable first. ActionLinkableAttribute.Check
 * reads a class-level attribute to tell whether an object's type is marked as linkable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
    public static class ActionLink
    {
        public static void LinkWith(this IEnumerable<GenericAssignerFunction> leftFunctions, IEnumerable<GenericAssignerFunction> rightFunctions)
        {
            // Zip pairs the functions by position and stops at the end of the shorter filtered
            // list, so extra linkable functions on the longer side stay unpaired.
            foreach (var functions in leftFunctions.AllActionLinkable().Zip(rightFunctions.AllActionLinkable(), (left, right) => new { left, right }))
            {
                ((IActionLinkable)functions.left).LinkedPartner = functions.right;
                ((IActionLinkable)functions.right).LinkedPartner = functions.left;
            }
        }

        public static void Unlink(this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            foreach (var function in assignerFunctions.AllActionLinkable())
            {
                ((IActionLinkable)function).LinkedPartner = null;
            }
        }

        public static IEnumerable<GenericAssignerFunction> AllActionLinkable(this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            // Non-linkable functions are dropped here, so the positions Zip pairs are counted
            // among linkable functions only.
            return from assignerFunction in assignerFunctions where assignerFunction is IActionLinkable select assignerFunction;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ActionLinkableAttribute : Attribute
    {
        public ActionLinkableAttribute(bool isActionLinkable = true)
        {
            IsActionLinkable = isActionLinkable;
        }

        public bool IsActionLinkable { get; }

        public static bool Check(object itemToCheckForLinkable)
        {
            var attributes = itemToCheckForLinkable.GetType().GetCustomAttributes(typeof(ActionLinkableAttribute), true);
            // Returns false when the attribute is absent or was given false. Because AllowMultiple
            // is false, at most one instance can match, including an inherited one.
            return attributes.Length == 1 && ((ActionLinkableAttribute)attributes[0]).IsActionLinkable;
        }
    }
}
