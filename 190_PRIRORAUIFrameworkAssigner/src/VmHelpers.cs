/*
 * Builds view models from lambdas that name properties, such as () => Foo. BuildListOfNewInstances
 * rewrites each lambda into an assignment of a new instance of the property's type, then compiles
 * and runs it. This stores the new object in the property and also returns it in the list.
 * BuildVMsAndControlsDictionary instead evaluates each lambda to read the property's current
 * value, and maps it to the property name plus a suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PRIRORA.UIFramework.Assigner
{
    public static class VmHelpers
    {
        /// <summary>
        /// Creates a list of VMs using definitions from another list
        /// E.g., let properties = new List<Expression<Func<IBuildsAssignerControl>>>() { Foo, Bar};
        /// Then calling BuildListOfNewInstances(properties) returns a list of new instances, each of which is also assigned to its property
        /// </summary>
        public static List<ViewModel> BuildListOfNewInstances(List<Expression<Func<IBuildsAssignerControl>>> properties)
        {
            // Cast throws InvalidCastException if any created instance is not a ViewModel.
            return properties.Select(property => AssignNewInstance(property).Compile()()).Cast<ViewModel>().ToList();
        }

        public static Dictionary<IBuildsAssignerControl, string> BuildVMsAndControlsDictionary(List<Expression<Func<IBuildsAssignerControl>>> assignerControlsViewModels, string suffix = "")
        {
            var vmAndStringPairs = new Dictionary<IBuildsAssignerControl, string>();
            foreach (var assignerControlsViewModel in assignerControlsViewModels)
            {
                var evaluate = assignerControlsViewModel.Compile();
                var assignerControlViewModel = evaluate();
                // With () => Max and suffix "2" the key is Max and the name "Max2"; Add throws if
                // two lambdas yield the same instance or a property is null.
                vmAndStringPairs.Add(assignerControlViewModel, GetMemberName(assignerControlsViewModel) + suffix);
            }
            return vmAndStringPairs;
        }

        private static string GetMemberName<T>(Expression<Func<T>> propertyName)
        {
            var body = propertyName.Body;
            // The cast throws InvalidCastException when the lambda body is not a member access.
            return ((MemberExpression)body).Member.Name;
        }

        private static Expression<Func<T>> AssignNewInstance<T>(Expression<Func<T>> memberExpression)
        {
            var newExpression = memberExpression.CreateNewExpression();
            // Expression.Assign needs a writable member, and Expression.New needs a parameterless
            // constructor on the property's declared type; the assignment's value is the new
            // object, so the compiled lambda returns it.
            var binaryExpression = Expression.Assign(memberExpression.Body, newExpression);
            var newLambda = Expression.Lambda<Func<T>>(binaryExpression);
            return newLambda;
        }

        private static NewExpression CreateNewExpression<T>(this Expression<Func<T>> memberExpression)
        {
            return Expression.New(memberExpression.Body.Type);
        }
    }
}
