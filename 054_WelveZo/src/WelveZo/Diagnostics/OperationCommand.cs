/*
 * Base for commands that resolve the user's "operation" argument to an instance taken from
 * OperationContainer.
 */
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Implementation.Operations;
using System;
using System.Linq;

namespace WelveZo.Diagnostics
{
    internal abstract class OperationCommand : PRIRORA.WelveZo.Diagnostics.Command
    {
        protected OperationCommand() { }

        public Operation FindOperation(UserArgumentValues arguments)
        {
            string operationName;
            if(!arguments.GetValueForArgument(OperationNameArgumentName, out operationName))
            {
                return null;
            }

            // This is a case-sensitive substring match on the type name. The first match in
            // container order wins, so a short name shared by several types selects only the
            // first.
            Operation operation = OperationContainer.Instance.FirstOrDefault(candidate => candidate.GetType().Name.Contains(operationName));
            if(operation == null)
            {
                Console.WriteLine("Unknown operation: " + operationName);
                return null;
            }

            return operation;
        }
    }
}
