/*
 * Holds a path as a text value and raises optionsSetAndcurrentWindow with the new text whenever a
 * hardware update sees that the path has changed. The constructor wires the value to an assigner
 * function, user storage and no grouping.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace DraneNo
{
    internal class TreeNodeScopePaneEditor : TextGenericFunction
    {
        private string lastPath;

        public TreeNodeScopePaneEditor(FunctionId functionId, string initialPath, string[] options) : base(new TextValueEventArgs(initialPath), false)
        {
            // Starting from the initial path means an unchanged first update raises no event.
            lastPath = initialPath;
            SetFunctions(
                new TextGenericAssignerFunction(functionId, options, this), 
                new UserStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        public event EventHandler<string> optionsSetAndcurrentWindow;

        /// <summary>
        /// Forces user storage to load; if storage is of another type, this does nothing.
        /// </summary>
        public void UnregisterConnection()
        {
            (GenericStorage as UserStorageGenericStorage)?.ForceLoad();
        }

        protected override void UpdateHardware()
        {
            var value = CurrentTextValue.TxtValue;
            // With lastPath "a", the value "b" is recorded and raised once; a repeated "b" raises
            // nothing.
            if (value != lastPath)
            {
                lastPath = value;
                optionsSetAndcurrentWindow?.Invoke(this, value);
            }
        }
    }
}
